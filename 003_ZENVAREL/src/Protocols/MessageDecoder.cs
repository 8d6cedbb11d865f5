/*
 * Base class for decoders. It holds the endpoint context and dispatcher, and subclasses route
 * decoded packets through Dispatch, or failures through NotifyDecodeError, both tagged with that
 * context.
 */
using System;
using NLog;

namespace ZENVAREL.Protocols
{
    public abstract class MessageDecoder : IMessageDecoder
    {
        private readonly IDataContext m_EndPointContext;
        private readonly IMessageDispatcher m_Dispatcher;

        protected MessageDecoder(string strId, IDataContext Context, IMessageDispatcher Dispatcher)
        {
            m_EndPointContext = Context ?? throw new ArgumentNullException(nameof(Context));
            m_Dispatcher = Dispatcher ?? throw new ArgumentNullException(nameof(Dispatcher));

            // An empty id is also rejected with ArgumentNullException, but only after context and
            // dispatcher have passed their null checks.
            if (string.IsNullOrEmpty(strId))
            {
                throw new ArgumentNullException(nameof(strId));
            }

            Id = strId;
        }

        public string Id { get; }

        public abstract void ProcessPacket(byte[] NewPacket);

        protected void Dispatch<TInterface>(Action<TInterface, IDataContext> fn)
        {
            // The dispatcher receives the context saved at construction, so a subclass never
            // passes it itself.
            m_Dispatcher.Dispatch(m_EndPointContext, fn);
        }

        protected void NotifyDecodeError(Exception ex)
        {
            m_Dispatcher.NotifyError(m_EndPointContext, ex);
        }

        #region IDisposable

        public void Dispose()
        {
        }

        #endregion
    }
}
