/*
 * Keeps a lock-guarded list and hands out array copies of it, so callers can iterate while other
 * threads add or remove items. Every change sets a dirty flag, which GetSnapshot checks before
 * copying the list into a fresh array; the array returned is never the list itself. Adds reject
 * duplicates, found by equality or by predicate, and report whether anything was added. Siphon
 * takes a snapshot and empties the list in one locked step.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZENVAREL.Protocols
{
    /// <summary>
    /// A list whose snapshot array is cached and rebuilt only after the list has changed
    /// </summary>
    /// <typeparam name="T"></typeparam>
    internal class CachedList<T>
    {
        // STATE
        private readonly object m_oLock = new object();
        private readonly List<T> m_MasterList = new List<T>();

        /// <summary>
        /// Starts true so the first snapshot copies whatever the constructor added.
        /// </summary>
        private bool m_bSnapshotDirty = true;
        private T[] m_CachedList;

        public CachedList()
        {
        }

        public CachedList(IEnumerable<T> InitialValues)
        {
            m_MasterList.AddRange(InitialValues);
        }

        public bool AddIfNotPresent(T NewValue)
        {
            lock (m_oLock)
            {
                if (!m_MasterList.Contains(NewValue))
                {
                    m_MasterList.Add(NewValue);
                    m_bSnapshotDirty = true;
                    return true;
                }
                return false;
            }
        }

        public bool AddIfNotPresent(Func<T, bool> fnPredicate, Func<T> fnFactory)
        {
            lock (m_oLock)
            {
                // Any is used rather than a null test, so value-type items and null items are found.
                if (!m_MasterList.Any(fnPredicate))
                {
                    // The factory runs only when no item matches, and it runs inside the lock, so
                    // two callers cannot both create an item for the same match.
                    T newItem = fnFactory();
                    m_MasterList.Add(newItem);
                    m_bSnapshotDirty = true;
                    return true;
                }
                return false;
            }
        }


        public void Remove(T Item)
        {
            lock (m_oLock)
            {
                if (m_MasterList.Remove(Item))
                {
                    m_bSnapshotDirty = true;
                }
            }
        }

        public void RemoveAll(Predicate<T> fnPredicate, bool bDispose)
        {
            lock (m_oLock)
            {
                if (bDispose)
                {
                    // Matching items are gathered before removal so they can still be disposed
                    // after being taken out. Items that do not implement IDisposable are just
                    // removed.
                    List<T> matchedItems = new List<T>(m_MasterList.Where(x => fnPredicate(x)));
                    if (matchedItems.Count > 0)
                    {
                        m_MasterList.RemoveAll(fnPredicate);
                        foreach (T item in matchedItems)
                        {
                            if (item is IDisposable d)
                            {
                                d.Dispose();
                            }
                        }
                        m_bSnapshotDirty = true;
                    }
                }
                else
                {
                    int iCount = m_MasterList.RemoveAll(fnPredicate);
                    if (iCount > 0)
                    {
                        m_bSnapshotDirty = true;
                    }
                }
            }
        }

        public void Clear()
        {
            lock (m_oLock)
            {
                m_MasterList.Clear();
                m_bSnapshotDirty = true;
            }
        }

        public IEnumerable<T> Siphon()
        {
            lock (m_oLock)
            {
                // The lock is re-entrant, so calling GetSnapshot here is fine. The returned array
                // is separate from the list, so clearing the list next leaves the result intact.
                IEnumerable<T> result = GetSnapshot();
                m_MasterList.Clear();
                m_bSnapshotDirty = true;
                return result;
            }
        }

        public IEnumerable<T> GetSnapshot()
        {
            lock (m_oLock)
            {
                if (m_bSnapshotDirty)
                {
                    m_CachedList = m_MasterList.ToArray();
                }
                return m_CachedList;
            }
        }
    }
}
