using System;
using System.Xml;

namespace ZENVAREL.Persistence
{
	/// <summary>
	/// Write side of one item's persisted state.
	/// </summary>
	public interface IStoreWriter
	{
		Boolean SaveProjectConfiguration { get; }

		IItemSettingsWriter ProjectSettings { get; }

		IItemSettingsWriter UserSettings { get; }

		XmlWriter CreateWriter(String strName, PersistentScopeSelection Scope);
	}
}
