/*
 * Records which protocol ids are installed on a source, as a lock-guarded list of unique strings.
 * Add returns false for an id already present, and Remove does nothing for an absent id.
 * GetSnapshot returns an array copy, so callers can read it without holding the lock.
 */
using System;
using System.Collections.Generic;

namespace ZENVAREL.Protocols
{
    /// <summary>
    /// Tracks the installed protocols on the source and provides a means for determining which are installed
    /// </summary>
    internal class ProtocolIdTracker : IInstalledProtocols
    {
        // STATE
        private readonly object m_oLock = new object();
        private readonly List<string> m_ProtocolIds = new List<string>();

        public ProtocolIdTracker()
        {
        }

        public IReadOnlyCollection<string> GetSnapshot()
        {
            lock(m_oLock)
            {
                return m_ProtocolIds.ToArray();
            }
        }

        public bool Add(string strNewId)
        {
            lock(m_oLock)
            {
                if (!m_ProtocolIds.Contains(strNewId))
                {
                    m_ProtocolIds.Add(strNewId);
                    return true;
                }
                return false;
            }
        }

        public void Remove(string strId)
        {
            lock(m_oLock)
            {
                // Because Add never stores duplicates, removing the first match removes the id
                // entirely.
                m_ProtocolIds.Remove(strId);
            }
        }

        public bool Contains(string strId)
        {
            lock (m_oLock)
            {
                return m_ProtocolIds.Contains(strId);
            }
        }
    }
}
