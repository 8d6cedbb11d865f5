/*
 * Pairs a required master package with an optional user package and routes each scope and access
 * request to one of them. Commit and Discard act on both packages, master first. Select lets User
 * scope fall back to the master package and forbids writing Project scope while a user package
 * exists. The Create*Uri helpers build relationship URIs from one fixed absolute base.
 */
using System;
using System.IO;
using System.IO.Packaging;
using System.Runtime.CompilerServices;

namespace ZENVAREL.Persistence
{
	internal class ProjectPackagePair
    {
        protected readonly ShadowPackage m_MasterPackage;
        protected readonly ShadowPackage m_UserPackage;
		private readonly Uri m_uriBase = new Uri("http://schema.vendor.example/project/2016", UriKind.Absolute);

		internal ProjectPackagePair(ShadowPackage Master, ShadowPackage User)
		{
			this.m_MasterPackage = Master ?? throw new ArgumentNullException("Master");
			// User may be null, in which case every scope resolves to the master package.
			this.m_UserPackage = User;
		}

		internal void Commit()
		{
			m_MasterPackage.Commit();
			if (m_UserPackage != null)
				m_UserPackage.Commit();
		}

		internal void Discard()
		{
			m_MasterPackage.Discard();
			if (m_UserPackage != null)
				m_UserPackage.Discard();
		}

		public Package MasterPackage
		{
			get
			{
				return this.m_MasterPackage.Package;
			}
		}

		public Package UserPackage
		{
			get
			{
				return this.m_UserPackage.Package;
			}
		}

		public Boolean HasUserPackage
		{
			get
			{
				return this.m_UserPackage != null;
			}
		}

		internal Uri CreateRelationshipUri(ContainerPath ParentContainer)
		{
			return new Uri(CreateRelationshipUri(), ParentContainer.Path);
		}

		internal Uri CreateContentTypeRelationshipUri(String strContentType)
		{
			return new Uri(CreateRelationshipUri(), strContentType);
		}

		private Uri CreateRelationshipUri()
		{
			return new Uri(this.m_uriBase, "relationships");
		}

		internal Uri CreateRelationshipTypeUri(String strSubType)
		{
			return new Uri(m_uriBase, strSubType);
		}

		public Package Select(PersistentScopeSelection Scope, FileAccess Access)
		{
			switch (Scope)
			{
				case PersistentScopeSelection.Project:
					// Reading project data is always allowed. Writing it is rejected whenever user
					// data lives in a separate package, so project parts cannot be changed in that
					// mode.
					if ((m_UserPackage != null) && (Access != FileAccess.Read))
						throw new ArgumentException("Requesting write access to project when a user package exists");
					return this.m_MasterPackage.Package;
				case PersistentScopeSelection.User:
					if (m_UserPackage == null)
						return this.MasterPackage;
					else
						return this.m_UserPackage.Package;
				default:
					throw new ArgumentOutOfRangeException("Scope");
			}
		}
	}
}
