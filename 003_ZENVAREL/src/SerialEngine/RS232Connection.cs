/*
 * Holds one shared RS232 port as the current source. It re-raises that port's connection state
 * changes as its own, with the same event data. It raises SourceChanged when the port is swapped,
 * and disposes the port it replaces.
 */
using System;
using ZENVAREL.Protocols;
using ZENVAREL.Services;

namespace ZENVAREL.SerialEngine
{
    public class RS232Connection : ISerialSourceProvider
	{
		private SharedRS232Port m_Source;
		private readonly System.ComponentModel.IContainer m_ApplicationContainer;

		public RS232Connection(System.ComponentModel.IContainer ApplicationContainer)
		{
			m_ApplicationContainer = ApplicationContainer ??
				throw new ArgumentNullException("ApplicationContainer");
		}

		public SerialSource Source => m_Source;

        /// <summary>
        /// The new source is stored, hooked and announced before the old one is disposed. The
        /// finally block still disposes the old source if a SourceChanged handler throws.
        /// </summary>
        public void SetSource(SharedRS232Port NewSource)
		{
			SharedRS232Port oldSource = m_Source;
			try
			{
				m_Source = NewSource;
				if(m_Source != null)
				{
					m_Source.ConnectionStateChanged += Source_ConnectionStateChanged;
				}

				RaiseSourceChanged();
			}
			finally
			{
				oldSource?.Dispose();
			}
		}

		/// <summary>
		/// Forwards the port's own event data unchanged, with this object as the sender.
		/// </summary>
		private void Source_ConnectionStateChanged(object sender, ConnectionStateChanged e)
		{
			EventHelper.Dispatch(ConnectionStateChanged, this, () => e);
		}

		public event EventHandler<SerialSourceEventArgs> SourceChanged;

		private void RaiseSourceChanged()
		{
			SourceChanged?.Invoke(this, new SerialSourceEventArgs(m_Source));
		}

		public event EventHandler<ConnectionStateChanged> ConnectionStateChanged;
	}
}
