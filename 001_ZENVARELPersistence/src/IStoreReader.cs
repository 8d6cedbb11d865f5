using System;
using System.Xml;

namespace ZENVAREL.Persistence
{
	/// <summary>
	/// Read side of one item's persisted state.
	/// </summary>
	public interface IStoreReader
	{
		IItemSettingsReader ProjectSettings { get; }

		IItemSettingsReader UserSettings { get; }

		XmlDocument FindXmlDocument(String strName, PersistentScopeSelection Scope);
	}
}
