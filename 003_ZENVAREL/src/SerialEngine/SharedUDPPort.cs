/*
 * Makes a local UDP port into a data source. Opening binds a UdpClient to the port number and
 * starts a receive loop that routes each datagram to a data processor chosen by the sender's
 * address. Sends go to the default destination or to an explicit endpoint, and the destination is
 * resolved before each send. The port number and destination persist to XML and to a store: the
 * destination goes to user settings, and both go to project settings when project configuration is
 * saved. Sends and closing share m_oDataLock, and the static receive callback reaches the instance
 * through ReceiverData.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using ZENVAREL.Persistence;
using ZENVAREL.Protocols;
using NLog;
using Resources = ZENVAREL.SerialEngine.Properties.Resources;

namespace ZENVAREL.SerialEngine
{
    /// <summary>
    ///   A Shared UDP port that allows for communication on UDP.
    /// </summary>
    public class SharedUDPPort : BaseNetworkConnection, IInternetSource, INetworkSource
    {
        #region Constants
        public const string TypeId = "SharedUDPPort";
        #endregion

        #region Constructors
        public SharedUDPPort(ProtocolManager ProtocolProvider)
            : base(TypeId, ProtocolProvider, Resources.DefaultUDPSourceName)
        {
            // The processor must exist before SetupDefaultAddresses, because the
            // DefaultDestination setter calls m_DataProcessor.SetDefaultDestination.
            m_DataProcessor = SetupDataProcessing(ProtocolProvider);
            SetupDefaultAddresses();
        }

        public SharedUDPPort(ProtocolManager ProtocolProvider, int nSourceId)
            : base(TypeId, ProtocolProvider, Resources.DefaultUDPSourceName, nSourceId)
        {
            m_DataProcessor = SetupDataProcessing(ProtocolProvider);
            SetupDefaultAddresses();
        }
        #endregion

        #region Clean up
        protected override void Dispose(bool bDisposing)
        {
            // The processor is disposed whatever the value of bDisposing.
            m_DataProcessor.Dispose();
            base.Dispose(bDisposing);
        }
        #endregion

        private void SetupDefaultAddresses()
        {
            // set defaults
            m_PortNumber = 8888;
            DefaultDestination = new RawIPAddress(new IPAddress(new byte[] { 127, 0, 0, 1 }), m_PortNumber);
        }

        private MultiDataProcessorManager<IInternetAddress> SetupDataProcessing(ProtocolManager ProtocolProvider)
        {
            // Processors are keyed by address using default equality. The factory builds an
            // InternetEndPoint the first time each address is seen.
            return new MultiDataProcessorManager<IInternetAddress>(
                this,
                ProtocolProvider,
                EqualityComparer<IInternetAddress>.Default,
                (address) => new InternetEndPoint(address, this),
                false);
        }

        #region Save / Load
        
        /// <summary>
        /// Carries the client, owner and port number into the static callback. Each pending receive
        /// keeps the client it was begun on, even after a reconnect replaces m_Connection.
        /// </summary>
        private class ReceiverData
        {
            #region member fields
            public readonly ushort m_PortNumber;
            public readonly UdpClient m_Connection;
            public readonly SharedUDPPort m_Port;
            #endregion

            public ReceiverData(UdpClient Connection, SharedUDPPort Port, ushort PortNumber)
            {
                m_PortNumber = PortNumber;
                m_Connection = Connection ?? throw new ArgumentNullException(nameof(Connection));
                m_Port = Port ?? throw new ArgumentNullException(nameof(Port));
            }
        }

        public override void Save(XmlWriter xmlOutput)
        {
            base.Save(xmlOutput);
            
            // write port number and destination
            xmlOutput.WriteElementString("port-number", XmlConvert.ToString(m_PortNumber));
            xmlOutput.WriteStartElement(PersistedDestinationName);
            DefaultDestination.Save(xmlOutput);
            xmlOutput.WriteEndElement();
        }

        public override void Load(XmlNode xnSource)
        {
            // Load base
            base.Load(xnSource);

            // get port number
            m_PortNumber = GetOrDefault(xnSource, "port-number", m_PortNumber);

            // load destination
            var xnDestination = xnSource[PersistedDestinationName];
            if (xnDestination != null)
                DefaultDestination = IPEndPointAddressBase.Create(xnDestination);
            else
                DefaultDestination = new RawIPAddress();
        }

        public override void Load(IStoreReader sr)
        {
            // Load base
            base.Load(sr);
            // The port number is read only from project settings, with the current value as the
            // fallback.
            m_PortNumber = sr.ProjectSettings.GetOrDefault("port-number", m_PortNumber);

            // A user-setting destination takes precedence over the project one. If neither exists,
            // an empty RawIPAddress is used.
            if (sr.UserSettings.TryGet(PersistedDestinationName, out XElement destination))
            {
                DefaultDestination = IPEndPointAddressBase.Create(destination);
            }
            else if (sr.ProjectSettings.TryGet(PersistedDestinationName, out destination))
            {
                DefaultDestination = IPEndPointAddressBase.Create(destination);
            }
            else
            {
                DefaultDestination = new RawIPAddress();
            }
        }

        public override void Save(IStoreWriter sw)
        {
            base.Save(sw);

            // The processor's own destination is read directly, because the DefaultDestination
            // getter never returns null and so cannot show "none". An empty string is saved in
            // that case.
            if (m_DataProcessor.DefaultDestination != null)
            {
                sw.UserSettings.Set(PersistedDestinationName, m_DataProcessor.DefaultDestination?.ToXElement());
            }
            else
            {
                sw.UserSettings.Set(PersistedDestinationName, string.Empty);
            }

            if (sw.SaveProjectConfiguration)
            {
                // write port settings
                sw.ProjectSettings.Set("port-number", m_PortNumber);


                if (m_DataProcessor.DefaultDestination != null)
                {
                    // write destination settings
                    sw.ProjectSettings.Set(PersistedDestinationName, m_DataProcessor.DefaultDestination.ToXElement());
                }
                else
                {
                    sw.ProjectSettings.Set(PersistedDestinationName, string.Empty);
                }
            }
        }
        #endregion

        #region Events

        public event EventHandler<UDPPortChanged> UDPPortChanged;

        public event EventHandler<DestinationChangedEventArgs> DestinationChanged;

        private void RaiseUDPPortChanged(ushort PortNumber)
        {
            // port number changed, raise change of the display name as well.
            RaiseDisplayNameChanged(PortNumber.ToString());

            // raise change on port
            EventHelper.Dispatch(UDPPortChanged, this, () => new UDPPortChanged(this, PortNumber));
        }
        #endregion

        #region SerialSource Members
        public override string PortDisplayName => m_PortNumber.ToString();

        #endregion

        #region Properties
        public ushort PortNumber
        {
            get { return m_PortNumber; }
            // Changing the number does not rebind an open socket. OpenConnectionAsync uses it the
            // next time it connects.
            set
            {
                if (m_PortNumber != value)
                {
                    m_PortNumber = value;
                    RaiseUDPPortChanged(m_PortNumber);
                }
            }
        }

        public IInternetAddress DefaultDestination
        {
            // Never null: an empty RawIPAddress stands in when the processor has no destination.
            get => m_DataProcessor.DefaultDestination ?? new RawIPAddress();
            set
            {
                // DestinationChanged and the multicast DNS step happen only when the processor
                // reports that the destination changed.
                if (m_DataProcessor.SetDefaultDestination(value))
                {
                    EventHelper.Dispatch(DestinationChanged, this, () => new DestinationChangedEventArgs(value));

                    // enable multicast dns
                    if (value is MulticastDNSAddress)
                        EnableMulticastDNS();
                }
            }
        }

        /// <summary>
        /// Data processor
        /// </summary>
        protected override IDataProcessorManager DataProcessorManager => m_DataProcessor;

        #endregion

        #region Connection
        /// <summary>
        /// Runs synchronously and reports progress from Connecting to Connected, or to Disconnected
        /// on a socket error.
        /// </summary>
        protected override Task OpenConnectionAsync(CancellationToken ctAbort)
        {
            if (!IsConnected)
            {
                try
                {
                    // no data
                    ConnectionProgress = TcpConnectionProgress.Connecting;

                    // create a new connection
                    m_Connection = new UdpClient(m_PortNumber);
                    // One receive is pending at a time; ReceiverCallback starts the next one after
                    // processing.
                    m_Connection.BeginReceive(ReceiverCallback, new ReceiverData(m_Connection, this, m_PortNumber));

                    ConnectionProgress = TcpConnectionProgress.Connected;
                }
                catch (SocketException ex)
                {
                    ConnectionProgress = TcpConnectionProgress.Disconnected;

                    // no data
                    DestroyConnection();

                    // This error code is reported as the duplicate-connection message with the
                    // port number. Any other socket error is rethrown unchanged.
                    if (ex.ErrorCode == 10048)
                    {
                        throw new SerialConnectionException(string.Format(Resources.UDP_DuplicateConnection, m_PortNumber), ex);
                    }
                    throw;
                }
            }

            return Task.CompletedTask;
        }
        #endregion

        #region Closing, sending and INetworkSource Members
        protected override void CloseConnection()
        {
            // The lock keeps a close from running in the middle of a Write.
            if (IsConnected)
            {
                lock (m_oDataLock)
                {
                    ConnectionProgress = TcpConnectionProgress.Disconnected;
                    DestroyConnection();
                }
            }
        }

        private void DestroyConnection()
        {
            // The field is cleared before Close. The pending receive then ends with
            // ObjectDisposedException, which the callback treats as "stop receiving".
            var Connection = m_Connection;
            m_Connection = null;

            Connection?.Close();
        }

        public override void Write(byte[] abyData, int nOffset, int nCount)
        {
            // The default destination is resolved again on every call.
            Write(DefaultDestination, abyData, nOffset, nCount);
        }

        private void Write(IEndPointAddress Destination, byte[] abyData, int nOffset, int nCount)
        {
            var RemoteEndPoint = ResolveIPAddress(Destination);
            Write(RemoteEndPoint, abyData, nOffset, nCount);
        }

        public void Write(IPEndPoint Destination, byte[] abyData, int nOffset, int nCount)
        {
            lock (m_oDataLock)
            {
                try
                {
                    // With offset 0 the caller's array is sent directly. Otherwise the slice is
                    // copied first; for example, offset 4 and count 10 copies bytes 4 to 13.
                    if (nOffset == 0)
                    {
                        m_Connection.Send(abyData, nCount, Destination);
                    }
                    else
                    {
                        byte[] abySendData = new byte[nCount];
                        Array.Copy(abyData, nOffset, abySendData, 0, abySendData.Length);
                        m_Connection.Send(abySendData, nCount, Destination);
                    }
                    base.Write(abyData, nOffset, nCount);
                }
                catch (InvalidOperationException ex)
                {
                    throw new SerialConnectionException(string.Format(Resources.Err_CantSend, ex.Message), ex);
                }
            }
        }

        public IEndPointAddress CreateBroadcastEndPoint()
        {
            // broadcast
            return new RawIPAddress(new IPAddress(new byte[] {255, 255, 255, 255}), m_PortNumber);
        }

        /// <summary>
        /// A null destination throws ArgumentNullException, and a non-internet address throws
        /// InvalidDestinationException. The processor for the address is fetched or created.
        /// </summary>
        public IDataContext GetContext(IEndPointAddress Destination)
        {
            if (Destination == null) 
                throw new ArgumentNullException(nameof(Destination));

            IInternetAddress RemoteEndPoint;
            if ((RemoteEndPoint = Destination as IInternetAddress) == null) 
                throw new InvalidDestinationException(Destination);

            return new DataContext(GetProcessor(RemoteEndPoint).DataEndPoint, DataDestinations);
        }
        #endregion

        #region helpers

        private IPEndPoint ResolveIPAddress(IEndPointAddress Destination)
        {
            if (Destination == null) 
                throw new ArgumentNullException(nameof(Destination));

            IInternetAddress Remote;
            if ((Remote = Destination as IInternetAddress) == null) 
                throw new InvalidDestinationException(Destination);

            // could take a long time
            return Task.Run(() => Remote.ResolveAsync()).Result;
        }

        /// <summary>
        ///   Gets the processor for the specified address.
        /// </summary>
        /// <param name = "Device">The destination address of the processor.</param>
        /// <returns></returns>
        private DataProcessor GetProcessor(IInternetAddress Device)
        {
            return m_DataProcessor.GetProcessor(Device);
        }

        /// <summary>
        ///   Gets the processor for the specified address.
        /// </summary>
        /// <param name = "IPAddress">The destination IP Address of the processor.</param>
        /// <returns></returns>
        private DataProcessor GetProcessor(IPEndPoint IPAddress)
        {
            // Wraps the sender endpoint so it can be used as a key in the processor map.
            return GetProcessor(new RawIPAddress(IPAddress));
        }
        #endregion

        #region asynchronous receive methods

        private static void ReceiverCallback(IAsyncResult Result)
        {
            ReceiverData Args = (ReceiverData)Result.AsyncState;
            byte[] abyReadBuffer;
            // Only a placeholder: EndReceive overwrites it with the sender's address.
            IPEndPoint RemoteHost = new IPEndPoint(IPAddress.Any, Args.m_PortNumber);

            try
            {
                // Each datagram is processed before the next receive starts, so datagrams are
                // handled one at a time and in order.
                abyReadBuffer = Args.m_Connection.EndReceive(Result, ref RemoteHost);
                Args.m_Port.GetProcessor(RemoteHost).Process(abyReadBuffer);

                // read again
                Args.m_Connection.BeginReceive(ReceiverCallback, Args);
            }
            catch (SocketException Ex) when (Ex.SocketErrorCode == SocketError.ConnectionReset)
            {
                // A port-unreachable answer to an earlier send is reported on the next receive.
                // Only that send failed and the socket still works, so receiving goes on.
                try
                {
                    Args.m_Connection.BeginReceive(ReceiverCallback, Args);
                }
                catch (SocketException)
                {
                    // stop receiving
                    Args.m_Port.CloseConnection();
                }
                catch (ObjectDisposedException)
                {
                    // stop receiving
                }
            }
            catch (SocketException Ex)
            {
                // Any other socket error is logged and stops the loop by closing the connection.
                LogManager.GetCurrentClassLogger().Error(Ex, $"Error receiving data: {Ex.SocketErrorCode}");

                // stop receiving
                Args.m_Port.CloseConnection();
            }
            catch (ObjectDisposedException)
            {
                // stop receiving
            }
        }
        #endregion

        #region member fields
        /// <summary>
        /// Created in both constructors before any address is set, and disposed in Dispose.
        /// </summary>
        private readonly MultiDataProcessorManager<IInternetAddress> m_DataProcessor;

        private ushort m_PortNumber;

        /// <summary>
        /// Null while disconnected. DestroyConnection clears it before closing the client.
        /// </summary>
        private UdpClient m_Connection;
        /// <summary>
        /// Guards sending and closing so that neither runs during the other.
        /// </summary>
        private readonly object m_oDataLock = new object();
        #endregion
    }
}
