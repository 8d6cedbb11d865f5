/*
 * Provides named key/value settings for one item, kept as child elements of a "settings" root in
 * XML parts of a StoreContainer. Construction loads the project-scope document and, when a user
 * package exists, the user-scope document. Reads look in the user document first and fall back to
 * the project document. Writes go to a single target document chosen at load time, and nothing
 * reaches the package until Save replaces the whole part.
 */
using ZENVAREL.Security;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace ZENVAREL.Persistence
{
	internal class ItemSettings : IItemSettingsWriter, IItemSettingsReader
	{
		private readonly StoreContainer	m_Container;
		/// <summary>
		/// Project-scope document, or a fresh empty "settings" document when the part does not
		/// exist yet; never null after construction.
		/// </summary>
		private          XDocument		m_xdCurrentMaster;
		/// <summary>
		/// User-scope document; stays null when the container has no user package, which is why
		/// readers use the null-conditional before falling back.
		/// </summary>
		private          XDocument		m_xdCurrentUser;
		/// <summary>
		/// Refers to one of the two documents above rather than a copy, so values set here are
		/// visible to later TryGet calls on this instance.
		/// </summary>
		private          XDocument		m_xdWrite;
		private readonly PersistentScopeSelection m_Scope;
		private readonly String			m_strItemName;

		public ItemSettings(String strItemName, StoreContainer Store, PersistentScopeSelection Scope)
		{
			if (String.IsNullOrEmpty(strItemName))
				throw new ArgumentNullException("strItemName");
			this.m_strItemName = strItemName;

			if (Store == null)
				throw new ArgumentNullException("Store");
			this.m_Container = Store;

			this.m_Scope = Scope;
			// Must run before any Set or TryGet, because every member dereferences the loaded
			// documents.
			this.Reload(Scope);
		}

		/// <summary>
		/// Stores xeValue as the named element's only child; an existing element keeps its name
		/// while its child nodes are replaced. TryGet(out XElement) reads back the first child.
		/// </summary>
		public void Set(String strName, XElement xeValue)
		{
			var xeCurrent = m_xdWrite.Root.Element(strName);
			if (xeCurrent == null)
				m_xdWrite.Root.Add(new XElement(strName, xeValue));
			else
				xeCurrent.ReplaceNodes(xeValue);
		}

		/// <summary>
		/// Assigning Value to an existing element replaces all its child nodes with the text, e.g.
		/// Set("Count", "5") yields &lt;Count&gt;5&lt;/Count&gt; under the root.
		/// </summary>
		public void Set(String strName, String strValue)
		{
			var xeCurrent = m_xdWrite.Root.Element(strName);
			if (xeCurrent != null)
			{
				xeCurrent.Value = strValue;
			}
			else
			{
				m_xdWrite.Root.Add(new XElement(strName, strValue));
			}
		}
		public void SetSecure(String strName, String strValue, String strPassword)
		{
			// Stores the encrypted text; GetOrDefaultSecure is the matching reader.
			this.Set(strName, AESThenHMAC.SimpleEncryptWithPassword(strValue, strPassword, null));
		}

		public void Set(String strName, IEnumerable<String> Values)
		{
			if (Values == null)
				throw new ArgumentNullException("Values");

			var xeCurrent = m_xdWrite.Root.Element(strName);
			if (xeCurrent == null)
			{
				xeCurrent = new XElement(strName);
				m_xdWrite.Root.Add(xeCurrent);
			}
			// ReplaceAll also drops old attributes and children, so the element holds exactly the
			// given values in order, each as CDATA inside an s element. An empty sequence leaves
			// an empty element that still reads back as an existing, empty list.
			xeCurrent.ReplaceAll(Values.Select(x => new XElement("s", new XCData(x))));
		}

		public void Set(String strName, IEnumerable<Int32> Values)
		{
			if (Values == null)
				throw new ArgumentNullException("Values");

			var xeCurrent = m_xdWrite.Root.Element(strName);
			if (xeCurrent == null)
			{
				xeCurrent = new XElement(strName);
				m_xdWrite.Root.Add(xeCurrent);
			}
			// For example, { 1, 2 } becomes <int>1</int><int>2</int> inside the named element.
			xeCurrent.ReplaceAll(Values.Select(x => new XElement("int", XmlConvert.ToString(x))));
		}


		public void Set(String strName, Guid gId)
		{
			Set(strName, XmlConvert.ToString(gId));
		}

		public void Set(String strName, Uri uri)
		{
			// Keeps the text as given; it is re-parsed with the caller's UriKind on read.
			Set(strName, uri.OriginalString);
		}

		public void Set(String strName, Boolean Value)
		{
			Set(strName, XmlConvert.ToString(Value));
		}

		public void Set(String strName, Int32 Value)
		{
			Set(strName, XmlConvert.ToString(Value));
		}

		public void Set(String strName, Int64 lValue)
		{
			Set(strName, XmlConvert.ToString(lValue));
		}

		public void Set(String strName, TimeSpan tsValue)
		{
			// XmlConvert writes a duration; for example, 90 minutes becomes "PT1H30M", the form
			// XmlConvert.ToTimeSpan expects.
			Set(strName, XmlConvert.ToString(tsValue));
		}

		// Retrieval

		public Boolean TryGet(String strName, out XElement xeValue)
		{
			// A named element in the user document hides the project one entirely, even when it
			// has no child element, in which case the result is false.
			XElement xeContainer = m_xdCurrentUser?.Root.Element(strName);
			if (xeContainer == null)
				xeContainer = m_xdCurrentMaster.Root.Element(strName);

			xeValue = xeContainer?.Elements().FirstOrDefault();
			return xeValue != null;
		}

		public Boolean TryGet(String strName, ref List<String> Values)
		{
			XElement xeContainer = m_xdCurrentUser?.Root.Element(strName);
			if (xeContainer == null)
				xeContainer = m_xdCurrentMaster.Root.Element(strName);

			// A found container always replaces the list contents, so callers must pass a non-null
			// list. When nothing is found, the list is left untouched.
			if (xeContainer != null)
			{
				Values.Clear();
				foreach (XElement xe in xeContainer.Elements())
				{
					Values.Add(xe.Value);
				}
				return true;
			}
			return false;
		}

		public Boolean TryGet(String strName, ref List<Int32> Values)
		{
			XElement xeContainer = m_xdCurrentUser?.Root.Element(strName);
			if (xeContainer == null)
				xeContainer = m_xdCurrentMaster.Root.Element(strName);

			if (xeContainer != null)
			{
				Values.Clear();
				foreach (XElement xe in xeContainer.Elements())
				{
					// XmlConvert.ToInt32 throws FormatException for a child that is not an
					// integer, after earlier children were already added.
					Values.Add(XmlConvert.ToInt32(xe.Value));
				}
				return true;
			}
			return false;
		}

		public Boolean TryGet(String strName, ref String strValue)
		{
			// The project document is consulted only when the user document is absent or lacks the
			// element.
			if (m_xdCurrentUser != null && TryGet(m_xdCurrentUser, strName, ref strValue))
			{
				return true;
			}

			return TryGet(m_xdCurrentMaster, strName, ref strValue);
		}

		public Boolean TryGet(String strName, ref Boolean bValue)
		{
			return TryGet(strName, ref bValue, x=> XmlConvert.ToBoolean(x));
		}

		public Boolean TryGet(String strName, ref Int32 Value)
		{
			return TryGet(strName, ref Value, x => XmlConvert.ToInt32(x));
		}

		public Boolean TryGet(String strName, ref Int64 lValue)
		{
			return TryGet(strName, ref lValue, x => XmlConvert.ToInt64(x));
		}

		public Boolean TryGet(String strName, ref TimeSpan tsValue)
		{
			return TryGet(strName, ref tsValue, x => XmlConvert.ToTimeSpan(x));
		}

		public Boolean TryGet(String strName, ref UInt16 uValue)
		{
			return TryGet(strName, ref uValue, x => XmlConvert.ToUInt16(x));
		}

		/// <summary>
		/// Value is the concatenated text of all descendants, so an empty element yields an empty
		/// string and still counts as found.
		/// </summary>
		private Boolean TryGet(XDocument xdSource, String strName, ref String strValue)
		{
			var xeValue = xdSource.Root.Element(strName);
			if (xeValue == null)
			{
				return false;
			}

			strValue = xeValue.Value;
			return true;
		}

		/// <summary>
		/// Shared path for the value-type getters: Value changes only when the element exists, and
		/// a converter that cannot parse the text throws instead of returning false.
		/// </summary>
		private Boolean TryGet<TValue>(String strName, ref TValue Value, Func<String, TValue> Converter)
		{
			String strValue = null;
			if (!this.TryGet(strName, ref strValue))
			{
				return false;
			}

			Value = Converter(strValue);
			return true;
		}

		public Boolean TryGet(String strName, ref Guid gId)
		{
			String strValue = null;
			if (!TryGet(strName, ref strValue))
			{
				return false;
			}
			// Unlike the converter-based getters, unparsable text returns false rather than
			// throwing, and gId is overwritten either way.
			return Guid.TryParse(strValue, out gId);
		}

		public Boolean TryGet(String strName, UriKind kind, ref Uri uri)
		{
			String strValue = null;
			if (!TryGet(strName, ref strValue))
			{
				return false;
			}
			return Uri.TryCreate(strValue, kind, out uri);
		}

		public Boolean TryGet<TEnum>(String strName, ref TEnum Value) where TEnum : struct
		{
			String strValue = null;
			if (this.TryGet(strName, ref strValue))
			{
				 if (Enum.TryParse<TEnum>(strValue, out Value))
				 {
					 return true;
				 }
			}
			return false;
		}

		private void Reload(PersistentScopeSelection Scope)
		{
			// Project-scope lookups read from the master package; a missing part yields an empty
			// document instead of null.
			this.m_xdCurrentMaster = m_Container.FindXDocument(m_strItemName, PersistentScopeSelection.Project) ?? CreateEmptyDocument();

			if (this.m_Container.HasUserPackage)
			{
				m_xdCurrentUser = m_Container.FindXDocument(m_strItemName, PersistentScopeSelection.User) ?? CreateEmptyDocument();
			}

			// User scope writes into the user document. Any other scope, or User with no user
			// package, writes into the project document, matching ProjectPackagePair.Select
			// falling back to the master package for User.
			m_xdWrite = ((Scope == PersistentScopeSelection.User) && m_xdCurrentUser != null) ? m_xdCurrentUser : m_xdCurrentMaster;
		}

		private XDocument CreateEmptyDocument()
		{
			return new XDocument(new XElement("settings"));
		}

		public void Save()
		{
			// Writes the whole target document back with the constructor's scope. For Project
			// scope this throws ArgumentException from ProjectPackagePair.Select when a user
			// package exists.
			m_Container.Replace(m_strItemName, m_xdWrite, m_Scope);
		}

        #region IItemSettingsReader Members - Defaults

        public String GetOrDefault(String strName, String strDefault)
        {
            // The default passed by ref is overwritten only when the element exists; for example,
            // an absent "Width" returns strDefault unchanged.
            TryGet(strName, ref strDefault);
            return strDefault;
        }

        public bool GetOrDefault(String strName, Boolean bDefault)
        {
            TryGet(strName, ref bDefault);
            return bDefault;
        }

        public int GetOrDefault(String strName, int nDefault)
        {
            // A stored value that is not an integer throws through XmlConvert rather than
            // returning the default.
            TryGet(strName, ref nDefault);
            return nDefault;
        }

        public long GetOrDefault(String strName, long lDefault)
        {
            TryGet(strName, ref lDefault);
            return lDefault;
        }

        public UInt16 GetOrDefault(String strName, UInt16 uDefault)
        {
            TryGet(strName, ref uDefault);
            return uDefault;
        }

        public TimeSpan GetOrDefault(String strName, TimeSpan tsDefault)
        {
            TryGet(strName, ref tsDefault);
            return tsDefault;
        }

        public TEnum GetOrDefault<TEnum>(String strName, TEnum Default) where TEnum : struct
        {
            TryGet<TEnum>(strName, ref Default);
            return Default;
        }

		public String GetOrDefaultSecure(String strName, String strDefault, String strPassword)
		{
			String strValue = null;

			if (TryGet(strName, ref strValue))
			{
				// A null decryption result falls back to the default; an absent element also
				// returns the default without decrypting.
				return AESThenHMAC.SimpleDecryptWithPassword(strValue, strPassword, 0) ?? strDefault;
			}

			return strDefault;
		}

		#endregion // IItemSettingsReader Members - Defaults
	}
}
