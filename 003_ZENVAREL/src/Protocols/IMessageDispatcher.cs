using System;

namespace ZENVAREL.Protocols
{
    /// <summary>
    /// Interface to an object that can post data to interested listeners.
    /// </summary>
    public interface IMessageDispatcher
    {
        /// <summary>
        /// Notify all interested parties of an error.
        /// </summary>
        /// <param name="EndPoint">Context that the exception applies.</param>
        /// <param name="ex">Exception to relay.</param>
        void NotifyError(IDataContext EndPoint, Exception ex);
        /// <summary>
        /// Track messages so that they are provided to the correct event listeners.
        /// </summary>
        /// <typeparam name="TInterface">Listener type to track.</typeparam>
        /// <param name="EndPointContext">End point that the listener wishes to subscribe to.</param>
        /// <param name="fn">Remote method to invoke for data delivery.</param>
        void Dispatch<TInterface>(IDataContext EndPointContext, Action<TInterface, IDataContext> fn);
    }
}
