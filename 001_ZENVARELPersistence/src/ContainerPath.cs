using System;
using System.IO.Packaging;

namespace ZENVAREL.Persistence
{
	/// <summary>
	/// Path of one container in the package; every part of an item lies under its path, so two
	/// items never share a part.
	/// </summary>
	internal class ContainerPath
	{
		public ContainerPath(ContainerPath Parent, String strName)
		{
			if (String.IsNullOrEmpty(strName))
				throw new ArgumentNullException("strName");

			this.Name = strName;
			this.Path = (Parent == null ? "" : Parent.Path) + Uri.EscapeDataString(strName) + "/";
		}

		public String Name { get; }

		/// <summary>
		/// Relative path ending in '/', for example "catalog/7/".
		/// </summary>
		public String Path { get; }

		public Uri CreateXmlPartUri(String strName)
		{
			return CreatePartUri(strName, ".xml");
		}

		public Uri CreateImagePartUri(String strName)
		{
			return CreatePartUri("images/" + Uri.EscapeDataString(strName), ".img");
		}

		public Uri CreateAudioWavePartUri(String strName)
		{
			return CreatePartUri("audio/" + Uri.EscapeDataString(strName), ".wav");
		}

		private Uri CreatePartUri(String strName, String strExtension)
		{
			return PackUriHelper.CreatePartUri(new Uri(this.Path + strName + strExtension, UriKind.Relative));
		}
	}
}
