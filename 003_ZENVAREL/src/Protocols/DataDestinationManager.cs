/*
 * Keeps a lock-guarded list of objects, each registered under an interface type and an optional
 * name, and calls them through Invoke or Any. A manager may have a parent, and lookups add the
 * whole parent chain's matches after its own. A per-source manager therefore also reaches globally
 * registered handlers. Matching uses the exact registered interface type, not every interface the
 * object implements. Error and exception notices go to each IErrorDestination found this way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NLog;

namespace ZENVAREL.Protocols
{
    public class DataDestinationManager : IDataDestinations, IDataDestinationDiagnostics
    {
        /// <summary>
        /// Guards m_Connections; every read and change of the list happens inside this lock.
        /// </summary>
        private readonly object m_oLock = new object();
        private readonly List<DataConnector> m_Connections = new List<DataConnector>();
        /// <summary>
        /// Null for a root manager; otherwise searched after this manager's own entries.
        /// </summary>
        private readonly DataDestinationManager m_ParentDataHandlers;

        public DataDestinationManager(DataDestinationManager Parent = null)
        {
            m_ParentDataHandlers = Parent;
        }

        #region IDataDestinationDiagnostics Interface

        IReadOnlyCollection<IDataConnector> IDataDestinationDiagnostics.Destinations
        {
            get
            {
                lock (m_oLock)
                {
                    // Returns a copy, so callers can enumerate it without holding the lock while
                    // registrations change.
                    return new List<IDataConnector>(m_Connections);
                }
            }
        }

        #endregion

        public void Register<TInterface>(TInterface Implementation, string strName = null)
        {
            // The interface recorded is the compile-time TInterface. An object passed through a
            // variable typed as a base interface is registered under that base type.
            Register(strName, typeof(TInterface), Implementation);
        }

        internal void Register(string strName, Type Interface, object obj)
        {
            if (Interface == null)
            {
                throw new ArgumentNullException(nameof(Interface));
            }

            if (obj == null)
            {
                throw new ArgumentNullException(nameof(obj));
            }

            // Checks the object's runtime type. For example, registering an object under
            // IBinaryDestination fails here unless its class implements that interface.
            if (!Interface.IsAssignableFrom(obj.GetType()))
            {
                throw new ArgumentException($"Object {obj} doesn't support interface {Interface}");
            }

            lock (m_oLock)
            {
                // Duplicates are not rejected. The same object registered twice under one
                // interface is found, and invoked, twice.
                m_Connections.Add(new DataConnector(strName, Interface, obj));
            }
        }

        public void Remove<TInterface>(TInterface obj)
        {
            lock (m_oLock)
            {
                // Compares with the stored object's Equals. The registered type must equal
                // TInterface exactly, so registrations under other interfaces stay.
                m_Connections.RemoveAll(dc => dc.Object.Equals(obj) && dc.RegisteredType.Equals(typeof(TInterface)));
            }
        }

        public void Remove<TInterface>(string strName)
        {
            lock (m_oLock)
            {
                // Ordinal name match; a null name removes the entries that were registered without
                // a name.
                m_Connections.RemoveAll(dc =>
                    string.Equals(strName, dc.Name, StringComparison.Ordinal) &&
                    dc.RegisteredType.Equals(typeof(TInterface)));
            }
        }

        public void RemoveAllInterfaces(object obj)
        {
            lock (m_oLock)
            {
                m_Connections.RemoveAll(dc => dc.Object.Equals(obj));
            }
        }

        public void RemoveAllObjects<TInterface>()
        {
            lock (m_oLock)
            {
                m_Connections.RemoveAll(dc => dc.RegisteredType.Equals(typeof(TInterface)));
            }
        }

        internal void Remove(string strName, Type Interface)
        {
            lock (m_oLock)
            {
                m_Connections.RemoveAll(dc =>
                    string.Equals(strName, dc.Name) && Equals(Interface, dc.RegisteredType));
            }
        }

        private IEnumerable<T> Find<T>(bool bIncludeParents = true)
        {
            lock (m_oLock)
            {
                // Exact type equality: an entry registered under a derived interface is not
                // returned when T is its base interface.
                var Results = m_Connections
                    .Where(dc => typeof(T).Equals(dc.RegisteredType))
                    .Select(dc => (T)dc.Object)
                    .ToList();

                if (bIncludeParents && m_ParentDataHandlers != null)
                {
                    // The parent's Find also includes its own parents, so the whole chain is
                    // searched, nearest manager first.
                    Results.AddRange(m_ParentDataHandlers.Find<T>());
                }

                // The list is complete before the lock is released, so handlers are called outside
                // the lock. Changes made during a call do not affect the current pass.
                return Results;
            }
        }


        /// <summary>
        /// Invokes the delegate for each interface connected, and
        /// returns whether or not at least one connection supports that
        /// interface.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="func"></param>
        /// <returns></returns>
        public bool Invoke<T>(Action<T> func)
        {
            var Handlers = Find<T>();

            var bExecutedAction = false;

            foreach (var h in Handlers)
            {
                try
                {
                    // Only ObjectDisposedException is caught. Any other exception leaves Invoke,
                    // and the remaining handlers are not called.
                    func(h);
                    // Set only when func returns normally. With two handlers where the first is
                    // disposed and the second succeeds, the result is true; if all are disposed,
                    // it is false.
                    bExecutedAction = true;
                }
                catch (ObjectDisposedException ex)
                {
                    LogManager.GetCurrentClassLogger().Error(ex, "Object disposed when invoking {0}", h.GetType());
                }
            }

            return bExecutedAction;
        }

        /// <summary>
        /// Invokes the delegate for each interface connected, and
        /// returns whether or not at least one connection returns true
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="func"></param>
        /// <returns></returns>
        public bool Any<T>(Func<T, bool> func)
        {
            var Handlers = Find<T>();

            var bExecutedAction = false;

            foreach (var h in Handlers)
            {
                try
                {
                    // The |= keeps calling every handler after one returns true, so each handler
                    // still runs.
                    bExecutedAction |= func(h);
                }
                catch (ObjectDisposedException ex)
                {
                    LogManager.GetCurrentClassLogger().Error(ex, "Object disposed when invoking {0}", h.GetType());
                }
            }

            return bExecutedAction;
        }
        #region Error Reporting

        /// <summary>
        /// Notifies any interested parties that an error has occurred.
        /// </summary>
        /// <param name="strErrorMessage"></param>
        public void NotifyError(IDataContext Context, string strErrorMessage)
        {
            // Reads Context.EndPoint, so a null context throws before any destination is reached.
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


        #endregion

        internal bool ContainsAny(string strName, Type tInterface)
        {
            lock (m_oLock)
            {
                // Looks only at this manager, not its parents, and compares names ordinally.
                return m_Connections.Any(x =>
                    string.Equals(x.Name, strName) && Equals(tInterface, x.RegisteredType)
                );
            }
        }
    }
}
