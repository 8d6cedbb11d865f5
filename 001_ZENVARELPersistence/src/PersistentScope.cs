using System;

namespace ZENVAREL.Persistence
{
	/// <summary>
	/// What a save writes: the project configuration, the user configuration, or a template.
	/// </summary>
	[Flags]
	public enum PersistentScope
	{
		Global	= 1,
		User	= 2,
		Export	= 4,
	}

	/// <summary>
	/// The package a part is read from or written to.
	/// </summary>
	public enum PersistentScopeSelection
	{
		Project,
		User,
	}
}
