using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace ZENVAREL.Persistence
{
	/// <summary>
	/// A named settings document being written; Save stores it in its package.
	/// </summary>
	public interface IItemSettingsWriter
	{
		void Save();

		void Set(String strName, String strValue);

		void Set(String strName, Int32 Value);

		void Set(String strName, XElement xeValue);

		void Set(String strName, IEnumerable<Int32> Values);

		void SetSecure(String strName, String strValue, String strPassword);
	}
}
