using System;
using ZENVAREL.Protocols;
using ZENVAREL.Services;

namespace ZENVAREL.SerialEngine
{
    public class SerialSourceProvider : ISerialSourceProvider
	{
		private SerialSource m_CurrentSource;

		public SerialSource Source
		{
			get { return m_CurrentSource; }

			set
			{
				// Both start as Disconnected so that a change from or to null is compared against
				// Disconnected.
				ConnectionState oldState = ConnectionState.Disconnected;
				ConnectionState newState = ConnectionState.Disconnected;
				SerialSource OldSource = m_CurrentSource;

				// Unhook the outgoing source first so a later event or dispose from it no longer
				// reaches this provider.
				if(m_CurrentSource != null)
				{
					// When we switch sources remove old event hooks
					m_CurrentSource.Disposed -= Source_Disposed;
					m_CurrentSource.ConnectionStateChanged -= Source_ConnectionStateChanged;
					oldState = m_CurrentSource.ConnectionState;
				}

				m_CurrentSource = value;

				if(m_CurrentSource != null)
				{
					// New Source
					m_CurrentSource.Disposed += Source_Disposed;
					m_CurrentSource.ConnectionStateChanged += Source_ConnectionStateChanged;
					newState = m_CurrentSource.ConnectionState;
				}

				// SourceChanged is always raised, even when the same source is assigned again;
				// ConnectionStateChanged only when the state differs.
				RaiseSourceChanged();

				// The source changed and the new state is different to
				// the old one. Let's tell the world.
				if(oldState != newState)
				{
					// Cleared, the change is reported on the old source.
					RaiseConnectionStateChanged(m_CurrentSource ?? OldSource);
				}
			}
		}

		public event EventHandler<SerialSourceEventArgs> SourceChanged;
		public event EventHandler<ConnectionStateChanged> ConnectionStateChanged;

		/// <summary>
		/// The source's own event args are forwarded unchanged, with this provider as sender.
		/// </summary>
		private void Source_ConnectionStateChanged(object sender, ConnectionStateChanged e)
		{
			EventHelper.Dispatch(ConnectionStateChanged, this, () => e);
		}

		/// <summary>
		/// Clearing Source unhooks the disposed source and raises SourceChanged, plus
		/// ConnectionStateChanged if it was not Disconnected.
		/// </summary>
		private void Source_Disposed(object sender, EventArgs e)
		{
			// Our source has been disposed...
			Source = null;
		}

		private void RaiseSourceChanged()
		{
			EventHelper.Dispatch(SourceChanged, this, () => new SerialSourceEventArgs(m_CurrentSource));
		}

		private void RaiseConnectionStateChanged(SerialSource Source)
		{
			EventHelper.Dispatch(this.ConnectionStateChanged, this, () => new ConnectionStateChanged(Source));
		}
	}
}
