/*
 * Keeps one DataProcessor per context key, created on first request and disposed when the context
 * is released or the manager is disposed. It also holds the list of active decoder ids, which
 * starts with the decoder factory's defaults. Every new processor is built from that list, and
 * adding or removing a decoder is applied to each existing processor as well. All of this state is
 * guarded by a single lock, so lookups, creation, release and decoder changes are serialized.
 */
using System;
using System.Collections.Generic;


namespace ZENVAREL.Protocols
{
    public class ContextManager<TContextSelector>: IActiveDecoderManager, IDisposable
	{
		readonly ProtocolManager m_ProtocolManager;
        readonly object m_oDecoderLock = new object();
        /// <summary>
        /// Keyed with the comparer passed to the constructor, so two context values count as the
        /// same context whenever that comparer says so.
        /// </summary>
        private readonly Dictionary<TContextSelector, DataProcessor> m_Decoders;
        /// <summary>
        /// Shared decoder-id list: it is handed to each new DataProcessor and is changed only under
        /// m_oDecoderLock.
        /// </summary>
        private readonly List<string> m_ActiveDecoders;
        private readonly DataConnectionManager m_DataDestinations;
        private readonly IMessageDispatcher m_Dispatcher;

        public ContextManager(ProtocolManager manager, DataConnectionManager dcm, IMessageDispatcher dispatcher, IEqualityComparer<TContextSelector> ContextComparer)
		{
            m_ProtocolManager = manager ?? throw new ArgumentNullException(nameof(manager));
            m_DataDestinations = dcm ?? throw new ArgumentNullException(nameof(dcm));
            m_Dispatcher = dispatcher ?? throw new ArgumentNullException(nameof(dispatcher));
            m_Decoders = new Dictionary<TContextSelector, DataProcessor>(ContextComparer);
            // Seeded from the factory's default decoders, so processors created before any
            // TryAddDecoder call still get those decoders.
            m_ActiveDecoders = new List<string>(manager.MessageDecoderFactory.GetDefaultDecoders());
        }

        public void Dispose()
        {
            // Disposes every live processor and empties the map, so later FindProcessor calls
            // return null until GetProcessor creates new ones.
            lock (m_oDecoderLock)
            {
                foreach (DataProcessor dp in m_Decoders.Values)
                {
                    dp.Dispose();
                }
                m_Decoders.Clear();
            }
        }

        /// <summary>
        /// Returns the cached processor for Context, or creates one. ContextFactory is called only
        /// on a cache miss and runs while the lock is held, so two threads asking for the same new
        /// context get the same processor.
        /// </summary>
        internal DataProcessor GetProcessor(TContextSelector Context, Func<IDataEndPoint> ContextFactory)
        {
            lock (m_oDecoderLock)
            {
                if (m_Decoders.TryGetValue(Context, out DataProcessor ldp))
                {
                    return ldp;
                }
                DataProcessor dp = new DataProcessor(ContextFactory(), m_Dispatcher, m_ProtocolManager, m_ActiveDecoders);
                m_Decoders[Context] = dp;
                return dp;
            }
        }

        internal DataProcessor FindProcessor(TContextSelector Context)
        {
            // A null key would make Dictionary lookups throw, so null is answered with "no
            // processor" instead.
            if (Context == null)
            {
                return null;
            }
            lock (m_oDecoderLock)
            {
                if (m_Decoders.TryGetValue(Context, out DataProcessor ldp))
                {
                    return ldp;
                }
                return null;
            }
        }
        /// <summary>
        /// Removes and disposes the processor for Context; an unknown context is a no-op.
        /// </summary>
        internal void ReleaseProcessor(TContextSelector Context)
        {
            lock(m_oDecoderLock)
            {
                if (m_Decoders.TryGetValue(Context, out DataProcessor ldp))
                {
                    m_Decoders.Remove(Context);
                    ldp.Dispose();
                }
            }
        }

        internal IReadOnlyCollection<TContextSelector> GetContexts()
        {
            lock(m_oDecoderLock)
            {
                // Returns a copy, so callers can enumerate while other threads add or release
                // contexts.
                return new List<TContextSelector>(m_Decoders.Keys);
            }
        }

        private void PurgeDecoders()
        {
            int iTimeout = m_ProtocolManager.DeadSenderTimeout;
        }

        public DataConnectionManager DataDestinations => m_DataDestinations;

		/// <summary>
		/// Returns false when the id is already active or the factory does not know it. Otherwise
		/// the decoder is pushed to every existing processor, and the id is recorded so processors
		/// created later get it too.
		/// </summary>
		public bool TryAddDecoder(string strDataProcessorId)
		{
            lock (m_oDecoderLock)
            {
                if (!m_ActiveDecoders.Contains(strDataProcessorId) && m_ProtocolManager.MessageDecoderFactory.DecoderExists(strDataProcessorId))
                {
                    foreach (DataProcessor dp in m_Decoders.Values)
                    {
                        dp.TryAddDecoder(strDataProcessorId);
                    }
                    m_ActiveDecoders.Add(strDataProcessorId);
                    return true;
                }
                return false;
            }
        }

		/// <summary>
		/// Takes the decoder out of every live processor and out of the active list. An id that is
		/// not active leaves the list unchanged.
		/// </summary>
		public void RemoveDecoder(string strDataProcessorId)
		{
            lock(m_oDecoderLock)
            {
                foreach(DataProcessor p in m_Decoders.Values)
                {
                    p.RemoveDecoder(strDataProcessorId);
                }
                m_ActiveDecoders.Remove(strDataProcessorId);
            }
		}
		public IReadOnlyCollection<string> ActiveDecoders
		{
			get
			{
                lock(m_oDecoderLock)
                {
                    // A snapshot copy, so later changes to the decoder list do not show through
                    // the returned collection.
                    return new List<string>(m_ActiveDecoders);
                }
			}
		}
	}
}
