/*
 * Registry of decoder types keyed by id, with a per-id flag for whether the decoder is installed
 * by default. A decoder is created by looking up its id and constructing the registered type
 * through reflection with the endpoint context and dispatcher. Every decoder type therefore needs
 * a public constructor that takes exactly those two arguments. Registration, removal, snapshots
 * and batch creation share one lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NLog;

namespace ZENVAREL.Protocols
{
    public class MessageDecoderFactory : IDecoderFactory
    {
        #region Member Vars

        private readonly object m_oLock = new object();
        private readonly SerialEngine.Industry.ThreadSafeFactory<MessageDecoderAttribute, MessageDecoder> m_MessageDecoders = new SerialEngine.Industry.ThreadSafeFactory<MessageDecoderAttribute, MessageDecoder>();
        /// <summary>
        /// Maps decoder id to its add-by-default flag; Register and Remove update it together with
        /// m_MessageDecoders.
        /// </summary>
        private readonly Dictionary<string, bool> m_DefaultMessageDecoders = new Dictionary<string, bool>();


        #endregion

        #region Methods

        public void RegisterMessageDecoder<TDecoder>(bool bAddByDefault) where TDecoder : IMessageDecoder
        {
            lock (m_oLock)
            {
                var name = m_MessageDecoders.Register(typeof(TDecoder));
                // Indexer assignment, so registering a type again overwrites its default flag
                // instead of throwing.
                m_DefaultMessageDecoders[name] = bAddByDefault;
            }
        }

        public void RemoveMessageDecoder(string strId)
        {
            lock (m_oLock)
            {
                m_MessageDecoders.Remove(strId);
                m_DefaultMessageDecoders.Remove(strId);
            }
        }

        #endregion

        #region Internal

        internal List<IMessageDecoder> CreateDecoders(IDataContext EndPointContext, IMessageDispatcher Dispatcher, IEnumerable<string> DecoderIds)
        {
            List<IMessageDecoder> Results = new List<IMessageDecoder>();

            lock (m_oLock)
            {
                foreach (string strDecoderId in DecoderIds)
                {
                    // An unknown id throws FactoryException and abandons the whole batch; no
                    // partial list is returned.
                    Results.Add(CreateDecoder(EndPointContext, Dispatcher, strDecoderId));
                }
            }

            return Results;
        }

        internal IMessageDecoder CreateDecoder(IDataContext EndPointContext, IMessageDispatcher Dispatcher, string strDecoderId)
        {
            // CreateDecoder takes no lock of its own; only CreateDecoders calls it under the lock.
            var machine = m_MessageDecoders.Find(strDecoderId);
            if (machine != null)
            {
                return (IMessageDecoder) Activator.CreateInstance(machine.ConverterType, EndPointContext, Dispatcher);
            }
            else
            {
                throw new SerialEngine.Industry.FactoryException($"I don't know how to create {strDecoderId} decoders");
            }
        }

        internal bool DecoderExists(string strDecoderId)
        {
            return m_MessageDecoders.MachineExists(strDecoderId);
        }

        #endregion

        #region IDecoderFactory Interface

        public IReadOnlyCollection<string> GetDefaultDecoderSnapshot()
        {
            lock (m_oLock)
            {
                // Copies the ids whose flag is true into a new list, so later registrations do not
                // change the returned snapshot.
                return m_DefaultMessageDecoders.Where(x => x.Value).Select(x => x.Key).ToList();
            }
        }

        public IReadOnlyCollection<MessageDecoderInfo> GetRegisteredDecodersSnapshot()
        {
            lock (m_oLock)
            {
                return m_MessageDecoders.Machines.Select(strDecoderName =>
                {
                    // A registered decoder with no entry in the default map is reported as not
                    // default.
                    if (!m_DefaultMessageDecoders.TryGetValue(strDecoderName, out var bIsDefault))
                    {
                        bIsDefault = false;
                    }

                    return new MessageDecoderInfo(strDecoderName, bIsDefault);
                }).ToList();
            }
        }

        IMessageDecoder IDecoderFactory.CreateMessageDecoder(string strDecoderId, IDataContext RemoteNodeId, IMessageDispatcher Dispatcher)
        {
            // Reorders the interface's arguments to match CreateDecoder's parameter order.
            return CreateDecoder(RemoteNodeId, Dispatcher, strDecoderId);
        }

        #endregion
    }
}
