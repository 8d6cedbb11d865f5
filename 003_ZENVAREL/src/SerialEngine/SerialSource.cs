/*
 * Abstract base for serial data sources. It gives each instance an id, saves and loads the display
 * name and sort order through XML or a store, and forwards written bytes to the data destinations
 * of a manager that derived classes supply. Connecting is guarded by a single cancellation token
 * source held under a lock. That lets one connect run at a time and lets CancelConnection abort
 * it. ConnectAsync and Disconnect raise ConnectionStateChanged when they finish, and Dispose
 * closes the connection before notifying and releasing services.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using NLog;
using ZENVAREL.Persistence;
using ZENVAREL.Protocols;
using ZENVAREL.Protocols.DataInterface;
using ZENVAREL.ServicesModel;

namespace ZENVAREL.SerialEngine
{
    // Sources inherit this to provide a basic data source.
    public abstract class SerialSource : IDisposable, ISerialSourceDiagnostics
    {
        /// <summary>
        /// Default SortOrder until Load supplies one.
        /// </summary>
        public const int UnsortedOrder = -1;

        public const int c_nInvalidSourceId = -1;

        /// <summary>
        /// Shared by all instances: the next id the short constructor hands out. The long
        /// constructor pushes it past any id given explicitly.
        /// </summary>
        private static int s_nNextId;
        public int SortOrder { get; set; } = UnsortedOrder;
        private bool m_bDisposed;
        private readonly int m_nUniqueId;
        private string m_strDisplayName;

        protected readonly ZENVARELServiceContainer m_Services;
        /// <summary>
        /// Token source of the connect in progress; non-null means a connect is pending. It is read
        /// and replaced only under m_oConnectionLock.
        /// </summary>
        private CancellationTokenSource m_ctsCancelConnectionOperation;

        private readonly object m_oConnectionLock = new object();

        /// <summary>
        /// Post-increment: this instance takes the current counter value and the counter moves on;
        /// the other constructor then applies Math.Max as well.
        /// </summary>
        protected SerialSource(string strTypeId, IServiceProvider ParentServices, string strDefaultSourceName)
            : this(strTypeId, ParentServices, strDefaultSourceName, s_nNextId++)
        {
        }

        protected SerialSource(string strTypeId, IServiceProvider ParentServices, string strDefaultSourceName, int nUniqueId)
        {
            if (string.IsNullOrEmpty(strTypeId))
                throw new ArgumentNullException(nameof(strTypeId));

            if (string.IsNullOrEmpty(strDefaultSourceName))
                throw new ArgumentNullException(nameof(strDefaultSourceName));
                
            SourceTypeId = strTypeId;
            m_nUniqueId = nUniqueId;
            // strDefaultSourceName is a composite format string, so "Port {0}" with id 3 gives
            // "Port 3". A name with no placeholder is used unchanged, and stray braces make
            // string.Format throw FormatException.
            m_strDisplayName = string.Format(strDefaultSourceName, m_nUniqueId);
            m_Services = new ZENVARELServiceContainer(ParentServices);

            // Keeps later automatic ids clear of explicit ones: after ids 0 and 1, creating id 7
            // moves the counter to 8.
            s_nNextId = Math.Max(s_nNextId, m_nUniqueId + 1);
        }

        protected virtual void Dispose(bool bDisposing)
        {
            // Only the first disposing call tears down. The connection is closed, then Disposed
            // handlers run, and only then is the service container disposed. A call with
            // bDisposing false only sets the flag.
            if (bDisposing && !m_bDisposed)
            {
                CloseConnection();
                EventHelper.Dispatch(Disposed, this);
                m_Services.Dispose();
            }

            m_bDisposed = true;
        }

        protected void ThrowIfDisposed()
        {
            if (m_bDisposed) throw new ObjectDisposedException(nameof(SerialSource));
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Called to write port configuration.
        /// </summary>
        /// <param name="xmlOutput">
        /// XmlWriter where element is to be written.  XML element is currently open for data source.
        /// Element will be closed by calling routine.
        /// </param>
        public virtual void Save(XmlWriter xmlOutput)
        {
            ThrowIfDisposed();
            // Load does not read id back; a source's id comes only from its constructor.
            xmlOutput.WriteElementString( "id", XmlConvert.ToString(m_nUniqueId));
            xmlOutput.WriteElementString( "display-name", m_strDisplayName);
            xmlOutput.WriteElementString( "sort-order", XmlConvert.ToString(SortOrder));
        }

        public virtual void Load(XmlNode xnSource)
        {
            ThrowIfDisposed();
            // Missing elements keep the current values. The field is assigned directly, so this
            // load raises no DisplayNameChanged, unlike the store-based Load.
            m_strDisplayName = GetOrDefault(xnSource, "display-name", m_strDisplayName);
            SortOrder = GetOrDefault(xnSource, "sort-order", SortOrder);
        }

        protected string GetOrDefault(XmlNode xnSource, string strNodeName, string strDefault)
        {
            XmlNode xnNode = xnSource[strNodeName];
            return xnNode == null ? strDefault : xnNode.InnerText;
        }

        protected int GetOrDefault(XmlNode xnSource, string strNodeName, int nDefault)
        {
            XmlNode xnNode = xnSource[strNodeName];
            // XmlConvert.ToInt32 throws FormatException for non-numeric or empty text and
            // OverflowException for values outside Int32.
            return xnNode == null ? nDefault : XmlConvert.ToInt32(xnNode.InnerText);
        }

        protected ushort GetOrDefault(XmlNode xnSource, string strNodeName, ushort uDefault)
        {
            XmlNode xnNode = xnSource[strNodeName];
            // Allowed range is 0 to 65535; text such as "70000" throws OverflowException.
            return xnNode == null ? uDefault : XmlConvert.ToUInt16(xnNode.InnerText);
        }

        /// <summary>
        /// Called to write port configuration.
        /// </summary>
        public virtual void Save(IStoreWriter sw)
        {
            ThrowIfDisposed();
            // When the writer is not saving project configuration, the base class writes nothing.
            if (sw.SaveProjectConfiguration)
            {
                sw.ProjectSettings.Set("display-name", m_strDisplayName);
                sw.ProjectSettings.Set("sort-order", SortOrder);
            }
        }

        public virtual void Load(IStoreReader sr)
        {
            ThrowIfDisposed();
            // Goes through the DisplayName setter, so a changed name raises DisplayNameChanged.
            DisplayName = sr.ProjectSettings.GetOrDefault("display-name", m_strDisplayName);
            SortOrder = sr.ProjectSettings.GetOrDefault("sort-order", SortOrder);
        }

        #region "Events"
        public event EventHandler Disposed;
        public event EventHandler<DisplayNameChangedEventArgs> DisplayNameChanged;
        public event EventHandler<ConnectionStateChanged> ConnectionStateChanged;

        protected void RaiseDisplayNameChanged(string strNewDisplayName)
        {
            EventHelper.Dispatch(DisplayNameChanged, this, 
                () => new DisplayNameChangedEventArgs(strNewDisplayName, this));
        }

        protected void RaiseConnectionStateChanged()
        {
            EventHelper.Dispatch(ConnectionStateChanged, this, () => new ConnectionStateChanged(this));
        }

        #endregion "Events"

        #region "Properties"

        public int Id => m_nUniqueId;
        public virtual ConnectionState ConnectionState
        {
            get
            {
                // The base reports only two states; a derived override that reports any other
                // state makes ConnectAsync throw.
                return IsConnected
                    ? ConnectionState.Connected
                    : ConnectionState.Disconnected;
            }
        }
        public virtual bool CanRemove => !IsConnected;
        public abstract bool IsConnected { get; }

        public string SourceTypeId { get; }

        public IReadOnlyCollection<IEndPointAddress> KnownEndPoints => DataProcessorManager.KnownEndPoints;
        public DataDestinationManager DataDestinations => DataProcessorManager.SourceDataDestinations;

        protected abstract IDataProcessorManager DataProcessorManager { get; }

        public IServiceProvider Services => m_Services;
        public IDataContext DefaultDataContext => DataProcessorManager.DefaultDataContext;
        /// <summary>
        /// Null when the manager has no default data context.
        /// </summary>
        public IDataEndPoint DefaultDataEndPoint => DataProcessorManager.DefaultDataContext?.EndPoint;

        public string DisplayName
        {
            get
            {
                return m_strDisplayName;
            }
            set
            {
                // Active property
                if (!string.Equals(m_strDisplayName, value))
                {
                    m_strDisplayName = value;
                    RaiseDisplayNameChanged(value);
                }
            }
        }

        public virtual string FullDisplayName => m_strDisplayName;

        public abstract string PortDisplayName { get; }

        public void InstallProtocols(params string[] astrProtocolIds)
        {
            // Fails before forwarding the protocol ids if the derived class has no manager yet.
            if (DataProcessorManager == null)
                throw new NullReferenceException(nameof(DataProcessorManager));

            DataProcessorManager.InstallProtocols(astrProtocolIds);
        }
        #endregion "Properties"

        #region "Port operations"

        /// <summary>
        /// Port open worker
        /// </summary> 
        public async Task ConnectAsync()
        {
            ThrowIfDisposed();
            // Stays null unless this call created the token source; the finally block uses that to
            // decide whether to clear it.
            CancellationTokenSource cts = null;
            try
            {
                ConnectionState state = ConnectionState;
                switch (state)
                {
                    case ConnectionState.Connected:
                        // Already connected: nothing is opened, but the finally block still raises
                        // ConnectionStateChanged.
                        break;

                    case ConnectionState.Disconnected:
                        // Throws if another connect is pending. cts then stays null, so that other
                        // connect keeps its token and remains cancellable.
                        cts = GetConnectionTokenSource();
                        await OpenConnectionAsync(cts.Token);
                        break;

                    default:
                        // For example, a derived source reporting a state other than Connected or
                        // Disconnected cannot be connected.
                        throw new SerialConnectionException($"{DisplayName} is {state}");
                }
            }
            finally
            {
                // Only the call that made the token source clears it, so a call that finds a connect
                // pending leaves that connect cancellable. Disposing it under the lock keeps
                // CancelConnection from cancelling a disposed token source.
                if (cts != null)
                {
                    lock (m_oConnectionLock)
                    {
                        m_ctsCancelConnectionOperation?.Dispose();
                        m_ctsCancelConnectionOperation = null;
                    }
                }
                // Raised whether the connect succeeded, was already done, was cancelled, or threw.
                RaiseConnectionStateChanged();
            }
        }

        public void CancelConnection()
        {
            lock (m_oConnectionLock)
            {
                // Does nothing when no connect is pending. Holding the lock stops ConnectAsync
                // from disposing the source between the null check and Cancel.
                m_ctsCancelConnectionOperation?.Cancel();
            }
        }

        /// <summary>
        /// Receives the token that CancelConnection cancels.
        /// </summary>
        protected abstract Task OpenConnectionAsync(CancellationToken ctAbortConnection);

        /// <summary>
        /// Port close worker
        /// </summary>
        public void Disconnect()
        {
            try
            {
                // Does not check disposal or cancel a pending connect; the event is raised even if
                // closing throws.
                CloseConnection();
            }
            finally
            {
                RaiseConnectionStateChanged();
            }
        }

        CancellationTokenSource GetConnectionTokenSource()
        {
            lock (m_oConnectionLock)
            {
                // A second concurrent ConnectAsync lands here instead of replacing the pending
                // token source.
                if (m_ctsCancelConnectionOperation != null)
                    throw new SerialConnectionException("Connection in progress");

                m_ctsCancelConnectionOperation = new CancellationTokenSource();
                return m_ctsCancelConnectionOperation;
            }
        }

        protected abstract void CloseConnection();

        #endregion "Port operations"

        #region "Sending support"

        public virtual void Write(byte[] abyData, int nOffset, int nLength)
        {
            // While disconnected, writes are dropped without error and no destination is told.
            if (!IsConnected)
                return;

            DispatchSentData(abyData, nOffset, nLength);
        }

        private void DispatchSentData(byte[] abyData, int nOffset, int nLength)
        {
            DataDestinations.Invoke<IBinaryDataSent>(
                x =>
                {
                    // Each destination gets its own copy of the slice: 10 bytes with offset 2 and
                    // length 3 yield bytes 2 to 4. Skip and Take clip silently, so a range past
                    // the end gives fewer bytes.
                    x.ProcessData(abyData.Skip(nOffset).Take(nLength).ToArray());
                });
        }

        #endregion "Sending support"

        /// <summary>
        /// Base sources claim no port; derived classes override to report port use.
        /// </summary>
        public virtual bool UsingPort(string strPort) => false;

        public virtual bool MatchesPort(string strPort) => false;

        /// <summary>
        /// Add the specified data processor manager to the list of targets where received data from this source
        /// will be forwarded.
        /// </summary>
        public void AddDispatchTarget(SerialSource Target)
        {
            // Null and self are ignored, so a source never forwards received data to its own
            // manager.
            if (Target != null && Target != this)
                DataProcessorManager.AddDispatchTarget(Target.DataProcessorManager);
        }

        /// <summary>
        /// Remove the specified data processor manager from the list of targets where received data from this source
        /// will be forwarded.
        /// </summary>
        public void RemoveDispatchTarget(SerialSource Target)
        {
            // Uses the same null and self filter as AddDispatchTarget, so removal mirrors adding.
            if (Target != null && Target != this)
                DataProcessorManager.RemoveDispatchTarget(Target.DataProcessorManager);
        }

        /// <summary>
        /// Returns the display name of this source for the SerialSource listbox
        /// </summary>
        /// <returns>The display name</returns>
        public override string ToString() => DisplayName;

        /// <summary>
        /// Yields null when the manager does not implement the diagnostics interface.
        /// </summary>
        IDataProcessorManagerDiagnostics ISerialSourceDiagnostics.DataProcessorManager => DataProcessorManager as IDataProcessorManagerDiagnostics;
    }
}
