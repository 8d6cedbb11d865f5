/*
 * Turns one serial port, either a physical COM port or a port taken from a virtual stream, into a
 * data source. Opening builds the port from the stored name and configuration, then starts a chain
 * of asynchronous reads that hand each received chunk to the data processor. The open port and the
 * configuration are shared across threads under m_oPortPropertiesLock, and writes are serialized
 * by a separate lock. Settings persist both to XML and to a store, where the port name goes to
 * user settings and the configuration to project scope. A port-removed notification from the port
 * manager disconnects the port, and disposal unsubscribes before it closes.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using ZENVAREL.Persistence;
using ZENVAREL.Protocols;
using ZENVAREL.SerialEngine.Properties;
using ZENVAREL.SerialEngine.Simulation;
using ZENVAREL.SerialEngine.Sources;
using NLog;
using Resources = ZENVAREL.SerialEngine.Properties.Resources;

namespace ZENVAREL.SerialEngine
{
    /// <summary>
    /// Shared RS232 port which can be shared between multiple modules
    /// </summary>
    public class SharedRS232Port : SerialSource
    {
        #region Constants

        /// <summary>
        /// The name of the type. Used for persistence
        /// </summary>
        public const string TypeId = "SharedRS232Port";

        #endregion

        #region fields

        /// <summary>
        /// Size of the single read buffer, so each completed read delivers at most 2048 bytes. A
        /// 5000-byte burst therefore needs at least three reads.
        /// </summary>
        private const int MaxBufferSize = 2048;
        /// <summary>
        /// Null while disconnected. It is assigned, read and swapped out only under
        /// m_oPortPropertiesLock, and ReadComplete treats null as "closed, stop reading".
        /// </summary>
        private ISerialPort m_Port;

        #endregion

        #region Constructor

        /// <summary>
        /// The two public-facing constructors always create the default single data processor.
        /// </summary>
        internal SharedRS232Port(ProtocolManager GlobalProtocolProvider)
            : base(SharedRS232Port.TypeId, GlobalProtocolProvider.Services, Resources.DefaultRS232SourceName)
        {
            // Every constructor subscribes to port removal, and Dispose undoes this through
            // DetachPortManager.
            AttachPortManager();
            m_DataProcessor = new SingleDataProcessorManager(this, GlobalProtocolProvider, false);
        }

        protected internal SharedRS232Port(ProtocolManager GlobalProtocolProvider, int nId)
            : base(SharedRS232Port.TypeId, GlobalProtocolProvider.Services, Resources.DefaultRS232SourceName, nId)
        {
            AttachPortManager();
            m_DataProcessor = new SingleDataProcessorManager(this, GlobalProtocolProvider, false);
        }

        /// <summary>
        /// The derived-type constructors create the default processor only when
        /// bSetupDefaultDataProcessing is true. Otherwise m_DataProcessor stays null and
        /// DataProcessorManager returns null.
        /// </summary>
        protected SharedRS232Port(string strTypeId, ProtocolManager GlobalProtocolProvider, string strSourceName, bool bSetupDefaultDataProcessing)
            : base(strTypeId, GlobalProtocolProvider.Services, strSourceName)
        {
            AttachPortManager();
            if (bSetupDefaultDataProcessing)
                m_DataProcessor = new SingleDataProcessorManager(this, GlobalProtocolProvider, false);
        }

        protected SharedRS232Port(string strTypeId, ProtocolManager GlobalProtocolProvider, string strSourceName, int nId, bool bSetupDefaultDataProcessing)
            : base(strTypeId, GlobalProtocolProvider.Services, strSourceName, nId)
        {
            AttachPortManager();
            if (bSetupDefaultDataProcessing)
                m_DataProcessor = new SingleDataProcessorManager(this, GlobalProtocolProvider, false);
        }

        #endregion

        #region Dispose

        /// <summary>
        /// The listener is detached before closing, so a port-removed notification arriving during
        /// teardown no longer reaches Disconnect on this instance.
        /// </summary>
        protected override void Dispose(bool bDisposingManaged)
        {
            if (bDisposingManaged)
            {
                DetachPortManager();
                // CloseConnection swaps m_Port to null and closes and disposes the port it took.
                CloseConnection();
                m_Port?.Dispose();
                m_Port = null;
            }

            base.Dispose(bDisposingManaged);
        }

        #endregion
        #region IPortManager

        private void AttachPortManager()
        {
            // Monitor port changes
            var portManager = GetPortManager();
            // GetService can return null when no port manager is registered. In that case removals
            // are simply not monitored, and DetachPortManager skips in the same way.
            if (portManager != null)
            {
                portManager.PortRemoved += PortManager_PortRemoved;
            }
        }

        private void DetachPortManager()
        {
            // Detach port removed listener
            var portManager = GetPortManager();
            if (portManager != null)
            {
                portManager.PortRemoved -= PortManager_PortRemoved;
            }
        }

        private IPortManager GetPortManager()
        {
            return ZENVAREL.Services.AppServices.GetService<IPortManager>();
        }

        /// <summary>
        /// Only a removal that matches this source's current port name disconnects. Removals of
        /// other ports are ignored.
        /// </summary>
        private void PortManager_PortRemoved(object sender, PortEventArgs e)
        {
            // Disconnect if our port was removed
            if (PortName.Equals(e.Port))
                Disconnect();
        }

        #endregion
        #region Save / Load

        /// <summary>
        /// Save configuration
        /// </summary>
        /// <param name="xmlOutput"></param>
        public override void Save(XmlWriter xmlOutput)
        {
            // Base data is written first, then a port-name element, then the configuration as
            // sibling content. Load(XmlNode) reads the same children back from one node.
            base.Save(xmlOutput);
            
            // Write port settings
            xmlOutput.WriteStartElement("port-name");
            m_PortName.Save(xmlOutput);
            xmlOutput.WriteEndElement();

            // Write configuration
            Configuration.Save(xmlOutput);
        }

        public override void Load(XmlNode xnSource)
        {
            base.Load(xnSource);

            // Load port name
            var xnPortName = xnSource.SelectSingleNode("port-name");
            m_PortName = new RS232PortName(xnPortName);

            // load configuration
            Configuration = new RS232PortConfiguration(xnSource);
        }

        /// <summary>
        /// The port name is a per-user setting. A name of type None is stored as an empty string,
        /// and the type is stored by its enum name so Load can parse it back.
        /// </summary>
        public override void Save(IStoreWriter sw)
        {
            base.Save(sw);

            // Write port name
            sw.UserSettings.Set("port-name", m_PortName.Type == RS232PortName.EPortType.None ? string.Empty : m_PortName.Port);
            // Written alongside the name so Load can restore the exact port kind. For example,
            // "COM3" with "Fixed" comes back as a fixed port rather than as a name of unknown
            // type.
            sw.UserSettings.Set("port-type", m_PortName.Type.ToString());

            // Flush
            if (sw.SaveProjectConfiguration)
            {
                // Write configuration
                using (var xmlOutput = sw.CreateWriter("port-config", PersistentScopeSelection.Project))
                {
                    // The wrapper element becomes the DocumentElement that Load(IStoreReader)
                    // passes to the configuration constructor.
                    xmlOutput.WriteStartElement("rs232-config");
                    Configuration.Save(xmlOutput);
                    xmlOutput.WriteEndElement();
                }
            }
        }

        /// <summary>
        /// A user-setting port name overrides the current one only when it exists. Assignment goes
        /// through the PortName property, so a connected port is disconnected, renamed and
        /// reconnected.
        /// </summary>
        public override void Load(IStoreReader sr)
        {
            base.Load(sr);

            // Search for port name in "user settings" first
            string strPortName = null;
            if (sr.UserSettings.TryGet("port-name", ref strPortName))
            {
                // Found. Override current value.
                string strPortType = null;
                // When port-type is missing or does not parse, the code falls back. An empty name
                // gives the default port name, and any other name uses the three-argument
                // constructor with nulls.
                RS232PortName.EPortType ePortType;
                if (sr.UserSettings.TryGet("port-type", ref strPortType) &&
                    Enum.TryParse(strPortType, out ePortType))
                {
                    PortName = new RS232PortName(strPortName, ePortType);
                }
                else
                {
                    PortName = string.IsNullOrEmpty(strPortName)
                                   ? new RS232PortName()
                                   : new RS232PortName(strPortName, null, null);
                }
            }

            XmlDocument configSettings = sr.FindXmlDocument("port-config", PersistentScopeSelection.Project);
            // DocumentElement is the "rs232-config" element written by Save(IStoreWriter). A store
            // saved without project configuration has none, and the current configuration stays.
            if (configSettings != null)
                Configuration = new RS232PortConfiguration(configSettings.DocumentElement);
        }

        /// <summary>
        /// Dispatch the received data to be processed
        /// </summary>
        /// <param name="abyData">Data to process</param>
        protected virtual void DispatchReceivedData(byte[] abyData)
        {
            // Runs on the read-callback thread with a freshly allocated array for each read, so
            // the processor may keep the array.
            m_DataProcessor.Process(abyData);
        }

        #endregion

        #region Events

        public event EventHandler<RS232PortNameChangedEventArgs> RS232PortChanged;
        private void RaiseRS232PortChanged(RS232PortName NewName)
        {
            EventHelper.Dispatch(RS232PortChanged, this, () => new RS232PortNameChangedEventArgs(this, NewName));
        }

        public event EventHandler<RS232BaudRateChangedEventArgs> BaudRateChanged;
        private void RaiseBaudRateChanged(int nNewBaudRate)
        {
            EventHelper.Dispatch(BaudRateChanged, this, () => new RS232BaudRateChangedEventArgs(this, nNewBaudRate));
        }

        #endregion

        #region Properties

        /// <summary>
        /// Port Baud Rate
        /// </summary>
        public int BaudRate
        {
            get
            {
                // Return the updated configuration as it might have changed
                lock (m_oPortPropertiesLock)
                    return m_Configuration.BaudRate;
            }
            // The open port is updated first and outside the lock. If that update fails with a
            // range or IO error, it is rethrown as SerialConnectionException and the stored
            // configuration is left unchanged.
            set
            {
                try
                {
                    // Update port if it is open. Doesn't affect configuration if it fails
                    var port = GetPort();
                    if (port != null && port.BaudRate != value)
                        port.BaudRate = value;
                }
                catch (Exception ex)
                    when (ex is ArgumentOutOfRangeException || ex is IOException)
                {
                    throw new SerialConnectionException(ex.Message, ex);
                }

                // The event is raised outside the lock and only on an actual change. Setting 9600
                // twice in a row raises BaudRateChanged once.
                var bHasBaudRateChanged = false;
                lock (m_oPortPropertiesLock)
                {
                    if (m_Configuration.BaudRate != value)
                    {
                        m_Configuration.BaudRate = value;
                        bHasBaudRateChanged = true;
                    }
                }

                if (bHasBaudRateChanged)
                    RaiseBaudRateChanged(value);
            }
        }

        /// <inheritdoc />
        public override string PortDisplayName => (m_PortName.Port ?? string.Empty);

        /// <summary>
        /// Port name
        /// </summary>
        public RS232PortName PortName
        {
            get { return m_PortName; }
            // Assigning an equal name does nothing. A different name is copied through the
            // constructor so later changes to the caller's object do not affect this source.
            set
            {
                // Port name just gets set. This shouldn't throw. Port has to be opened explicitly.
                if (!m_PortName.Equals(value))
                {
                    bool bIsConnected = IsConnected;
                    if (bIsConnected)
                        Disconnect();

                    m_PortName = new RS232PortName(value);
                    RaiseRS232PortChanged(m_PortName);

                    // The reconnect runs synchronously via Wait, so the setter blocks its caller
                    // until reconnecting finishes or fails.
                    if (bIsConnected)
                        ConnectAsync().Wait();
                }
            }
        }

        public RS232PortConfiguration Configuration
        {
            // Returns a copy, so callers cannot change the live configuration without going
            // through this setter.
            get
            {
                // Return the updated configuration as it might have changed
                lock (m_oPortPropertiesLock)
                    return new RS232PortConfiguration(m_Configuration);
            }
            // The new values are stored before being applied to an open port, so a failure in
            // ApplyConfiguration leaves them stored. BaudRateChanged is raised after the lock is
            // released.
            set
            {
                var nDesiredBaudRate = value.BaudRate;
                var nPreviousBaudRate = -1;

                lock (m_oPortPropertiesLock)
                {
                    nPreviousBaudRate = m_Configuration.BaudRate;

                    m_Configuration.CopyFrom(value);

                    // Update port if it is open
                    if (m_Port != null)
                        m_Port.ApplyConfiguration(m_Configuration);
                }

                // Make sure outside world sees this change as well
                if (nPreviousBaudRate != nDesiredBaudRate)
                    RaiseBaudRateChanged(value.BaudRate);
            }
        }

        /// <inheritdoc />
        public override string FullDisplayName
        {
            get
            {
                // With no port name this is just DisplayName; otherwise it is, for example, "Name
                // (COM3)".
                if (m_PortName.Port == null)
                    return DisplayName;

                return string.Format("{0} ({1})", DisplayName, m_PortName.Port);
            }
        }

        /// <summary>
        /// Data processor
        /// </summary>
        protected override IDataProcessorManager DataProcessorManager => m_DataProcessor;

        #endregion

        #region Connection handling
        
        /// <inheritdoc />
        protected override Task OpenConnectionAsync(CancellationToken ctAbort)
        {
            // All work is done synchronously and a completed task is returned. If the port is
            // already open, nothing happens.
            if (!IsConnected)
            {
                ISerialPort port = null;
                try
                {
                    // Create port and open it
                    port = CreatePort();
                    // When CreatePort yields null, nothing is opened and IsConnected stays false.
                    if (port != null)
                    {
                        port.Open();

                        // The port is published and its first read started inside the lock. This
                        // ensures ReadComplete's GetPort already sees the port the read belongs
                        // to.
                        lock (m_oPortPropertiesLock)
                        {
                            m_Port = port;
                            // After ownership passes to m_Port, the local variable is cleared so
                            // the finally block disposes the port only when Open or an earlier
                            // step failed.
                            port = null;

                            // Start reading from port
                            StartReadingFromSerialPort(m_Port);
                        }
                    }
                }
                catch (IOException ex)
                {
                    // A SerialConnectionException thrown by CreatePort is not caught by these
                    // handlers and passes through unchanged.
                    throw new SerialConnectionException("Could not open the connection. " + ex.Message, ex);
                }
                catch (ArgumentOutOfRangeException ex)
                {
                    throw new SerialConnectionException(ex.Message, ex);
                }
                catch (InvalidOperationException ex)
                {
                    throw new SerialConnectionException(ex.Message, ex);
                }
                catch (UnauthorizedAccessException ex)
                {
                    throw new SerialConnectionException(ex.Message, ex);
                }
                finally
                {
                    port?.Dispose();
                }
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Creates a port based on configuration
        /// </summary>
        /// <returns>null if port could not be found</returns>
        private ISerialPort CreatePort()
        {
            // Lock or else it might change throughout the execution of this method.
            lock (m_oPortPropertiesLock)
            {
                // The lock keeps m_PortName and m_Configuration consistent while the port is
                // built. Type None asks the user to pick a port, and unknown types are reported as
                // unsupported.
                switch (m_PortName.Type)
                {
                    case RS232PortName.EPortType.None:
                        throw new SerialConnectionException("No port is selected. Please select a port.");

                    case RS232PortName.EPortType.Fixed:
                        return CreateCOMPort();

                    case RS232PortName.EPortType.Virtual:
                        return CreateSimulatedCOMPort();

                    default:
                        throw new SerialConnectionException(string.Format("{0} is not supported. Please try a newer version.", m_PortName.Type));
                }
            }
        }

        private ISerialPort CreateCOMPort()
        {
            var port = new COMPort();
            // The configuration is applied before the name, timeouts and return.
            port.ApplyConfiguration(m_Configuration);
            port.PortName = m_PortName.Port;
            // Writes give up after 1000 ms, which Write reports as Err_WriteTimeout. Reads never
            // time out because they are asynchronous and wait for data.
            port.WriteTimeout = 1000;
            port.ReadTimeout = Timeout.Infinite;
            return port;
        }

        private ISerialPort CreateSimulatedCOMPort()
        {
            // Find virtual stream
            var streamManager = m_Services.GetService<IVirtualStreamManager>();
            // The lookup passes this source along with the port name. A missing stream manager or
            // stream produces an error naming the virtual port.
            var stream = streamManager?.FindStream(m_PortName.Port, this);
            if (stream == null)
                throw new SerialConnectionException("Virtual port " + m_PortName.Port + " not found");
            
            var port = stream.GetPort();
            port.ApplyConfiguration(m_Configuration);
            return port;
        }

        private void StartReadingFromSerialPort(ISerialPort Port)
        {
            // The stream is passed as the async state so ReadComplete ends the read on the stream
            // it was begun on.
            if (Port != null)
                Port.BaseStream.BeginRead(m_abyReadBuffer, 0, m_abyReadBuffer.Length, ReadComplete, Port.BaseStream);
        }

        /// <summary>
        /// Callback to <see cref="StartReadingFromSerialPort"/>
        /// </summary>
        /// <param name="ar"></param>
        private void ReadComplete(IAsyncResult ar)
        {
            try
            {
                // A null port means the connection was closed, so the pending read is not ended
                // and no new read starts.
                var source = GetPort();
                if (source != null)
                {
                    // The read is ended on the stream it was begun on: after a disconnect and
                    // connect the current port is another one, whose stream rejects this result.
                    var stream = (Stream)ar.AsyncState;
                    var nReadBytes = stream.EndRead(ar);
                    // A zero-byte read ends the loop, because no further read is started.
                    if (nReadBytes > 0)
                    {
                        // The bytes are copied out because m_abyReadBuffer is reused by the next
                        // read.
                        var abyPayload = new byte[nReadBytes];
                        Buffer.BlockCopy(m_abyReadBuffer, 0, abyPayload, 0, nReadBytes);
                        DispatchReceivedData(abyPayload);

                        // Start reading again, unless the read was begun on a port closed since;
                        // the current port has its own read pending.
                        if (source.BaseStream == stream)
                            StartReadingFromSerialPort(source);
                    }
                }
            }
            catch (IOException)
            {
                // Usually this means that the user has closed the connection.
                return;
            }
            catch (InvalidOperationException)
            {
                // This means that the read operation is canceled because we called close on the port. Just return.
                return;
            }
            catch (UnauthorizedAccessException)
            {
                // Usually this means that the user has closed the connection.
                return;
            }
            catch (ArgumentNullException)
            {
                // Something has gone wrong. Close connection.
                CloseConnection();
            }
        }

        /// <inheritdoc />
        protected override void CloseConnection()
        {
            // The port is swapped out under the lock, so only one of several concurrent callers
            // gets it to close. Closing happens outside the lock.
            ISerialPort portToClose = null;
            lock (m_oPortPropertiesLock)
            {
                portToClose = m_Port;
                m_Port = null;
            }

            // Can't close serial port on another thread because the stream could be reading.
            if (portToClose != null)
            {
                try
                {
                    if (portToClose.IsOpen)
                        portToClose.Close();
                }
                catch (IOException ex)
                {
                    // An IOException is logged and rethrown only if the port still reports open.
                    // The finally block disposes the port in every case.
                    LogManager.GetCurrentClassLogger().Error(ex, "Error closing");
                    if (portToClose.IsOpen)
                        throw;
                }
                finally
                {
                    portToClose.Dispose();
                }
            }
        }

        /// <inheritdoc />
        public override bool IsConnected
        {
            get
            {
                // Port closed if null
                var port = GetPort();
                // A null port counts as not connected.
                return port?.IsOpen ?? false;
            }
        }

        /// <inheritdoc />
        public override bool UsingPort(string strPort)
        {
            return IsConnected && MatchesPort(strPort);
        }

        /// <inheritdoc />
        public override bool MatchesPort(string strPort)
        {
            // Case-insensitive, so "com3" matches "COM3". Two null names also compare equal.
            return string.Equals(strPort, PortName.Port, StringComparison.OrdinalIgnoreCase);
        }
        #endregion

        #region Sending & receiving
        
        /// <summary>
        /// CanWrite determines if data can be written to this source. 
        /// It has to be connected.
        /// </summary>
        public bool CanWrite => IsConnected;

        public bool ResetTogglesDTR
        {
            get
            {
                lock (m_oPortPropertiesLock)
                    return m_Configuration.ResetTogglesDTR;
            }
            // The value is always stored in the configuration. It is applied live only when the
            // open port is a COMPort; other port kinds only keep the stored value.
            set
            {
                COMPort port = null;

                lock (m_oPortPropertiesLock)
                {
                    m_Configuration.ResetTogglesDTR = value;
                    port = m_Port as COMPort;
                }

                if (port != null)
                    port.ResetTogglesDTR = value;
            }
        }

        public bool ResetTogglesRTS
        {
            get
            {
                lock (m_oPortPropertiesLock)
                    return m_Configuration.ResetTogglesRTS;
            }
            set
            {
                COMPort port = null;

                lock (m_oPortPropertiesLock)
                {
                    m_Configuration.ResetTogglesRTS = value;
                    port = m_Port as COMPort;
                }

                if (port != null)
                    port.ResetTogglesRTS = value;
            }
        }

        public bool CanReset
        {
            get
            {
                var port = GetPort();
                // Reports false while disconnected.
                return port?.CanResetDevice ?? false;
            }
        }

        public void Reset()
        {
            var port = GetPort();
            // Does nothing while disconnected.
            port?.ResetDevice();
        }

        /// <summary>
        /// The port is fetched before the writer lock is taken. When disconnected, nothing is sent
        /// but base.Write still runs. Only the three listed exception types are converted to
        /// SerialConnectionException.
        /// </summary>
        public override void Write(byte[] byData, int nOffset, int nCount)
        {
            try
            {
                var port = GetPort();
                lock (m_oPortWriterLock)
                {
                    if (port != null)
                        port.Write(byData, nOffset, nCount);
                }
                base.Write(byData, nOffset, nCount);
            }
            catch (UnauthorizedAccessException ex)
            {
                throw new SerialConnectionException(string.Format(Resources.Err_CantSend, ex.Message), ex);
            }
            catch (InvalidOperationException ex)
            {
                throw new SerialConnectionException(string.Format(Resources.Err_CantSend, ex.Message), ex);
            }
            catch (TimeoutException ex)
            {
                throw new SerialConnectionException(Resources.Err_WriteTimeout, ex);
            }
        }

        #endregion

        /// <summary>
        /// Safely returns the port
        /// </summary>
        /// <returns>null if there is no connection or one was not yet established</returns>
        private ISerialPort GetPort()
        {
            // Centralizes the locked read of m_Port used by every path that runs outside the lock.
            lock (m_oPortPropertiesLock)
                return m_Port;
        }

        #region member fields

        /// <summary>
        /// Null when a derived type's constructor passed false for default processing.
        /// </summary>
        private readonly SingleDataProcessorManager m_DataProcessor;

        /// <summary>
        /// Guards m_Port and m_Configuration, and m_PortName while CreatePort runs.
        /// </summary>
        private readonly object m_oPortPropertiesLock = new object();
        /// <summary>
        /// Serializes calls to port.Write so concurrent writers do not interleave their bytes.
        /// </summary>
        private readonly object m_oPortWriterLock = new object();

        protected RS232PortName m_PortName = new RS232PortName();
        /// <summary>
        /// One buffer reused by each read; ReadComplete copies the data out before starting the
        /// next read.
        /// </summary>
        private readonly byte[] m_abyReadBuffer = new byte[MaxBufferSize];
        private readonly RS232PortConfiguration m_Configuration = new RS232PortConfiguration();

        #endregion
    }
}
