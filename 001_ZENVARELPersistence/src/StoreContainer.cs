/*
 * Reads and writes the parts belonging to one item inside the project packages: XML documents,
 * images, icons and audio streams, each at a URI built from the item's container path. Reads
 * select the package with read access and return null for an absent part. Writes select with write
 * access, then truncate an existing part or create a new one. A newly created content part is
 * linked from the item's "Container" XML part, which is itself created on first need and
 * registered with the catalog.
 */
using System;
using System.IO;
using System.IO.Packaging;
using System.Xml;
using System.Xml.Linq;
using System.Drawing.Imaging;
using System.Collections.Generic;
using System.Linq;
using SD = System.Drawing;

namespace ZENVAREL.Persistence
{
	public class StoreContainer
	{
		private readonly Catalog		m_StoreCatalog;
		private readonly ProjectPackagePair	m_Packages;
		private readonly ContainerPath	m_Container;
		private readonly string		m_strItemId;

		internal StoreContainer(ProjectPackagePair ProjectFile, Catalog Catalog, string strItemId)
		{
			if (ProjectFile == null)
				throw new ArgumentNullException("ProjectFile");
			m_Packages = ProjectFile;

			if (Catalog == null)
				throw new ArgumentNullException("Catalog");
			m_StoreCatalog = Catalog;

			if (String.IsNullOrEmpty(strItemId))
				throw new ArgumentNullException("strItemId");
			m_strItemId = strItemId;
			// Combines the catalog container and the item id; every part URI below is derived from
			// it.
			m_Container = new ContainerPath(Catalog.Container, strItemId);
		}

		public Boolean HasUserPackage
		{
			get
			{
				return this.m_Packages.HasUserPackage;
			}
		}

		public String ItemId
		{
			get
			{
				return this.m_strItemId;
			}
		}

		public void Replace(String strName, XDocument xd, PersistentScopeSelection Scope)
		{
			Uri uriPart = this.m_Container.CreateXmlPartUri(strName);
			// FileMode.Create truncates an existing part, so the document fully replaces earlier
			// content.
			using (Stream s = GetPart(uriPart, Scope, "text/xml", "Content").GetStream(FileMode.Create, FileAccess.ReadWrite))
			{
				xd.Save(s);
			}
		}

		public void Replace(String strName, SD.Icon ico, PersistentScopeSelection Scope)
		{
			Uri uriPart = this.m_Container.CreateImagePartUri(strName);
			using (Stream s = GetPart(uriPart, Scope, GetMimeType(SD.Imaging.ImageFormat.Icon), "Content").GetStream(FileMode.Create, FileAccess.ReadWrite))
			{
				ico.Save(s);
			}
		}

		public void Replace(String strName, SD.Image img, PersistentScopeSelection Scope)
		{
			// GIF, PNG and JPEG keep their encoding and anything else is re-encoded as PNG; for
			// example, a BMP is stored as PNG with PNG's MIME type.
			SD.Imaging.ImageFormat Format = SelectFormat(img);

			Uri uriPart = this.m_Container.CreateImagePartUri(strName);
			using (Stream s = GetPart(uriPart, Scope, GetMimeType(Format), "Content").GetStream(FileMode.Create, FileAccess.ReadWrite))
			{
				img.Save(s, Format);
			}
		}

		public void Replace(String strName, Stream stream, String strMimeType, PersistentScopeSelection Scope)
		{
			Uri uriPart = this.m_Container.CreateAudioWavePartUri(strName);
			using (Stream s = GetPart(uriPart, Scope, strMimeType, "Content").GetStream(FileMode.Create, FileAccess.ReadWrite))
			{
				// The source is rewound first, so it must be seekable and is copied whole
				// regardless of its position. The part URI is always the audio wave form.
				stream.Seek(0, SeekOrigin.Begin);
				stream.CopyTo(s);
			}
		}

		public XmlWriter CreateWriter(String strName, PersistentScopeSelection Scope)
		{
			Uri uriPart = this.m_Container.CreateXmlPartUri(strName);
			Stream s = GetPart(uriPart, Scope, "text/xml", "Content").GetStream(FileMode.Create, FileAccess.ReadWrite);
			try
			{
				XmlWriterSettings settings	= new XmlWriterSettings();
				settings.CloseOutput		= true;
				settings.Indent 			= true;

				XmlWriter writer = XmlWriter.Create(s, settings);
				// From here the writer owns the stream through CloseOutput, so clearing s keeps
				// the catch block from closing a stream the writer will close.
				s = null;
				writer.WriteStartDocument();

				// The caller must close the writer to flush it and close the part stream.
				return writer;
			}
			catch
			{
				if (s != null)
					s.Close();
				throw;
			}
		}

		public bool XmlDocumentExists(String strName, PersistentScopeSelection Scope)
		{
			Uri uriPart = this.m_Container.CreateXmlPartUri(strName);
			return this.FindPart(uriPart, Scope) != null;
		}

		public XDocument FindXDocument(String strName, PersistentScopeSelection Scope)
		{
			Uri uriPart = this.m_Container.CreateXmlPartUri(strName);
			PackagePart part = this.FindPart(uriPart, Scope);
			if (part == null)
				return null;

			using (Stream s = part.GetStream(FileMode.Open, FileAccess.Read))
			using (XmlReader reader = new XmlTextReader(s) { XmlResolver = null })
			{
				return XDocument.Load(reader);
			}
		}

		public XmlDocument FindXmlDocument(String strName, PersistentScopeSelection Scope)
		{
			Uri uriPart = this.m_Container.CreateXmlPartUri(strName);
			PackagePart part = this.FindPart(uriPart, Scope);
			if (part == null)
				return null;

			using (Stream s = part.GetStream(FileMode.Open, FileAccess.Read))
			{
				XmlDocument xmlDoc = new XmlDocument();
				xmlDoc.XmlResolver = null;
				xmlDoc.Load(s);
				return xmlDoc;
			}
		}

		public SD.Image FindImage(String strName, PersistentScopeSelection Scope)
		{
			if (String.IsNullOrEmpty(strName))
				throw new ArgumentNullException("strName");

			Uri uriPart = this.m_Container.CreateImagePartUri(strName);
			PackagePart part = this.FindPart(uriPart, Scope);
			if (part == null)
				return null;

			using (Stream s = part.GetStream(FileMode.Open, FileAccess.Read))
			{
				// GDI+ needs an image's source stream to stay open for the image's lifetime, so
				// the data is copied into a memory stream the image keeps while the part stream is
				// disposed.
				MemoryStream imageData = new MemoryStream();
				s.CopyTo(imageData);
				return SD.Image.FromStream(imageData);
			}
		}

		public SD.Icon FindIcon(String strName, PersistentScopeSelection Scope)
		{
			if (String.IsNullOrEmpty(strName))
				throw new ArgumentNullException("strName");

			Uri uriPart = this.m_Container.CreateImagePartUri(strName);
			PackagePart part = this.FindPart(uriPart, Scope);
			if (part == null)
				return null;

			using (Stream s = part.GetStream(FileMode.Open, FileAccess.Read))
			{
				// Icon reads the data in its constructor, so the part stream can be closed
				// afterwards.
				return new SD.Icon(s);
			}
		}

		internal void RemoveImage(String strName, PersistentScopeSelection Scope)
		{
			if (String.IsNullOrEmpty(strName))
				throw new ArgumentNullException("strName");

			Uri uriPart = this.m_Container.CreateImagePartUri(strName);

			// Write access is required, so for Project scope this throws while a user package
			// exists.
			Package package = this.m_Packages.Select(Scope, FileAccess.Write);
			package.DeletePart(uriPart);
		}

		public MemoryStream FindAudioWave(String strName, PersistentScopeSelection Scope)
		{
			if (String.IsNullOrEmpty(strName))
				throw new ArgumentNullException("strName");

			Uri uriPart = this.m_Container.CreateAudioWavePartUri(strName);
			PackagePart part = this.FindPart(uriPart, Scope);
			if (part == null)
				return null;

			using (Stream s = part.GetStream(FileMode.Open, FileAccess.Read))
			{
				MemoryStream output = new MemoryStream();
				s.CopyTo(output);
				// The returned stream is positioned at the end of the copied data, so readers must
				// rewind it before use.
				return output;
			}
		}

		private PackagePart FindPart(Uri uriPart, PersistentScopeSelection Scope)
		{
			// Read access passes the Project-scope check in Select, so lookups work even when a
			// user package exists.
			Package loadPackage = this.m_Packages.Select(Scope, FileAccess.Read);
			return loadPackage.PartExists(uriPart) ? loadPackage.GetPart(uriPart) : null;
		}

		private PackagePart GetPart(Uri uriPart, PersistentScopeSelection Scope, String strMimeType, String strContentRelationship)
		{
			Package package = this.m_Packages.Select(Scope, FileAccess.Write);
			if (package.PartExists(uriPart))
			{
				return package.GetPart(uriPart);
			}
			else
			{
				PackagePart packagePart = package.CreatePart(uriPart, strMimeType, CompressionOption.Normal);
				// Only a newly created part gets a relationship, so repeated replaces add no
				// duplicate links from the container part.
				this.CreateRelationship(packagePart.Uri, Scope, strContentRelationship);
				return packagePart;
			}
		}

		private void CreateRelationship(Uri uriPart, PersistentScopeSelection Scope, String strContentRelationship)
		{
			PackagePart containerPart = this.GetContainerPart(Scope);
			Uri type = this.m_Packages.CreateContentTypeRelationshipUri(strContentRelationship);
			// The relationship type is built from the content relationship name, which is
			// "Content" for every caller here.
			containerPart.CreateRelationship(uriPart, TargetMode.Internal, type.ToString());
		}

		private PackagePart GetContainerPart(PersistentScopeSelection Scope)
		{
			Uri uriContainerPart = GetContainerPartUri();

			// The existence check uses read access so that an existing container part is found
			// without the write check; creation below needs write access.
			Package loadPackage = this.m_Packages.Select(Scope, FileAccess.Read);
			PackagePart part;
			if (loadPackage.PartExists(uriContainerPart))
			{
				part = loadPackage.GetPart(uriContainerPart);
			}
			else
			{
				Package package = this.m_Packages.Select(Scope, FileAccess.Write);
				part = package.CreatePart(uriContainerPart, "text/xml", CompressionOption.Normal);
				// The catalog relationship is made only when the container part is first created.
				this.m_StoreCatalog.CreateRelationship(this.m_Container, part.Uri, Scope);
			}

			return part;
		}
	
		private Uri GetContainerPartUri()
		{
			return m_Container.CreateXmlPartUri("Container");
		}

		private SD.Imaging.ImageFormat SelectFormat(SD.Image img)
		{
			SD.Imaging.ImageFormat fmt = img.RawFormat;

			if (fmt.Equals(SD.Imaging.ImageFormat.Gif)
			||  fmt.Equals(SD.Imaging.ImageFormat.Png)
			||  fmt.Equals(SD.Imaging.ImageFormat.Jpeg))
			{
				return fmt;
			}

			return SD.Imaging.ImageFormat.Png;
		}

		protected String GetMimeType(SD.Imaging.ImageFormat Format)
		{
			// First throws InvalidOperationException when no installed decoder matches the format.
			return SD.Imaging.ImageCodecInfo.GetImageDecoders().First(x => x.FormatID == Format.Guid).MimeType;
		}

		internal String GetMimeWave()
		{
			return "audio/wav";
		}
    }
}
