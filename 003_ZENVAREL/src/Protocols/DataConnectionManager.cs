/*
 * Registry of objects, each filed under an interface type and an optional name, which callers look
 * up by type to fan out callbacks such as error notifications. An instance may have a parent:
 * lookups by default gather the instance's own matches first and then the parent's, recursively up
 * the chain. Every access to the connection list takes the instance's lock, and readers get copied
 * lists, so enumeration is not disturbed by concurrent Register or Remove calls. Invoke and Any
 * run the callbacks outside the lock on such a snapshot, logging and skipping targets that throw
 * ObjectDisposedException.
 */
using NLog;
using System;
using System.Linq;
using System.Collections.Generic;

namespace ZENVAREL.Protocols
{
    /// <summary>
    /// Manages connections between a <see cref="IDataEndPoint"/> and
    /// implementations of specified interfaces
    /// </summary>
    public class DataConnectionManager
    {
        private readonly DataConnectionManager m_ParentDataHandlers;    // If this is a clone, the parent object
        private readonly object m_oLock = new object();                 // Lock to prevent changes as we're enumerating
        /// <summary>
        /// One entry per Register call; the same object may appear several times under different
        /// interfaces or names.
        /// </summary>
        private readonly List<DataConnector> m_Connections = new List<DataConnector>();

        public DataConnectionManager(DataConnectionManager Parent = null)
        {
            m_ParentDataHandlers = Parent;
        }

        public void Dump()
        {
            lock (m_oLock)
            {
                foreach (var v in m_Connections)
                {
                }
            }
        }
        /// <summary>
        /// Enumerate the class's data-event handlers
        /// </summary>
        public IReadOnlyCollection<IDataConnector> Connections
        {
            get 
            {
                lock (m_oLock)
                {
                    // Copies under the lock, so the returned collection is a point-in-time view.
                    return new List<DataConnector>(m_Connections);
                }
            }
        }

        /// <summary>
        /// Register an object that is supporting some data interface
        /// </summary>
        /// <param name="Interface">The type of the handler</param>
        /// <param name="obj">The object</param>
        public void Register(Type Interface, object obj)
        {
            Register(null, Interface, obj);
        }

        public void Register<TInterface>(TInterface Implementation)
        {
            Register(typeof(TInterface), Implementation);
        }

        /// <summary>
        /// The object must actually be assignable to Interface. For example, registering a plain
        /// string under IErrorDestination throws ArgumentException before anything is stored.
        /// </summary>
        public void Register(string strName, Type Interface, object obj)
        {
            if (Interface == null)
            {
                throw new ArgumentNullException(nameof(Interface));
            }
            if (obj == null)
            {
                throw new ArgumentNullException(nameof(obj));
            }
            if (!Interface.IsAssignableFrom(obj.GetType()))
            {
                throw new ArgumentException(string.Format("Object {0} doesn't support interface {1}", obj, Interface));
            }

            lock (m_oLock)
            {
                // No duplicate check: registering the same object and interface twice creates two
                // entries, and each Invoke then calls it twice.
                m_Connections.Add(new DataConnector(strName, Interface, obj));
            }
        }

        public void Remove(Type Interface, object obj)
        {
            lock (m_oLock)
            {
                // Matches on both object equality and the exact registered type, and removes every
                // such entry regardless of its name.
                m_Connections.RemoveAll(dc => dc.Object.Equals(obj) && dc.RegisteredType.Equals(Interface));
            }
        }

        public void RemoveAllInterfaces(object obj)
        {
            lock (m_oLock)
            {
                m_Connections.RemoveAll(dc => dc.Object.Equals(obj));
            }
        }

        public void Rename(Type Interface, object obj, string strNewName)
        {
            lock (m_oLock)
            {
                // Renames every entry for this object and interface pair, not only the first.
                foreach (var x in m_Connections.Where(dc => dc.Object.Equals(obj) && dc.RegisteredType.Equals(Interface)))
                {
                    x.Name = strNewName;
                }
            }
        }

        /// <summary>
        /// Find all objects that match the given type and optionally search parent instance (if any)
        /// </summary>
        public IEnumerable<T> Find<T>(bool bIncludeParents = true)
        {
            lock (m_oLock)
            {
                // Matches the exact registered type, not derived or implemented types, so an
                // object registered under a base interface is not found by Find of a derived one.
                List<T> llf = m_Connections
                    .Where(dc => typeof(T).Equals(dc.RegisteredType))
                    .Select(dc => (T)dc.Object)
                    .ToList();
                if (bIncludeParents && m_ParentDataHandlers != null)
                {
                    // The parent's lock is taken while this instance's lock is held; the parent's
                    // matches are appended after the local ones, so local registrations come
                    // first.
                    llf.AddRange(m_ParentDataHandlers.Find<T>(true));
                }
                return llf;
            }
        }
        // Find the first object that matches the given type
        public T FindFirstOrDefault<T>(bool bIncludeParents = true)
        {
            lock (m_oLock)
            {
                // Takes the first result of Find, which already includes parents when requested.
                // If that is null and a parent exists, the lookup is delegated to the parent.
                T llf = Find<T>(bIncludeParents).FirstOrDefault();
                if (llf != null)
                {
                    return llf;
                }
                if (bIncludeParents && m_ParentDataHandlers != null)
                {
                    return m_ParentDataHandlers.FindFirstOrDefault<T>(bIncludeParents);
                }
                return default(T);
            }
        }

        /// <summary>
        /// Find all objects that implement the given interface with the given name
        /// </summary>
        private IEnumerable<T> Find<T>(string strName, bool bIncludeParents = true)
        {
            lock (m_oLock)
            {
                // Name matching here ignores case and compares ordinally; a null strName matches
                // only entries registered without a name.
                List<T> llf = m_Connections
                    .Where(dc => typeof(T).Equals(dc.RegisteredType) && string.Equals(strName, dc.Name, StringComparison.OrdinalIgnoreCase))
                    .Select(dc => (T)dc.Object).ToList();
                if (bIncludeParents && m_ParentDataHandlers != null)
                {
                    llf.AddRange(m_ParentDataHandlers.Find<T>(strName, true));
                }
                return llf;
            }
        }

        /// <summary>
        /// Enumerates all connected objects of the specified type and executes
        /// the provided lambda as a callback
        /// </summary>
        /// <typeparam name="T">The type of the callback (usually an event delegate)</typeparam>
        /// <param name="func">Code to execute</param>
        /// <returns>true if at least one interface has been found and called</returns>
        public bool Invoke<T>(Action<T> func)
        {
            // The snapshot is taken before any callback runs, so a callback that registers or
            // removes connections does not affect this pass. Exceptions other than
            // ObjectDisposedException escape and stop the loop.
            IEnumerable<T> llfInterface = Find<T>(true);
            bool bSuccess = false;

            foreach (T lr in llfInterface)
            {
                try
                {
                    func(lr);
                    bSuccess = true;
                }
                catch (ObjectDisposedException x)
                {
                    LogManager.GetCurrentClassLogger().Error(x, "Object disposed when invoking {0}", lr.GetType());
                }
            }
            return bSuccess;
        }
        public bool Any<T>(Func<T, bool> func)
        {
            IEnumerable<T> llfInterface = Find<T>(true);
            bool bSuccess = false;

            foreach (T lr in llfInterface)
            {
                try
                {
                    // The |= operator does not short-circuit, so func runs on every target even
                    // after one has returned true.
                    bSuccess |= func(lr);
                }
                catch (ObjectDisposedException x)
                {
                    LogManager.GetCurrentClassLogger().Error(x, "Object disposed when invoking {0}", lr.GetType());
                }
            }
            return bSuccess;
        }

        /// <summary>
        /// Dereferences Context to reach its EndPoint, so a null Context throws before any
        /// destination is called.
        /// </summary>
        public void NotifyError(IDataContext Context, string strErrorMessage)
        {
            NotifyError(Context.EndPoint, strErrorMessage);
        }
        public void NotifyError(string strErrorMessage)
        {
            Invoke<IErrorDestination>(x => x.RaiseError(strErrorMessage));
        }

        public void NotifyException(IDataContext Context, Exception ex)
        {
            NotifyException(Context.EndPoint, ex);
        }
        public void NotifyError(IDataEndPoint ep, string strErrorMessage)
        {
            Invoke<IErrorDestination>(x => x.RaiseError(ep, strErrorMessage));
        }
        public void NotifyException(IDataEndPoint ep, Exception ex)
        {
            Invoke<IErrorDestination>(x => x.RaiseException(ep, ex));
        }
        public void NotifyException(Exception ex)
        {
            Invoke<IErrorDestination>(x => x.RaiseException(ex));
        }

        internal bool ContainsAny(string strName, Type tInterface)
        {
            lock(m_oLock)
            {
                // Unlike the private name lookup, this name comparison is case-sensitive, and
                // parents are not consulted.
                return m_Connections.Any(x => string.Equals(x.Name, strName) && object.Equals(tInterface, x.RegisteredType));
            }
        }
    }
}
