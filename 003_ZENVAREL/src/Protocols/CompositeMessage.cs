/*
 * Bundles several messages into one by yielding every block of each added message, in the order
 * the messages were added. IsEmpty is true when every child is empty, and also when none have been
 * added, since All on an empty list returns true.
 */
using System.Collections.Generic;
using System.Linq;

namespace ZENVAREL.Protocols
{
    public class CompositeMessage : IMessage
    {
        private readonly List<IMessage> m_Message = new List<IMessage>();

        public CompositeMessage()
        {
        }

        public void Add(IMessage Msg)
        {
            m_Message.Add(Msg);
        }

        public IEnumerable<byte[]> GetBlockIterator()
        {
            foreach (IMessage msg in m_Message)
            {
                foreach (byte[] by in msg.GetBlockIterator())
                {
                    yield return by;
                }
            }
        }

        public bool IsEmpty
        {
            get
            {
                return m_Message.All(m => m.IsEmpty);
            }
        }
    }
}
