using System.Collections.Generic;

namespace ZENVAREL.Protocols
{
    /// <summary>
    /// A message that carries raw binary data
    /// </summary>
    public class BinaryMessage : IMessage
    {
        // STATE 
        private readonly byte[] m_abyData;

        /// <summary>
        /// No data
        /// </summary>
        public BinaryMessage()
        {
            // A message built this way yields no blocks and reports empty.
            m_abyData = null;
        }

        /// <summary>
        /// Binary message
        /// </summary>
        /// <param name="abyData"></param>
        public BinaryMessage(byte[] abyData)
        {
            // The array is kept by reference, not copied, so later changes by the caller show up
            // in the message.
            m_abyData = abyData;
        }

        /// <summary>
        /// Copies the provided bytes into the message
        /// </summary>
        /// <param name="eData"></param>
        public BinaryMessage(IEnumerable<byte> eData)
        {
            // The enumerable is materialised here, so the message owns its own array.
            List<byte> l = new List<byte>(eData);
            m_abyData = l.ToArray();
        }

        public IEnumerable<byte[]> GetBlockIterator()
        {
            // Null data yields no blocks at all, while an empty array yields one zero-length
            // block.
            if (m_abyData != null)
                yield return m_abyData;
        }

        public bool IsEmpty
        {
            get
            {
                return m_abyData == null || m_abyData.Length == 0;
            }
        }
    }
}
