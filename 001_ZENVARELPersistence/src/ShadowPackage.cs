using System;
using System.IO;
using System.IO.Packaging;

namespace ZENVAREL.Persistence
{
	/// <summary>
	/// A package opened on a copy of its file: Commit replaces the file with the copy, Discard
	/// drops the copy and leaves the file as it was. Either one ends the package.
	/// </summary>
	internal class ShadowPackage : IDisposable
	{
		private readonly String m_strPath;
		private readonly String m_strShadowPath;
		private Package m_Package;

		public ShadowPackage(String strPath)
		{
			if (String.IsNullOrEmpty(strPath))
				throw new ArgumentNullException("strPath");

			this.m_strPath = Path.GetFullPath(strPath);
			this.m_strShadowPath = this.m_strPath + ".shadow";
			if (File.Exists(this.m_strPath))
				File.Copy(this.m_strPath, this.m_strShadowPath, true);
			else
				File.Delete(this.m_strShadowPath);

			this.m_Package = Package.Open(this.m_strShadowPath, FileMode.OpenOrCreate, FileAccess.ReadWrite);
		}

		public Package Package
		{
			get { return this.m_Package ?? throw new ObjectDisposedException("ShadowPackage"); }
		}

		public void Commit()
		{
			this.Package.Close();
			this.m_Package = null;
			File.Copy(this.m_strShadowPath, this.m_strPath, true);
			File.Delete(this.m_strShadowPath);
		}

		public void Discard()
		{
			if (this.m_Package == null)
				return;

			this.m_Package.Close();
			this.m_Package = null;
			File.Delete(this.m_strShadowPath);
		}

		public void Dispose()
		{
			this.Discard();
		}
	}
}
