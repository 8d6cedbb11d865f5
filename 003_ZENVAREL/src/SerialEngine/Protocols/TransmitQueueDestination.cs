using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Timers;
using ZENVAREL.Protocols;

namespace ZENVAREL.SerialEngine.Protocols
{
    /// <summary>
    /// A destination that holds messages and sends them later, one at a time.
    /// </summary>
    public interface IQueueDestination
    {
        /// <summary>
        /// Add a message to the to transmit queue.
        /// </summary>
        /// <param name="Msg">New block to transmit.</param>
        void Queue(IMessage Msg);
        void Queue(IEnumerable<IMessage> Msgs);
        /// <summary>
        /// Clear all pending messages.
        /// </summary>
        void ClearQueue();
    }


    /// <summary>
    /// Sends queued messages one per timer tick, 50 ms apart, so ten queued messages take about
    /// half a second. The queue is emptied when the source disconnects or is disposed.
    /// </summary>
    public class TransmitQueueDestination : IQueueDestination
    {
        public TransmitQueueDestination(SerialSource Source, IDataContext Context)
        {
            m_Source = Source ?? throw new ArgumentNullException("Source");
            m_Context = Context;
            // These handlers keep this object alive as long as the source lives; Source_Disposed
            // removes them.
            m_Source.ConnectionStateChanged += Source_ConnectionStateChanged;
            m_Source.Disposed += Source_Disposed;

            m_TransmitTimer = new System.Timers.Timer(m_nTransmitInterval);
            m_TransmitTimer.Elapsed += TransmitTimer_Elapsed;
            // AutoReset keeps ticking until the queue runs dry; Queue starts the timer and the
            // tick that takes the last message stops it.
            m_TransmitTimer.AutoReset = true;
        }

        #region IQueueDestination Members

        public void Queue(IMessage Msg)
        {
            lock (m_oLock)
            {
                m_TransmitQueue.Enqueue(Msg);
                m_TransmitTimer.Start();
            }
        }

        /// <summary>
        /// An empty sequence still starts the timer; the first tick finds nothing and stops
        /// nothing, so it keeps ticking until a message arrives and drains.
        /// </summary>
        public void Queue(IEnumerable<IMessage> Msgs)
        {
            lock (m_oLock)
            {
                foreach (var msg in Msgs)
                {
                    m_TransmitQueue.Enqueue(msg);
                }
                m_TransmitTimer.Start();
            }
        }

        public void ClearQueue()
        {
            lock (m_oLock)
            {
                m_TransmitQueue.Clear();
                m_TransmitTimer.Stop();
            }
        }
        #endregion

        #region Private methods.
        private void Source_Disposed(object sender, EventArgs e)
        {
            ClearQueue();
            m_Source.ConnectionStateChanged -= Source_ConnectionStateChanged;
            m_Source.Disposed -= Source_Disposed;
            m_TransmitTimer.Dispose();
        }
        /// <summary>
        /// Pending messages are dropped on disconnect rather than sent after a reconnect.
        /// </summary>
        private void Source_ConnectionStateChanged(object sender, ConnectionStateChanged e)
        {
            if (!e.IsConnected)
            {
                ClearQueue();
            }
        }
        /// <summary>
        /// Runs on a thread-pool thread. The message is taken under the lock but sent outside it,
        /// so a slow send does not block Queue or ClearQueue. A tick that comes while the previous
        /// one is still sending does nothing, so messages go out one at a time and in order; the
        /// timer keeps running while messages wait.
        /// </summary>
        private void TransmitTimer_Elapsed(object sender, EventArgs e)
        {
            if (!Monitor.TryEnter(m_oSendLock))
                return;
            try
            {
                IMessage msg = null;
                lock (m_oLock)
                {
                    if (m_TransmitQueue.Count > 0)
                    {
                        msg = m_TransmitQueue.Dequeue();
                        // The timer stops only when a tick empties the queue; an empty queue found on
                        // entry leaves it running.
                        if (m_TransmitQueue.Count == 0)
                        {
                            m_TransmitTimer.Stop();
                        }
                    }
                }
                // Null and empty messages are dropped without being sent.
                if (msg != null && !msg.IsEmpty)
                {
                    // All blocks are joined in order into one buffer, so blocks of 3 and 5 bytes go
                    // out as one 8-byte send.
                    byte[] abyMessage = msg.GetBlockIterator().SelectMany(x => x).ToArray();
                    // Sent to every registered binary destination of the context. m_Context is not
                    // null-checked in the constructor, so a null context fails here.
                    m_Context.DataDestinations.Invoke<IBinaryDestination>(x =>
                    {
                        x.Send(m_Context, abyMessage);
                    });
                }
            }
            finally
            {
                Monitor.Exit(m_oSendLock);
            }
        }
        #endregion
        #region Private data
        private readonly SerialSource m_Source;
        private readonly IDataContext m_Context;
        private readonly System.Timers.Timer m_TransmitTimer;
        private const int m_nTransmitInterval = 50;
        private readonly Object m_oLock = new Object();
        private readonly Object m_oSendLock = new Object();
        private readonly Queue<IMessage> m_TransmitQueue = new Queue<IMessage>();

        #endregion
    }
}
