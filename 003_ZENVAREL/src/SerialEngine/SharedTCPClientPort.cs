using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using ZENVAREL.Persistence;
using ZENVAREL.Protocols;
using ZENVAREL.Services;

namespace ZENVAREL.SerialEngine
{
    /// <summary>
	/// This is the old "TCP Client" port. This uses an event, rather than an IOStream pump
	/// </summary>
	public class SharedTCPClientPort : BaseNetworkConnection
	{
		public const string TypeId = "SharedTCPClientPort";
		private NetworkStream m_ActiveStream;
        private readonly SingleDataProcessorManager m_DataProcessor;
		private CancellationTokenSource m_ctsStopConnection;
		private readonly object m_oLock = new object();

		// The client address we are opening
		private IInternetAddress m_ClientAddress = RawIPAddress.LocalHost(23);

		public SharedTCPClientPort(ProtocolManager GlobalProtocolProvider)
			: base(TypeId, GlobalProtocolProvider, ZENVAREL.SerialEngine.Properties.Resources.DefaultTCPClientName)
		{
			m_DataProcessor = new SingleDataProcessorManager(this, GlobalProtocolProvider, false);
		}

		/// <summary>
		/// Called as a factory function to create a new SharedTCPClientPort.
		/// </summary>
		/// <param name="GlobalProtocolProvider"></param>
		/// <param name="nSourceId"></param>
		public SharedTCPClientPort(ProtocolManager GlobalProtocolProvider, int nSourceId)
			: base(TypeId, GlobalProtocolProvider, ZENVAREL.SerialEngine.Properties.Resources.DefaultTCPClientName, nSourceId)
		{
			m_DataProcessor = new SingleDataProcessorManager(this, GlobalProtocolProvider, false);
		}

		public override void Save(XmlWriter xmlOutput)
		{
			base.Save(xmlOutput);
			xmlOutput.WriteStartElement(PersistedDestinationName);

			m_ClientAddress.Save(xmlOutput);

			xmlOutput.WriteEndElement();
		}

		/// <summary>
		/// With no destination element the address resets to a default RawIPAddress. This path
		/// assigns the field directly, so no DestinationChanged is raised and mDNS is not started.
		/// </summary>
		public override void Load(XmlNode xnSource)
		{
			base.Load(xnSource);
			XmlNode xnAddress = xnSource[PersistedDestinationName];

			if(xnAddress != null)
			{
				m_ClientAddress = IPEndPointAddressBase.Create(xnAddress);
			}
			else
			{
				m_ClientAddress = new RawIPAddress();
			}
		}

		/// <summary>
		/// User settings take precedence over project settings. This goes through Destination,
		/// which throws while connected.
		/// </summary>
		public override void Load(IStoreReader sr)
		{
			base.Load(sr);

			if(sr.UserSettings.TryGet(PersistedDestinationName, out XElement xeaddr))
			{
				Destination = IPEndPointAddressBase.Create(xeaddr);
			}
			else if(sr.ProjectSettings.TryGet(PersistedDestinationName, out xeaddr))
			{
				Destination = IPEndPointAddressBase.Create(xeaddr);
			}
			else
			{
				Destination = new RawIPAddress();
			}
		}

		public override void Save(IStoreWriter sw)
		{
			base.Save(sw);
			if(m_ClientAddress != null)
				sw.UserSettings.Set(PersistedDestinationName, m_ClientAddress.ToXElement());
			else
				sw.UserSettings.Set(PersistedDestinationName, string.Empty);

			if(sw.SaveProjectConfiguration)
			{
				if(m_ClientAddress != null)
				{
					sw.ProjectSettings.Set(PersistedDestinationName, m_ClientAddress.ToXElement());
				}
				else
				{
					sw.ProjectSettings.Set(PersistedDestinationName, string.Empty);
				}
			}
		}

		/// <summary>
		/// Raised when the address we are trying to connect to is changed.
		/// </summary>
		public event EventHandler<DestinationChangedEventArgs> DestinationChanged;

		/// <summary>
		/// Set and get the client address.
		/// </summary>
		/// <remarks>
		///	<para>This can not be changed whilst the port is connected, unfortunately
		/// there is no atomic swap to change the endpoint at runtime.</para>
		///</remarks>
		public IInternetAddress Destination
		{
			get
			{
				return m_ClientAddress ?? new RawIPAddress();
			}

			set
			{
				if(IsConnected)
					throw new SerialConnectionException("Can't change end-point address when connected");

				// Compared by reference; assigning an equal but distinct address still raises
				// DestinationChanged.
				if(m_ClientAddress != value)
				{
					m_ClientAddress = value;
					EventHelper.Dispatch(DestinationChanged, this, () => new DestinationChangedEventArgs(value));

					// .local names need the mDNS browser running before they can resolve.
					if(value is MulticastDNSAddress)
					{
						EnableMulticastDNS();
					}
				}
			}
		}

		protected override IDataProcessorManager DataProcessorManager
		{
			get { return m_DataProcessor; }
		}

		public override string PortDisplayName
		{
			get { return m_ClientAddress?.ToString() ?? "none"; }
		}

		/// <summary>
		/// The stream is read and cleared under m_oLock, so a write cannot use a stream that is
		/// being torn down.
		/// </summary>
		public override void Write(byte[] abyData, int nOffset, int nLength)
		{
			try
			{
				lock(m_oLock)
				{
					if(m_ActiveStream != null)
					{
						m_ActiveStream.Write(abyData, nOffset, nLength);
					}
					else
					{
						throw new SerialConnectionException("Can't send. The connection is closed.");
					}
				}

				// Runs only after the bytes have gone to the socket.
				base.Write(abyData, nOffset, nLength);
			}
			catch(IOException ex)
			{
				throw new SerialConnectionException(string.Format(Properties.Resources.Err_CantSend, ex.Message), ex);
			}
			catch(ObjectDisposedException)
			{
				// Our connection has been left dangling. Ignore it.
			}
		}



		protected override async Task OpenConnectionAsync(CancellationToken ctAbort)
		{
			// IsConnected is true from resolving onwards, so a second open while one is in
			// progress does nothing.
			if(!IsConnected)
			{
				try
				{
					var Endpoint = await ResolveDestination(Destination);

					// A cancel during resolution leaves progress at HostNameResolved and does not
					// start the connection.
					if(!ctAbort.IsCancellationRequested)
					{
						CancellationToken ctStop;

						lock(m_oLock)
						{
							m_ctsStopConnection = new CancellationTokenSource();
							ctStop = m_ctsStopConnection.Token;
						}

						// Returns without waiting; the connect and read loop run on a thread pool
						// task and report failures through the data processor.
						StartConnection(Endpoint, ctStop);
					}
				}
				catch(Exception ex)
				{
					Disconnect();
					m_DataProcessor.NotifyConnectionError(ex);
				}
			}
		}

		/// <summary>
		/// The task is not kept; errors inside RunConnection are caught there.
		/// </summary>
		private void StartConnection(IPEndPoint Remote, CancellationToken ctStop)
		{
			Task.Run(() => RunConnection(Remote, ctStop));
		}

		/// <summary>
		/// Cancelling closes the TcpClient through the registration in RunConnection, which ends
		/// the pending read.
		/// </summary>
		protected override void CloseConnection()
		{
			if(IsConnected)
			{
				lock(m_oLock)
				{
					if(m_ctsStopConnection != null)
					{
						m_ctsStopConnection.Cancel();
						m_ctsStopConnection.Dispose();
						m_ctsStopConnection = null;
					}
				}

				ConnectionProgress = TcpConnectionProgress.Disconnected;
			}
		}

		private async Task RunConnection(IPEndPoint Remote, CancellationToken ctStop)
		{
			try
			{
				using(TcpClient Client = new TcpClient())
				{
					ConnectionProgress = TcpConnectionProgress.Connecting;

					await Client.ConnectAsync(Remote.Address, Remote.Port);

					ConnectionProgress = TcpConnectionProgress.Connected;

					byte[] abyBuffer = new byte[256];

					// ReadAsync does not watch the token, so closing the client is what ends a
					// pending read.
					using(var cancelReg = ctStop.Register(() =>
					{
						Client.Close();
					}))
					using(NetworkStream ns = Client.GetStream())
					{
						lock(m_oLock)
							m_ActiveStream = ns; 

						// A read of 0 bytes means the remote end closed; the loop ends and the
						// finally block disconnects.
						while(Client.Connected && !ctStop.IsCancellationRequested)
						{
							int nRead = await ns.ReadAsync(abyBuffer, 0, abyBuffer.Length);
							if(nRead == 0)
								break;

							if(nRead > 0 && !ctStop.IsCancellationRequested)
							{
								// A fresh copy per read, since abyBuffer is reused; for example 10
								// bytes read gives a 10-byte array.
								var abyData = new byte[nRead];
								Array.Copy(abyBuffer, abyData, abyData.Length);
								m_DataProcessor.Process(abyData);
							}
						}
					}
				}
			}
			catch(ObjectDisposedException)
			{
				/* This is a normal exception, we close the socket to unwind a
				 * synchronous read operation. Ignore this */
			}
			catch(IOException) when(ctStop.IsCancellationRequested)
			{
				// Mono ends that read with an IOException instead; ignore it too.
			}
			catch(SocketException ex)
			{
				m_DataProcessor.NotifyConnectionError(new SerialConnectionException(ex.Message));
			}
			catch(Exception ex)
			{
				m_DataProcessor.NotifyConnectionError(ex);
			}
			finally
			{
				// Ends in Disconnected and clears the stream, whatever the exit path, unless a close
				// and reopen has already started another connection, whose state is left alone.
				bool bCurrent;
				lock(m_oLock)
					bCurrent = m_ctsStopConnection == null || m_ctsStopConnection.Token == ctStop;

				if(bCurrent)
				{
					ConnectionProgress = TcpConnectionProgress.Disconnected;

					lock(m_oLock)
					{
						m_ActiveStream = null;
					}
				}
			}
		}
	}
}
