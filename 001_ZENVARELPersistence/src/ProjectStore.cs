using System;
using System.Collections.Generic;

namespace ZENVAREL.Persistence
{
	/// <summary>
	/// A project file, with an optional user file, opened for reading and saving items. Nothing
	/// reaches the files before Commit; Dispose without Commit discards.
	/// </summary>
	public sealed class ProjectStore : IDisposable
	{
		private readonly ShadowPackage m_Master;
		private readonly ShadowPackage m_User;
		private readonly ProjectPackagePair m_Packages;
		private readonly Catalog m_Catalog;

		public ProjectStore(String strProjectFile, String strUserFile = null)
		{
			this.m_Master = new ShadowPackage(strProjectFile);
			this.m_User = String.IsNullOrEmpty(strUserFile) ? null : new ShadowPackage(strUserFile);
			this.m_Packages = new ProjectPackagePair(this.m_Master, this.m_User);
			this.m_Catalog = new Catalog(this.m_Packages);
		}

		public IEnumerable<String> ItemIds
		{
			get { return this.m_Catalog.ItemIds; }
		}

		public StoreContainer GetContainer(String strItemId)
		{
			return new StoreContainer(this.m_Packages, this.m_Catalog, strItemId);
		}

		public void Commit()
		{
			this.m_Packages.Commit();
		}

		public void Dispose()
		{
			this.m_Master.Discard();
			this.m_User?.Discard();
		}
	}
}
