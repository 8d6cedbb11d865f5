using System;

namespace ZENVAREL.Persistence
{
	/// <summary>
	/// Hooks a persisted component receives around the project's life: new, load and close.
	/// </summary>
	public interface IApplicationComponentPersistor
	{
		Boolean QueryClose();

		void DoClose();

		void DoNew();

		void DoLoadStarted();

		void DoLoadComplete();
	}
}
