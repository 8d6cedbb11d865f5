/*
 * Declares typed reads of named settings. The GetOrDefault overloads take the fallback value as a
 * parameter. The TryGet overloads return a Boolean and pass the value through ref or out.
 * GetOrDefaultSecure also takes a password.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace ZENVAREL.Persistence
{
	/// <summary>
	/// Reads a settings document; user values override project values.
	/// </summary>
	public interface IItemSettingsReader
	{
		String GetOrDefault(String strName, String strDefault);

		Int32 GetOrDefault(String strName, Int32 nDefault);

		UInt16 GetOrDefault(String strName, UInt16 uDefault);

		TEnum GetOrDefault<TEnum>(String strName, TEnum Default) where TEnum : struct;

		Boolean TryGet(String strName, ref String strValue);

		Boolean TryGet(String strName, out XElement xeValue);

		Boolean TryGet(String strName, ref List<Int32> Values);

		String GetOrDefaultSecure(String strName, String strDefault, String strPassword);
	}
}
