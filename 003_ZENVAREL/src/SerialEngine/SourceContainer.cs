using System;
using System.Collections.Generic;
using System.Linq;

namespace ZENVAREL.SerialEngine
{
	/// <summary>
	/// This manages the list of serial sources we have taken ownership of
	/// </summary>
	/// <remarks>
	///	We use this class to prevent having to expose the raw list of serial sources
	/// about. Items can be removed, and all remaining items are disposed when the
	/// container is disposed.</remarks>
	internal sealed class SourceContainer : IDisposable
	{
		private readonly List<SerialSource> m_Container = new List<SerialSource>();

		public SourceContainer(IServiceProvider ParentServices)
		{
		}

		/// <summary>
		/// Disposes every owned source, then empties the list so a second Dispose does nothing.
		/// </summary>
		public void Dispose()
		{
			m_Container.ForEach(x => x.Dispose());
			m_Container.Clear();
		}

		/// <summary>
		/// Ids must be unique within the container; a duplicate id throws SerialEngineException.
		/// </summary>
		public void Add(SerialSource NewSource)
		{
			if(NewSource == null)
				throw new ArgumentNullException("NewSource");

			if(Find(NewSource.Id) != null)
				throw new SerialEngineException(string.Format("Id {0} already exists", NewSource.Id));

			m_Container.Add(NewSource);
		}

		/// <summary>
		/// Removing does not dispose the source; ownership passes back to the caller. An absent
		/// source is ignored.
		/// </summary>
		public void Remove(SerialSource SourceToRemove)
		{
			m_Container.Remove(SourceToRemove);
		}

		public IEnumerable<SerialSource> Items
		{
			get { return m_Container; }
		}

		/// <summary>
		/// Returns null when no source has the id.
		/// </summary>
		public SerialSource Find(int nSourceId)
		{
			return Items.FirstOrDefault(x => x.Id == nSourceId);
		}

		public bool TryGetValue(int nSourceId, out SerialSource Source)
		{
			Source = Find(nSourceId);
			return Source != null;
		}

		/// <summary>
		/// Compares by reference, not by Id.
		/// </summary>
		public bool Contains(SerialSource Source)
		{
		    return Items.Any(x => ReferenceEquals(x, Source));
		}
	}
}
