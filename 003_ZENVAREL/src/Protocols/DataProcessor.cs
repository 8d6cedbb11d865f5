/*
 * Feeds received raw data to a set of decoders tied to one endpoint context. Decoders are
 * installed by id through a factory and disposed when removed. They are kept in a CachedList, so
 * Process can iterate a snapshot while the set changes. Each call to Process restarts a stopwatch
 * that HadRecentCommunication reads, and Dispose empties the decoder list and disposes each
 * decoder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using ZENVAREL.SerialEngine;

namespace ZENVAREL.Protocols
{
    /// <summary>
    /// Processes the instream data and produces decoded messages
    /// </summary>
    public class DataProcessor : IRawDataProcessor, IDisposable, IDataProcessorDiagnostics, IDataProcessorSetup
    {
        private readonly CachedList<IMessageDecoder> m_Decoders;

        // STATE
        private readonly object m_oLock = new object();
        private readonly DataContext m_Context;
        /// <summary>
        /// Started at construction, so before any data arrives the time is measured from when the
        /// processor was created.
        /// </summary>
        private readonly Stopwatch m_TimeSinceLastCommunication = Stopwatch.StartNew();

        // Used to construct messages
        private readonly IDataEndPoint m_DataEndPoint;
        private readonly IMessageDispatcher m_Dispatcher ;

        public DataProcessor(DataContext Context, IMessageDispatcher Dispatcher)
        {
            m_Context = Context ?? throw new ArgumentNullException(nameof(DataContext));
            m_DataEndPoint = m_Context.EndPoint;
            m_Dispatcher = Dispatcher ?? throw new ArgumentNullException(nameof(Dispatcher));
            m_Decoders = new CachedList<IMessageDecoder>();
        }

        public void Dispose()
        {
            List<IMessageDecoder> lstDecoders = new List<IMessageDecoder>(m_Decoders.Siphon());
            lstDecoders.ForEach(x => x.Dispose());
        }

        public IDataEndPoint DataEndPoint
        {
            get
            {
                return m_DataEndPoint;
            }
        }

        public DataContext Context
        {
            get
            {
                return m_Context;
            }
        }

        DataDestinationManager IDataProcessorSetup.DataDestinations
        {
            get
            {
                return m_Context.DataDestinations;
            }
        }

        DataDestinationManager IDataProcessorDiagnostics.DataDestinations
        {
            get
            {
                return m_Context.DataDestinations;
            }
        }

        public IEndPointAddress Address
        {
            get
            {
                return m_DataEndPoint.Address;
            }
        }

        public bool HadRecentCommunication(long lTimeout)
        {
            lock (m_oLock)
            {
                // lTimeout is in seconds; for example, 5 means communication within the last 5000
                // ms counts as recent.
                return m_TimeSinceLastCommunication.ElapsedMilliseconds < (lTimeout * 1000);
            }
        }

        public void Process(byte[] abyNewData)
        {
            lock (m_oLock)
            {
                m_TimeSinceLastCommunication.Restart();
            }

            // Decoders run outside the lock on a snapshot array, so a decoder added or removed
            // during the loop does not affect this pass.
            foreach (IMessageDecoder dec in m_Decoders.GetSnapshot())
            {
                dec.ProcessPacket(abyNewData);
            }
        }

        void IDataProcessorSetup.EnsureDecoderIsInstalled(string strDecoderId, IDecoderFactory pf)
        {
            // No decoder is created if one with the same Id already exists. A new decoder gets
            // this processor's context and dispatcher.
            m_Decoders.AddIfNotPresent(
                x => string.Equals(x.Id, strDecoderId),
                ()=>pf.CreateMessageDecoder(strDecoderId, m_Context, m_Dispatcher));
        }

        void IDataProcessorSetup.RemoveDecoder(string strEncoderId)
        {
            // bDispose is true, so every removed decoder is disposed; an unknown id removes
            // nothing.
            m_Decoders.RemoveAll(d => string.Equals(d.Id, strEncoderId), bDispose:true);
        }

        IReadOnlyCollection<string> IDataProcessorDiagnostics.ActiveDecoders
        {
            get
            {
                return new List<string>(m_Decoders.GetSnapshot().Select(x => x.Id));
            }
        }
    }
}
