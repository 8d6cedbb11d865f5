/*
 * Runs a TCP server that shares one listening port among many remote clients and feeds each
 * client's bytes to its own data processor, keyed by the client's IPEndPoint. OpenConnectionAsync
 * starts a TcpListener on every local address and runs an accept loop on the thread pool. Each
 * accepted client gets its own read task that records it in m_ActiveClients, pulls a processor
 * from m_DataProcessorManager and raises NewConnection; when it ends it removes the record,
 * releases the processor and raises ConnectionClosed. Write finds the open connection for an
 * endpoint under m_oDataLock and sends to it. Cancelling m_ctsStopListeningForConnections stops
 * the listener and closes every client, and its null or non-null state is what IsConnected
 * reports.
 */
using ZENVAREL.Persistence;
using ZENVAREL.Protocols;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;

namespace ZENVAREL.SerialEngine
{
    public class SharedTCPServerPort : SerialSource, IInternetSource, INetworkSource
    {
        public const string TypeId = "SharedTCPServerPort";
        /// <summary>
        /// Passed to TcpListener.Start as the queue length for connections the accept loop has not
        /// yet taken.
        /// </summary>
        const int m_nSocketBacklogSize = 100;

        /// <summary>
        /// Uses the default IPEndPoint equality, so address and port must both match; a client that
        /// reconnects from a new source port gets a separate processor.
        /// </summary>
        readonly MultiDataProcessorManager<IPEndPoint> m_DataProcessorManager;
        /// <summary>
        /// Written by each client's read task and read by Write, so every access goes through
        /// m_oDataLock.
        /// </summary>
        readonly List<Tuple<IPEndPoint, TcpClient>> m_ActiveClients = new List<Tuple<IPEndPoint, TcpClient>>();
        readonly object m_oDataLock = new object();

        /// <summary>
        /// Used until Load or the PortNumber setter replaces it, and read when the listener is
        /// created.
        /// </summary>
        int m_nPort = 11000;
        /// <summary>
        /// Non-null only while listening; its token stops the listener and closes each client's
        /// socket when cancelled.
        /// </summary>
        CancellationTokenSource m_ctsStopListeningForConnections;

        internal SharedTCPServerPort(ProtocolManager ProtocolProvider)
            : base(
            SharedTCPServerPort.TypeId,
            ProtocolProvider.Services,
            Properties.Resources.DefaultTCPServerSourceName)
        {
            // Both constructors build the manager the same way, so a restored source with a given
            // id behaves like a new one.
            m_DataProcessorManager = this.SetupDataProcessing(ProtocolProvider);
        }

        protected internal SharedTCPServerPort(ProtocolManager ProtocolProvider, int nSourceId)
            : base(
            SharedTCPServerPort.TypeId,
            ProtocolProvider.Services,
            Properties.Resources.DefaultTCPServerSourceName,
            nSourceId)
        {
            m_DataProcessorManager = this.SetupDataProcessing(ProtocolProvider);
        }

        protected override void Dispose(bool bDisposing)
        {
            // The manager is disposed before the base class tears down the source.
            m_DataProcessorManager.Dispose();
            base.Dispose(bDisposing);
        }

        private MultiDataProcessorManager<IPEndPoint> SetupDataProcessing(ProtocolManager ProtocolProvider)
        {
            // The factory wraps each client's IPEndPoint in an InternetEndPoint tied to this
            // source when the manager creates its processor.
            return new MultiDataProcessorManager<IPEndPoint>(
                this,
                ProtocolProvider,
                EqualityComparer<IPEndPoint>.Default,
                address => new InternetEndPoint(new RawIPAddress(address), this),
                true);
        }

        #region Saving and Loading Settings

        public override void Save(XmlWriter xmlOutput)
        {
            base.Save(xmlOutput);

            xmlOutput.WriteElementString(
                "port-number",
                XmlConvert.ToString(m_nPort));

            xmlOutput.WriteStartElement("end-point");
            xmlOutput.WriteEndElement();               // end end-point element
        }

        public override void Load(XmlNode xnSource)
        {
            base.Load(xnSource);

            // Keeps the current port when the element is absent.
            m_nPort = this.GetOrDefault(xnSource, "port-number", m_nPort);
        }

        public override void Load(IStoreReader sr)
        {
            base.Load(sr);

            m_nPort = sr.ProjectSettings.GetOrDefault("port-number", m_nPort);
        }

        public override void Save(IStoreWriter sw)
        {
            base.Save(sw);

            // The port is stored only when project configuration is being written.
            if (sw.SaveProjectConfiguration)
            {
                sw.ProjectSettings.Set("port-number", m_nPort);
            }
        }

        #endregion

        #region Port and destination

        public int PortNumber
        {
            get
            {
                return m_nPort;
            }

            set
            {
                // Changes are ignored while listening, because the listener stays bound to the old
                // port. When a change is accepted the events fire even if the value is unchanged.
                if (!IsConnected)
                {
                    m_nPort = value;
                    RaisePortChanged(value);
                }
            }
        }

        public override string PortDisplayName
        {
            get
            {
                return m_nPort.ToString();
            }
        }

        public IPEndPoint DefaultDestination
        {
            get
            {
                return m_DataProcessorManager.DefaultDestination;
            }

            set
            {
                // Events fire only when the manager reports that the default actually changed.
                if (m_DataProcessorManager.SetDefaultDestination(value))
                {
                    RaiseDestinationChanged(value);
                    RaiseConnectionStateChanged();
                }
            }
        }

        protected override IDataProcessorManager DataProcessorManager
        {
            get
            {
                return m_DataProcessorManager;
            }
        }

        public IEndPointAddress CreateBroadcastEndPoint()
        {
            // Always throws, so callers cannot get a broadcast address from this source.
            throw new NotSupportedException("TCP Server doesn't support broadcast. Could implement as send to all connected devices.");
        }

        #endregion

        #region Contexts, events and sending

        public IDataContext GetContext(IEndPointAddress Destination)
        {
            if (Destination == null) throw new ArgumentNullException("Destination");

            // Only internet addresses can be resolved to an IPEndPoint; any other address type is
            // rejected here.
            IInternetAddress Converted = Destination as IInternetAddress;
            if (Converted == null)
                throw new InvalidDestinationException(Destination);

            IPEndPoint Resolved = Converted.Resolve();
            // FindProcessor is used instead of GetProcessor, and a null result means the manager
            // holds no processor for that endpoint, which is reported as an unknown destination.
            IDataEndPoint DataTarget = m_DataProcessorManager.FindProcessor(Resolved)?.DataEndPoint;
            if (DataTarget == null)
                throw new UnknownDestinationException(Destination);

            return new DataContext(DataTarget, DataDestinations);
        }

        public override bool IsConnected
        {
            get
            {
                lock (m_oDataLock)
                {
                    // Read under the same lock as the client list so callers on other threads see
                    // a consistent answer.
                    return (m_ctsStopListeningForConnections != null);
                }
            }
        }

        public override bool CanRemove
        {
            get
            {
                // A source cannot be removed while it is listening.
                return !IsConnected;
            }
        }

        public event EventHandler<TCPPortChanged> PortChanged;

        public event EventHandler<AddressableDestinationChanged> DestinationChanged;

        public event EventHandler<ConnectionEventArgs> NewConnection;

        public event EventHandler<ConnectionEventArgs> ConnectionClosed;

        private void RaisePortChanged(int PortNumber)
        {
            // The display name is the port number, so it is refreshed first; the event argument is
            // created on demand from m_nPort.
            this.RaiseDisplayNameChanged(PortNumber.ToString());
            EventHelper.Dispatch<TCPPortChanged>(
                PortChanged,
                this,
                () => new TCPPortChanged(this, m_nPort));
        }

        private void RaiseDestinationChanged(IPEndPoint Destination)
        {
            EventHelper.Dispatch<AddressableDestinationChanged>(
                DestinationChanged,
                this,
                () => new AddressableDestinationChanged(this, Destination));
        }

        /// <summary>
        /// Sends to one connected client: the client is looked up by endpoint equality under the
        /// lock, and the socket send happens outside the lock. base.Write runs only after a
        /// successful send. A closed or disposed socket and a socket failure both surface as
        /// SerialConnectionException.
        /// </summary>
        public void Write(IPEndPoint Destination, byte[] abyData, int nOffset, int nCount)
        {
            if (Destination == null)
                throw new ArgumentNullException("Destination");

            TcpClient ConnectionForAddress;
            lock (m_oDataLock)
            {
                ConnectionForAddress = m_ActiveClients.FirstOrDefault(x => x.Item1.Equals(Destination))?.Item2;
            }

            // No matching client means it has disconnected or never connected.
            if (ConnectionForAddress == null)
                throw new SerialConnectionException(Properties.Resources.Err_ConnectionClosed);

            try
            {
                ConnectionForAddress.Client.Send(abyData, nOffset, nCount, SocketFlags.None);
                base.Write(abyData, nOffset, nCount);
            }
            catch (ObjectDisposedException)
            {
                throw new SerialConnectionException(Properties.Resources.Err_ConnectionClosed);
            }
            catch (SocketException ex)
            {
                throw new SerialConnectionException(String.Format(Properties.Resources.Err_CantSend, ex.Message), ex);
            }
        }
        #endregion

        #region Listening and client connections
        
        /// <summary>
        /// Does nothing if already listening. It binds the port on every interface, starts the
        /// accept loop without awaiting it and returns a completed task at once. If Start fails,
        /// the listening state is cleared and the error is passed to NotifyConnectionError instead
        /// of being thrown.
        /// </summary>
        protected override Task OpenConnectionAsync(CancellationToken ctAbort)
        {
            if (m_ctsStopListeningForConnections == null)
            {
                m_ctsStopListeningForConnections = new CancellationTokenSource();
                CancellationToken ctStop = m_ctsStopListeningForConnections.Token;

                TcpListener Listener = new TcpListener(IPAddress.Any, m_nPort);
                try
                {
                    Listener.Start(m_nSocketBacklogSize);
                    // Registering Stop on the token lets CloseConnection shut the listener down,
                    // which ends the pending accept with ObjectDisposedException.
                    ctStop.Register(Listener.Stop);
                    Task.Run(() => HandleClientConnections(ctStop, Listener));
                }
                catch (SocketException ex)
                {
                    // Clearing the source makes IsConnected false and lets a later open try again,
                    // for example after the port is freed.
                    m_ctsStopListeningForConnections.Cancel();
                    m_ctsStopListeningForConnections = null;
                    Listener = null;

                    LogManager.GetCurrentClassLogger().Error(ex, "Error handling client");
                    
                    Exception NotificationException;
                    // The listed socket errors, such as AddressAlreadyInUse when the port is
                    // taken, are wrapped in SerialConnectionException; any other code is passed on
                    // as the original SocketException.
                    switch (ex.SocketErrorCode)
                    {
                        case SocketError.AccessDenied:
                        case SocketError.TooManyOpenSockets:
                        case SocketError.AlreadyInProgress:
                        case SocketError.ProtocolNotSupported:
                        case SocketError.ProtocolFamilyNotSupported:
                        case SocketError.AddressFamilyNotSupported:
                        case SocketError.AddressAlreadyInUse:
                        case SocketError.AddressNotAvailable:
                        case SocketError.NetworkDown:
                        case SocketError.NetworkUnreachable:
                        case SocketError.NetworkReset:
                        case SocketError.ConnectionAborted:
                        case SocketError.NoBufferSpaceAvailable:
                        case SocketError.ProcessLimit:
                        case SocketError.SystemNotReady:
                        case SocketError.VersionNotSupported:
                            NotificationException = new SerialConnectionException(ex.Message, ex);
                            break;

                        default:
                            NotificationException = ex;
                            break;
                    }

                    m_DataProcessorManager.NotifyConnectionError(NotificationException);
                }
            }

            return Task.CompletedTask;
        }

        protected override void CloseConnection()
        {
            // Cancelling stops the listener and runs each client's registered Close callback;
            // clearing the field makes IsConnected false. Nothing happens if the port is not
            // listening.
            if (m_ctsStopListeningForConnections != null)
            {
                m_ctsStopListeningForConnections.Cancel();
                m_ctsStopListeningForConnections = null;
            }
        }

        /// <summary>
        /// Accepts clients until stop is requested. Each client is served by its own task, which is
        /// not awaited, so many clients run at once.
        /// </summary>
        async Task HandleClientConnections(CancellationToken ctStop, TcpListener Listener)
        {
            while (!ctStop.IsCancellationRequested)
            {
                try
                {
                    TcpClient ClientConnection = await Listener.AcceptTcpClientAsync();
                    // The continuation closes the client once its read task ends, whether it
                    // finished, failed or returned early.
                    _ = HandleClientCommunication(ClientConnection, ctStop)
                        .ContinueWith(t=>
                        {
                            ClientConnection.Close();
                        });
                }
                catch (ObjectDisposedException) when (ctStop.IsCancellationRequested)
                {
                    // ignored
                }
                catch (Exception ex)
                {
                    LogManager.GetCurrentClassLogger().Error(ex, "Error handling client");
                    // Other accept failures are logged and reported, and the loop goes on to
                    // accept the next client.
                    m_DataProcessorManager.NotifyConnectionError(ex);
                }
            }
        }

        /// <summary>
        /// Serves one client until it disconnects or the port stops. The client record is added
        /// before the processor is fetched and NewConnection is raised, and the finally block
        /// undoes all three in reverse. A 256-byte buffer is reused for every read.
        /// </summary>
        async Task HandleClientCommunication(TcpClient client, CancellationToken ctStop)
        {
            byte[] abyBuffer = new byte[256];
            IPEndPoint EndPoint = null;
            Tuple<IPEndPoint, TcpClient> ConnectionRecord = null;

            try
            {
                EndPoint = client.Client.RemoteEndPoint as IPEndPoint;
                // The remote endpoint is the key for both the client list and the processor, so a
                // client without one is rejected.
                if (EndPoint == null)
                    throw new ApplicationException(
                        String.Format(@"Invalid connection type: {0}", client.Client.RemoteEndPoint));

                lock (m_oDataLock)
                {
                    ConnectionRecord = new Tuple<IPEndPoint, TcpClient>(EndPoint, client);
                    m_ActiveClients.Add(ConnectionRecord);
                }

                DataProcessor Processor = m_DataProcessorManager.GetProcessor(EndPoint);

                EventHelper.Dispatch<ConnectionEventArgs>(
                    NewConnection,
                    this,
                    () => new ConnectionEventArgs(EndPoint));

                NetworkStream OutStream;

                // Closing the client on stop makes a pending ReadAsync end; the registration is
                // disposed when the loop exits so the callback is not kept.
                using (ctStop.Register(() => { client.Close(); }))
                {
                    while (client.Connected && !ctStop.IsCancellationRequested)
                    {
                        OutStream = client.GetStream();
                        int nRead = await OutStream.ReadAsync(abyBuffer, 0, abyBuffer.Length);
                        // A zero-byte read means the remote side closed the connection.
                        if (nRead == 0)
                            break;

                        if (nRead > 0 && !ctStop.IsCancellationRequested)
                        {
                            // The buffer is reused by the next read, so the processor gets its own
                            // copy of exactly nRead bytes.
                            byte[] abyCopy = new byte[nRead];
                            Array.Copy(abyBuffer, abyCopy, abyCopy.Length);

                            Processor.Process(abyCopy);
                        }
                    }
                }
            }
            catch (ObjectDisposedException)
            {
                // A socket disposed by a stop or by the remote close ends quietly; the finally
                // block still runs.
                return;
            }
            catch (System.IO.IOException) when (ctStop.IsCancellationRequested)
            {
                // Mono ends a read on a client closed on stop with an IOException instead.
                return;
            }
            catch (Exception ex)
            {
                LogManager.GetCurrentClassLogger().Error(ex, "Error handling client");
                m_DataProcessorManager.NotifyConnectionError(ex);
            }
            finally
            {
                lock (m_oDataLock)
                {
                    // If the client failed before being added, ConnectionRecord is null and Remove
                    // finds nothing.
                    m_ActiveClients.Remove(ConnectionRecord);
                }

                // ConnectionClosed is raised and the processor released only for a client whose
                // endpoint was read.
                if (EndPoint != null)
                {
                    m_DataProcessorManager.ReleaseProcessor(EndPoint);

                    EventHelper.Dispatch<ConnectionEventArgs>(
                        ConnectionClosed,
                        this,
                        () => new ConnectionEventArgs(EndPoint));
                }
            }
        }
        #endregion
    }
}
