/*
 * Read-only view of one item's stored data on top of a StoreContainer. Settings readers and
 * default documents are created on first access and cached, so each is loaded at most once per
 * reader and later package changes are not seen. The default document is always read from project
 * scope under the name StoreWriter uses, and a missing one raises InvalidFileException. Image,
 * icon, audio and XML lookups pass straight to the container and return null when the part is
 * absent.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using SD = System.Drawing;

namespace ZENVAREL.Persistence
{
	public class StoreReader : IStoreReader
	{
		private readonly StoreContainer	m_Container;
		private XDocument				m_DefaultXDocument;
		private XmlDocument				m_DefaultXmlDocument;
		private IItemSettingsReader		m_ProjectSettings;
		private IItemSettingsReader		m_UserSettings;

		public StoreReader(StoreContainer Container)
		{
			if (Container == null)
				throw new ArgumentNullException("Container");

			this.m_Container = Container;
		}

		public string InstanceId
		{
			get 
			{
				return this.m_Container.ItemId;
			}
		}

		public IItemSettingsReader ProjectSettings
		{
			get
			{
				if (this.m_ProjectSettings == null)
				{
					// Scope only picks where an ItemSettings would write; reads still prefer the
					// user document when a user package exists.
					this.m_ProjectSettings = new ItemSettings(StoreWriter.ProjectSettingsContainerName, this.m_Container, PersistentScopeSelection.Project);
				}
				return this.m_ProjectSettings;
			}
		}

		public IItemSettingsReader UserSettings
		{
			get
			{
				if (this.m_UserSettings == null)
				{
					this.m_UserSettings = new ItemSettings(StoreWriter.UserSettingsContainerName, this.m_Container, PersistentScopeSelection.User);
				}
				return this.m_UserSettings;
			}
		}

		public Boolean DefaultXmlDocumentExists
		{
			get
			{
				// A cached document of either kind counts as proof of existence without touching
				// the package.
				return (m_DefaultXDocument != null) || (m_DefaultXmlDocument != null) || 
						m_Container.XmlDocumentExists(StoreWriter.DefaultXmlDocumentName, PersistentScopeSelection.Project);
			}
		}

		public XDocument DefaultAsXDocument
		{
			get
			{
				if (this.m_DefaultXDocument == null)
				{
					this.m_DefaultXDocument = this.m_Container.FindXDocument(StoreWriter.DefaultXmlDocumentName, PersistentScopeSelection.Project);
					if (this.m_DefaultXDocument == null)
					{
						throw new InvalidFileException(String.Format("Missing visual state for visualizer {0}", InstanceId));
					}
				}
				return this.m_DefaultXDocument;
			}
		}

		public XmlDocument DefaultAsXmlDocument
		{
			get
			{
				if (this.m_DefaultXmlDocument == null)
				{
					this.m_DefaultXmlDocument = this.m_Container.FindXmlDocument(StoreWriter.DefaultXmlDocumentName, PersistentScopeSelection.Project);
					if (this.m_DefaultXmlDocument == null)
					{
						throw new InvalidFileException(String.Format("Missing visual state for visualizer {0}", InstanceId));
					}
				}
				return this.m_DefaultXmlDocument;
			}
		}

		public SD.Icon FindIcon(String strName, PersistentScopeSelection Scope)
		{
			return m_Container.FindIcon(strName, Scope);
		}

		public SD.Image FindImage(String strName, PersistentScopeSelection Scope)
		{
			return m_Container.FindImage(strName, Scope);
		}

		public System.IO.MemoryStream FindAudioWave(String strName, PersistentScopeSelection Scope)
		{
			return m_Container.FindAudioWave(strName, Scope);
		}

		public XmlDocument FindXmlDocument(String strName, PersistentScopeSelection Scope)
		{
			return m_Container.FindXmlDocument(strName, Scope);
		}
	}
}
