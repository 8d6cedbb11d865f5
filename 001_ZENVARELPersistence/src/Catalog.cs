using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Linq;

namespace ZENVAREL.Persistence
{
	/// <summary>
	/// Root container of a project: each item's container part is linked from the package, so the
	/// stored items can be listed back.
	/// </summary>
	internal class Catalog
	{
		private readonly ProjectPackagePair m_Packages;

		public Catalog(ProjectPackagePair Packages)
		{
			this.m_Packages = Packages ?? throw new ArgumentNullException("Packages");
			this.Container = new ContainerPath(null, "catalog");
		}

		public ContainerPath Container { get; }

		private String RelationshipType
		{
			get { return this.m_Packages.CreateRelationshipUri(this.Container).ToString(); }
		}

		public void CreateRelationship(ContainerPath Container, Uri uriPart, PersistentScopeSelection Scope)
		{
			Package package = this.m_Packages.Select(Scope, FileAccess.Write);
			package.CreateRelationship(uriPart, TargetMode.Internal, RelationshipType);
		}

		/// <summary>
		/// Ids of the items stored in the project or the user package, each once.
		/// </summary>
		public IEnumerable<String> ItemIds
		{
			get
			{
				var packages = new List<Package> { this.m_Packages.MasterPackage };
				if (this.m_Packages.HasUserPackage)
					packages.Add(this.m_Packages.UserPackage);

				// A container part is "/catalog/<item>/Container.xml"; the item is the second segment.
				return packages
					.SelectMany(p => p.GetRelationshipsByType(RelationshipType))
					.Select(r => Uri.UnescapeDataString(r.TargetUri.OriginalString.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries)[1]))
					.Distinct()
					.ToList();
			}
		}
	}
}
