/*
 * Write session for one item whose scope flags decide which kinds of data may be written. Project
 * settings, user settings and the default XML writer are created lazily on first access, and each
 * accessor throws InvalidOperationException when its flag is not set. Pending settings and the
 * default writer are saved only on Dispose, so the writer must be disposed for them to reach the
 * package parts. Icon, image, document, audio and raw writer calls go straight to the container
 * and write immediately.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using SD = System.Drawing;

namespace ZENVAREL.Persistence
{
	public class StoreWriter : IStoreWriter, IDisposable
	{
		public const String		ProjectSettingsContainerName	= "ProjectSettings";
		public const String		UserSettingsContainerName		= "UserSettings";
		/// <summary>
		/// Document name shared with StoreReader, which reads it from project scope.
		/// </summary>
		public const String		DefaultXmlDocumentName			= "Default";
		public const String		DefaultXDocumentRootNodeName	= "default";

		private readonly StoreContainer	m_Container;
		private readonly PersistentScope m_Scope;
		private IItemSettingsWriter		m_ProjectSettings;
		private IItemSettingsWriter		m_UserSettings;
		private XmlWriter				m_DefaultWriter;
		private Boolean					m_bDisposed;

		public StoreWriter(StoreContainer Container, PersistentScope Scope)
		{
			if (Container == null)
				throw new ArgumentNullException("Container");

			this.m_Container = Container;
			this.m_Scope = Scope;
		}

		protected virtual void Dispose(Boolean disposing)
		{
			if (!m_bDisposed)
			{
				if (disposing)
				{
					// Commit runs at most once, and only from Dispose(true).
					this.Commit();
				}

				m_bDisposed = true;
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
		}

		private void Commit()
		{
			if ((m_ProjectSettings != null) && SaveProjectConfiguration)
			{
				m_ProjectSettings.Save();
			}

			if (m_UserSettings != null)
			{
				m_UserSettings.Save();
			}

			if ((m_DefaultWriter != null) && (SaveProjectConfiguration))
			{
				// The closing tag of the default root is written only while the writer is usable;
				// Close then flushes and also closes the part stream.
				if (m_DefaultWriter.WriteState != WriteState.Error)
					m_DefaultWriter.WriteEndElement();

				m_DefaultWriter.Close();
			}
		}

		public Boolean SavingTemplate
		{
			get
			{
				// Flags are tested with HasFlag, so one scope value can enable template export,
				// project saving and user saving together.
				return this.m_Scope.HasFlag(PersistentScope.Export);
			}
		}

		public StoreContainer Store
		{
			get
			{
				return this.m_Container;
			}
		}

		public Boolean SaveProjectConfiguration
		{
			get
			{
				return this.m_Scope.HasFlag(PersistentScope.Global);
			}
		}

		public Boolean SaveUserConfiguration
		{
			get
			{
				return this.m_Scope.HasFlag(PersistentScope.User);
			}
		}

		public IItemSettingsWriter ProjectSettings
		{
			get
			{
				if (!SaveProjectConfiguration)
				{
					throw new InvalidOperationException("Shouldn't be saving project configuration");
				}
				if (m_ProjectSettings == null)
				{
					m_ProjectSettings = new ItemSettings(ProjectSettingsContainerName, this.m_Container, PersistentScopeSelection.Project);
				}
				return m_ProjectSettings;
			}
		}

		public IItemSettingsWriter UserSettings
		{
			get
			{
				if (!SaveUserConfiguration)
				{
					throw new InvalidOperationException("Shouldn't be saving user configuration");
				}
				if (m_UserSettings == null)
				{
					// User scope writes to the user package when one exists, otherwise to the
					// master package.
					m_UserSettings = new ItemSettings(UserSettingsContainerName, this.m_Container, PersistentScopeSelection.User);
				}
				return m_UserSettings;
			}
		}

		public XmlWriter Default
		{
			get
			{
				if (!SaveProjectConfiguration)
				{
					throw new InvalidOperationException("Shouldn't be saving project configuration");
				}
				if (m_DefaultWriter == null)
				{
					m_DefaultWriter = m_Container.CreateWriter(DefaultXmlDocumentName, PersistentScopeSelection.Project);
					// The root element opened here is closed in Commit, so callers write only its
					// children.
					m_DefaultWriter.WriteStartElement(DefaultXDocumentRootNodeName);
				}
				return m_DefaultWriter;
			}
		}

		public XmlWriter CreateWriter(String strName, PersistentScopeSelection Scope)
		{
			return this.m_Container.CreateWriter(strName, Scope);
		}
		
		public void Replace(String strName, SD.Icon ico, PersistentScopeSelection Scope)
		{
			m_Container.Replace(strName, ico, Scope);
		}

		public void Replace(String strName, XDocument xd, PersistentScopeSelection Scope)
		{
			m_Container.Replace(strName, xd, Scope);
		}

		public void Replace(String strName, SD.Image img, PersistentScopeSelection Scope)
		{
			m_Container.Replace(strName, img, Scope);
		}

		public void RemoveImage(String strName, PersistentScopeSelection Scope)
		{
			m_Container.RemoveImage(strName, Scope);
		}

		public void ReplaceWaveClip(String strName, Stream stream, PersistentScopeSelection Scope)
		{
			// Stored under the audio wave part URI with the audio/wav MIME type.
			this.m_Container.Replace(strName, stream, this.m_Container.GetMimeWave(), Scope);
		}
	}
}
