using System;

namespace ZENVAREL.Protocols
{
    /// <summary>
    /// Handles the dispatching of received messages
    /// </summary>
    public class MessageDispatcher : IMessageDispatcher
    {
        private readonly CachedList<DataDestinationManager> m_ExtraDestinations = new CachedList<DataDestinationManager>();

        internal MessageDispatcher()
        {
        }

        /// <summary>
        /// Registers a destination that will be notified about all messages associated with the source
        /// </summary>
        /// <param name="dcm"></param>
        public void Register(DataDestinationManager dcm)
        {
            // Null is rejected so the dispatch loops never meet a null manager.
            if (dcm == null)
            {
                throw new ArgumentNullException(nameof(dcm));
            }
            // Registering the same manager twice has no effect, so it is notified only once per
            // message.
            m_ExtraDestinations.AddIfNotPresent(dcm);
        }

        /// <summary>
        /// Removes a destination that will be notified about all messages associated with the source
        /// </summary>
        /// <param name="dcm"></param>
        public void Remove(DataDestinationManager dcm)
        {
            // Removing a manager that is not registered is ignored.
            m_ExtraDestinations.Remove(dcm);
        }

        /// <summary>
        /// Dispatches a message to all of the interested parties
        /// </summary>
        /// <typeparam name="TInterface"></typeparam>
        /// <param name="fn"></param>
        void IMessageDispatcher.Dispatch<TInterface>(IDataContext EndPointContext, Action<TInterface, IDataContext> fn)
        {
            // Dispatch to the native setup where the initial data was received
            EndPointContext.DataDestinations.Invoke<TInterface>(x => fn(x, EndPointContext));

            // Get the additional data end points and also dispatch to them
            foreach (DataDestinationManager dcm in m_ExtraDestinations.GetSnapshot())
            {
                // Each extra manager gets a fresh context on the original endpoint, so replies
                // still go to the source that received the data.
                DataContext dc = new DataContext(EndPointContext.EndPoint, dcm);
                // The native destinations are always called before the extra ones.
                dcm.Invoke<TInterface>(x => fn(x, dc));
            }
        }

        /// <summary>
        /// Reports on an error to the diagnostic destinations
        /// </summary>
        /// <param name="ex"></param>
        /// <param name="EndPointContext"></param>
        public void NotifyError(IDataContext EndPointContext, Exception ex)
        {
            // Dispatch to the native setup where the initial data was received
            EndPointContext.DataDestinations.NotifyException(EndPointContext, ex);

            // Get the additional data end points and also dispatch to them
            foreach (DataDestinationManager dcm in m_ExtraDestinations.GetSnapshot())
            {
                // Extra managers get the original context, unlike Dispatch, which builds a new one
                // for each.
                dcm.NotifyException(EndPointContext, ex);
            }
        }
    }
}
