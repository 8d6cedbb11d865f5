using ZENVAREL.Persistence;
using ZENVAREL.Protocols;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;

namespace ZENVAREL.SerialEngine
{
    /// <summary>
    /// Owns every serial source in the project, keeps the default source and the auto-connect list,
    /// and relays per-source connection changes. All shared state is guarded by m_oLock, and events
    /// are always raised outside the lock so handlers can call back into the manager.
    /// </summary>
    public class SerialSourceManager : Component, IApplicationComponentPersistor
    {
        private readonly SourceContainer m_Sources;
        private readonly object m_oLock = new object();
        private SerialSource m_LastDefaultSource;
        private readonly SerialSourceFactory m_SourceFactory;

        /// <summary>
        /// Keep a list of the ids of the serial sources that should be connected at
        /// startup automatically. (Saved/loaded with the project)
        /// </summary>
        private readonly List<int> m_StartupSources = new List<int>();

        public SerialSourceManager(SerialSourceFactory SourceFactory, IServiceProvider ParentServices)
        {
            // The factory is required because every source type is registered into it here and
            // sources are created through it.
            this.m_SourceFactory = SourceFactory ?? throw new ArgumentNullException("SourceFactory");
            this.m_Sources = new SourceContainer(ParentServices);

            // Registration runs in the constructor so that CreateSource works for the built-in
            // types as soon as the manager exists.
            this.RegisterStandardSources();
        }

        private void RegisterStandardSources()
        {
            // Each entry pairs a constructor for a new source with one that takes a persisted id,
            // so a loaded project keeps its ids.
            m_SourceFactory.RegisterSource(
                SharedRS232Port.TypeId,
                pm => new SharedRS232Port(pm),
                (pm, nId) => new SharedRS232Port(pm, nId));

            m_SourceFactory.RegisterSource(
                SharedUDPPort.TypeId,
                pm => new SharedUDPPort(pm),
                (pm, nId) => new SharedUDPPort(pm, nId));

            m_SourceFactory.RegisterSource(
                SharedXbeePort.TypeId,
                pm => new SharedXbeePort(pm),
                (pm, nId) => new SharedXbeePort(pm, nId));

            m_SourceFactory.RegisterSource(
                SharedTCPServerPort.TypeId,
                pm => new SharedTCPServerPort(pm),
                (pm, nId) => new SharedTCPServerPort(pm, nId));

            m_SourceFactory.RegisterSource(
                SharedTCPClientPort.TypeId,
                pm => new SharedTCPClientPort(pm),
                (pm, nId) => new SharedTCPClientPort(pm, nId));

            m_SourceFactory.RegisterSource(
                SharedMergedSource.TypeId,
                pm => new SharedMergedSource(pm),
                (pm, nId) => new SharedMergedSource(pm, nId));

            m_SourceFactory.RegisterSource(
                LoopbackSource.TypeId,
                pm => new LoopbackSource(pm),
                (pm, nId) => new LoopbackSource(pm, nId));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only managed disposal disconnects sources; the finalizer path leaves them
                // untouched.
                Shutdown();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Get or set the default source.  Can return null if there's nothing in the collection.
        /// </summary>
        public SerialSource DefaultSource
        {
            get
            {
                SerialSource prevDefaultSource;
                SerialSource Result;
                lock (m_oLock)
                {
                    // The previous value is kept so the change event can be raised after the lock
                    // is released.
                    prevDefaultSource = m_LastDefaultSource;
                    Result = m_LastDefaultSource;
                    // A stale default, meaning one no longer in the collection, is replaced by the
                    // first remaining source, or by null when the collection is empty. A null
                    // default is never replaced here, so the getter can stay null after sources
                    // are added outside AddSource.
                    if ((Result != null) && (m_Sources.Contains(Result) == false))
                    {
                        Result = m_Sources.Items.FirstOrDefault();
                        m_LastDefaultSource = Result;
                    }
                }

                // Raised outside the lock, and only when the getter itself repaired the default.
                if (prevDefaultSource != Result)
                {
                    RaiseDefaultSourceChanged(Result);
                }

                return Result;
            }
            set
            {
                SerialSource newDefaultSource = null;
                bool bChanged = false;
                
                lock (m_oLock)
                {
                    // Reference comparison, so assigning the current default again raises no
                    // event.
                    if (m_LastDefaultSource != value)
                    {
                        m_LastDefaultSource = value;
                        bChanged = true;

                        newDefaultSource = m_LastDefaultSource;
                    }
                }

                if (bChanged)
                {
                    RaiseDefaultSourceChanged(newDefaultSource);
                }
            }
        }

        /// <summary>
        /// Gets/Sets the Ids of the sources that should be connected automatically at application startup.
        /// </summary>
        public IEnumerable<int> AutoConnectSourceIds
        {
            get
            {
                lock (m_oLock)
                {
                    // A copy is returned so callers can enumerate without holding the lock.
                    return new List<int>(m_StartupSources);
                }
            }
            set
            {
                lock (m_oLock)
                {
                    m_StartupSources.Clear();
                    // Assigning null clears the list instead of throwing.
                    if (value != null)
                    {
                        m_StartupSources.AddRange(value);
                    }
                }
            }
        }

        public event EventHandler<SerialSourceEventArgs> DefaultSourceChanged;
        public event EventHandler<SerialSourceEventArgs> NewSource;
        public event EventHandler<SerialSourceEventArgs> RemovingSource;
        public event EventHandler<SerialSourceEventArgs> RemovedSource;
        public event EventHandler SortOrderChanged;
        public event EventHandler<ConnectionStateChanged> ConnectionStateChanged;

        private void RaiseDefaultSourceChanged(SerialSource Source)
        {
            EventHelper.Dispatch(DefaultSourceChanged, this, () => new SerialSourceEventArgs(Source));
        }

        private void RaiseNewSource(SerialSource Source)
        {
            EventHelper.Dispatch(NewSource, this, () => new SerialSourceEventArgs(Source));
        }

        private void RaiseRemovingSource(SerialSource Source)
        {
            EventHelper.Dispatch(RemovingSource, this, () => new SerialSourceEventArgs(Source));
        }

        private void RaiseRemovedSource(SerialSource Source)
        {
            EventHelper.Dispatch(RemovedSource, this, () => new SerialSourceEventArgs(Source));
        }

        private void RaiseConnectionStateChanged(ConnectionStateChanged e)
        {
            // The state-change args from the source are forwarded unchanged, so the sender seen by
            // handlers is the manager while the args still describe the source.
            EventHelper.Dispatch(ConnectionStateChanged, this, () => e);
        }

        /// <summary>
        /// Create a new SerialSource object of the specified type.
        /// </summary>
        public TSource CreateSource<TSource>() where TSource : SerialSource
        {
            var Source = m_SourceFactory.CreateSource<TSource>();

            // The new source is added and its events wired before it is returned, so callers
            // always get a managed source.
            AddSource(Source);

            return Source;
        }

        /// <summary>
        /// Try to return an existing source with the given ID (index/value in grid new column).
        /// </summary>
        public bool TryGetSource(int nSourceId, out SerialSource Source)
        {
            lock (m_oLock)
            {
                return m_Sources.TryGetValue(nSourceId, out Source);
            }
        }

        /// <summary>
        /// Returns a safe copy of the collection as a list of SerialSource objects.
        /// </summary>
        public IEnumerable<SerialSource> Sources
        {
            get
            {
                return GetSafeCopyOfSources();
            }
        }

        /// <summary>
        /// Returns a copy of the SerialSources sorted by SortOrder
        /// </summary>
        public IEnumerable<SerialSource> SortedSources
        {
            get
            {
                // OrderBy is deferred, but it runs over a copy that has already been taken, so
                // later changes to the collection do not affect it.
                return GetSafeCopyOfSources().OrderBy(x => x.SortOrder);
            }
        }

        /// <summary>
        /// Remove a source and dispose of the device.  This object reference
        /// will no longer be valid.
        /// </summary>
        public void RemoveSource(SerialSource SourceToRemove)
        {
            if (SourceToRemove != null)
            {
                bool bCanRemove;
                lock(m_oLock)
                {
                    // Only the CanRemove read is locked; the source could change between this
                    // check and the removal below.
                    bCanRemove = SourceToRemove.CanRemove;
                }

                if (bCanRemove)
                {
                    // Removing handlers run before the source leaves the collection, so they can
                    // still find it.
                    RaiseRemovingSource(SourceToRemove);

                    SerialSource DefaultSourceToReturn = null;

                    lock (m_oLock)
                    {
                        SourceToRemove.ConnectionStateChanged -= Source_ConnectionStateChanged;

                        m_Sources.Remove(SourceToRemove);

                        // The id is dropped from the auto-connect list too, so a removed source is
                        // never reconnected at startup.
                        m_StartupSources.Remove(SourceToRemove.Id);

                        // A null default is also repaired here, so removal can promote a source to
                        // default.
                        if ((m_LastDefaultSource == SourceToRemove) || (m_LastDefaultSource == null))
                        {
                            m_LastDefaultSource = m_Sources.Items.FirstOrDefault();
                        }

                        DefaultSourceToReturn = m_LastDefaultSource;
                    }

                    RaiseRemovedSource(SourceToRemove);

                    // Disposal happens after the Removed event, so handlers still see a live
                    // object.
                    SourceToRemove.Dispose();

                    // This is raised whenever a default exists, even if it did not change; no
                    // event is raised when the collection becomes empty.
                    if (DefaultSourceToReturn != null)
                    {
                        RaiseDefaultSourceChanged(DefaultSourceToReturn);
                    }
                }
            }
        }

        /// <summary>
        /// True if any sources are connected (running or closed).
        /// </summary>
        public bool AnyConnected
        {
            get
            {
                lock (m_oLock)
                {
                    // IsConnected is read for every source while the lock is held.
                    return m_Sources.Items.Any(s => s.IsConnected);
                }
            }
        }

        /// <summary>
        /// Call this to persist a new ordering of the sources.
        /// </summary>
        public void ReorderSources(List<SerialSource> Sources)
        {
            lock (m_oLock)
            {
                int i = 0;
                // The list position becomes SortOrder starting at 0; for example, [A, B, C] gives
                // 0, 1, 2. Sources left out of the list keep their old value, so duplicate orders
                // are possible.
                foreach (var source in Sources)
                {
                    source.SortOrder = i++;
                }
            }

            EventHelper.Dispatch(SortOrderChanged, this);
        }

        #region Adding, releasing and reconnecting sources

        /// <summary>
        /// Add a source to the collection.  Wires up events, and triggers the new instance.
        /// </summary>
        public void AddSource(SerialSource NewSource)
        {
            SerialSource oldDefaultSource;
            lock (m_oLock)
            {
                oldDefaultSource = m_LastDefaultSource;

                // The event subscription happens under the same lock as the add, so no state
                // change is missed between the two.
                m_Sources.Add(NewSource);
                NewSource.ConnectionStateChanged += Source_ConnectionStateChanged;
            }

            RaiseNewSource(NewSource);

            // Only the first source added while no default exists becomes the default; this is
            // checked against the value read before the add.
            if (oldDefaultSource == null)
            {
                lock (m_oLock)
                {
                    m_LastDefaultSource = NewSource;
                }

                RaiseDefaultSourceChanged(NewSource);
            }
        }


        private void Source_ConnectionStateChanged(object sender, ConnectionStateChanged e)
        {
            RaiseConnectionStateChanged(e);
        }

        /// <summary>
        /// Method used to principally disconnect sources so that they can be reopened by other applications.  Returns a list of ports closed.
        /// </summary>
        public List<int> DemandConnection(string strPorts)
        {
            // Null or empty input closes nothing and returns an empty list.
            if (string.IsNullOrEmpty(strPorts))
            {
                return new List<int>();
            }

            var PortsToClose = IdentifyPortsToClose(strPorts, out bool bCloseAll);

            return DisconnectOpenPorts(PortsToClose, bCloseAll);
        }

        private static List<string> IdentifyPortsToClose(string strPorts, out bool bCloseAll)
        {
            bCloseAll = false;

            // The input is comma separated; for example, " COM3 , * " gives the name "COM3" and
            // sets close-all. A "*" anywhere closes every connected source, and the names are
            // still returned.
            var Tokens = strPorts.Split(',');
            var Normalized = new List<string>(Tokens.Length);

            foreach (var token in Tokens)
            {
                var strTrimmed = token.Trim();
                if (strTrimmed == "*")
                {
                    bCloseAll = true;
                    continue;
                }

                Normalized.Add(strTrimmed);
            }

            return Normalized;
        }

        private List<int> DisconnectOpenPorts(List<string> PortsToTest, bool bAll)
        {
            var ActiveSources = GetSafeCopyOfSources();

            var Closed = new List<int>();

            foreach (var Source in ActiveSources)
            {
                if (Source.IsConnected)
                {
                    // Matching is decided by each source's UsingPort, so the meaning of a name
                    // depends on the source type.
                    if (bAll || PortsToTest.Any(x => Source.UsingPort(x)))
                    {
                        try
                        {
                            // A source that fails with IOException is left out of the result, so
                            // callers only reconnect what actually closed.
                            Source.Disconnect();
                            Closed.Add(Source.Id);
                        }
                        catch (IOException)
                        {
                        }
                    }
                }
            }

            return Closed;
        }

        /// <summary>
        /// Reconnect the given ports.  Typically used to restore connection after a call to DemandConnection.
        /// This method will throw a ReconnectionFailedException if at least one of the ports can't be reconnected.
        /// </summary>
        public void ReconnectPorts(IEnumerable<int> PortsToRestore)
        {
            var FailedPorts = new List<SerialSource>();
            foreach (var id in PortsToRestore)
            {
                // An id with no source, for example one removed meanwhile, is skipped without
                // counting as a failure.
                if (TryGetSource(id, out var Source))
                {
                    try
                    {
                        // Connections are made one at a time and block on each.
                        Source.ConnectAsync().Wait();
                    }
                    catch (AggregateException)
                    {
                        // The async failure arrives wrapped in an AggregateException. Any failure
                        // leaves the port disconnected, so each counts.
                        FailedPorts.Add(Source);
                    }
                    catch (UnauthorizedAccessException)
                    {
                        FailedPorts.Add(Source);
                    }
                    catch (SerialConnectionException)
                    {
                        FailedPorts.Add(Source);
                    }
                }
            }

            if (FailedPorts.Count > 0)
            {
                // The exception is thrown once, after every id has been tried, and it lists all
                // failed sources.
                throw new ReconnectionFailedException(FailedPorts);
            }
        }

        /// <summary>
        /// Call this when the application is shutting down to perform cleanup of all registered sources.
        /// </summary>
        public void Shutdown()
        {
            var safeCopyOfSources = GetSafeCopyOfSources();

            foreach (var Source in safeCopyOfSources)
            {
                // Shutdown disconnects but never removes or disposes the sources.
                Source.Disconnect();
            }
        }

        public void ClearAll()
        {
            var safeCopyOfSources = GetSafeCopyOfSources();

            foreach (var Source in safeCopyOfSources)
            {
                Source.Disconnect();
                // RemoveSource skips sources whose CanRemove is false, so those sources stay in
                // the collection, disconnected.
                RemoveSource(Source);
            }

            // The default is cleared last, which raises a change event with null if a default was
            // still set.
            DefaultSource = null;
        }

        private void PortManager_DeviceNodesChanged(object sender, EventArgs e)
        {
        }

        private void PortManager_PortAdded(object sender, PortEventArgs e)
        {
        }

        private void PortManager_PortRemoved(object sender, PortEventArgs e)
        {
            var safeCopyOfSources = GetSafeCopyOfSources();

            // Sources whose MatchesPort accepts the removed port are disconnected but stay in the
            // collection.
            if (e.Port.Port != null)
            {
                foreach (var source in safeCopyOfSources)
                {
                    if (source.MatchesPort(e.Port.Port))
                    {
                        source.Disconnect();
                    }
                }
            }
        }

        /// <summary>
        /// Returns a copy of the collection instead of the ACTUAL collection (listed as thread unsafe in MSDN)
        /// </summary>
        private List<SerialSource> GetSafeCopyOfSources()
        {
            lock (m_oLock)
            {
                // Both the copy and any enumeration of the live collection happen under the lock,
                // since that collection is not thread safe.
                return m_Sources.Items.ToList();
            }
        }

        #endregion

        #region IApplicationComponentPersistor

        /// <summary>
        /// Called to query if the datamanager is ok with a close request
        /// </summary>
        bool IApplicationComponentPersistor.QueryClose()
        {
            return true;
        }

        /// <summary>
        /// Called to close the application, so that the object can prepare for shutdown.
        /// </summary>
        void IApplicationComponentPersistor.DoClose()
        {
            // Closing removes every removable source.
            ClearAll();
        }

        /// <summary>
        /// Called to reinitialize the persistor for a new project
        /// </summary>
        void IApplicationComponentPersistor.DoNew()
        {         
        }

        /// <summary>
        /// Called just before loading of the project
        /// </summary>
        void IApplicationComponentPersistor.DoLoadStarted()
        {
        }

        /// <summary>
        /// Called after project has been loaded.
        /// </summary>
        void IApplicationComponentPersistor.DoLoadComplete()
        {
        }
        #endregion
    }
}
