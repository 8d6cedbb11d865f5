using System;
using System.Threading.Tasks;
using ZENVAREL.Protocols;
using ZENVAREL.Services;

namespace ZENVAREL.SerialEngine
{
    /// <summary>
	///  Network connection. Things in common for shared and private TCP and UDP ports
	/// </summary>
	public abstract class BaseNetworkConnection : SerialSource
	{
		/// <summary>
		/// Read and written under m_oConnectionStateLock through ConnectionProgress; direct writes
		/// skip the change events.
		/// </summary>
		protected TcpConnectionProgress m_ConnectionState;
		private readonly object m_oConnectionStateLock = new object();

		//SERIALIZATION
		protected const string PersistedDestinationName = "destination";

		protected BaseNetworkConnection(string strTypeId, ProtocolManager ProtocolProvider, string strDefaultName)
			: base(strTypeId, ProtocolProvider.Services, strDefaultName)
		{
		}

		protected BaseNetworkConnection(string strTypeId, ProtocolManager GlobalProtocolManager,
			string strDefaultSourceName, int nUniqueId)
			: base(strTypeId, GlobalProtocolManager.Services, strDefaultSourceName, nUniqueId)
		{
		}

		//
		// CONNECTION PROGRESS EVENTS
		//

		public event EventHandler<ConnectionProgressChangedEventArgs> ConnectionProgressChanged;

		/// <summary>
		/// Current progress of connection
		/// </summary>
		/// <remarks>
		/// 	<para>This is for TCP server and Client based connections only. Other values will always
		/// return <see cref="TcpConnectionProgress.Disconnected"/></para>
		/// </remarks>
		public TcpConnectionProgress ConnectionProgress
		{
			get
			{
				lock(m_oConnectionStateLock)
				{
					return m_ConnectionState;
				}
			}

			// The lock only guards the compare-and-store; events are raised outside it so handlers
			// cannot deadlock against it. Setting the same value raises nothing.
			set
			{
				bool bRaiseEvents = false;

				lock(m_oConnectionStateLock)
				{
					if(m_ConnectionState != value)
					{
						m_ConnectionState = value;
						bRaiseEvents = true;
					}
				}

				if(bRaiseEvents)
				{
					EventHelper.Dispatch(ConnectionProgressChanged, this, () => new ConnectionProgressChangedEventArgs(value));
					RaiseConnectionStateChanged();
				}
			}
		}

		/// <summary>
		/// Any progress other than Disconnected, including ResolvingHostName and Connecting, counts
		/// as connected.
		/// </summary>
		public override bool IsConnected
		{
			get { return ConnectionProgress != TcpConnectionProgress.Disconnected; }
		}

		/// <summary>
		/// Called to make sure that we are running the mDNS service browser when we are associated
		/// with .local names
		/// </summary>
		protected void EnableMulticastDNS()
		{
			AppServices.GetService<IMDNSService>()?.AutoStartBrowsing();
		}

		/// <summary>
		/// Progress is set to ResolvingHostName before the await and HostNameResolved after it. If
		/// resolution throws, progress stays at ResolvingHostName for the caller to reset.
		/// </summary>
		protected async Task<System.Net.IPEndPoint> ResolveDestination(IInternetAddress Destination)
		{
			ConnectionProgress = TcpConnectionProgress.ResolvingHostName;
			var resolved = await Destination.ResolveAsync();
			ConnectionProgress = TcpConnectionProgress.HostNameResolved;
			return resolved;
		}
	}
}
