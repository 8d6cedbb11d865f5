using ZENVAREL.SerialEngine;
using System;
using System.Collections.Generic;

namespace ZENVAREL.Protocols
{
    /// <summary>
    /// A thread safe collection of destinations for incoming data.
    /// 
    /// <para>
    /// IDataDestinations when invoked will dispatch all incoming data to all of the registered data destinations.
    /// </para>
    /// </summary>
    public interface IDataDestinations
    {
        /// <summary>
        /// Send a generic error message to all interested parties.
        /// </summary>
        /// <param name="strErrorMessage">Error to transmit.</param>
        void NotifyError(String strErrorMessage);
        /// <summary>
        /// Report an error to a particular interested party.
        /// </summary>
        /// <param name="Context">Context to associate the error with.</param>
        /// <param name="strErrorMessage">Error message to report.</param>
        void NotifyError(IDataContext Context, String strErrorMessage);

        /// <summary>
        /// Report an error to a particular interested party.
        /// </summary>
        /// <param name="ep">End point to associate the error with.</param>
        /// <param name="strErrorMessage">Error message to report.</param>
        void NotifyError(IDataEndPoint ep, String strErrorMessage);

        /// <summary>
        /// Report an exception to all registered listeners.
        /// </summary>
        /// <param name="ex">Exception to report.</param>
        void NotifyException(Exception ex);
        /// <summary>
        /// Report an exception to a particular interested party.
        /// </summary>
        /// <param name="Context">Context to associate the exception with.</param>
        /// <param name="ex">Exception message to report.</param>
        void NotifyException(IDataContext Context, Exception ex);

        /// <summary>
        /// Report an exception to a particular interested party.
        /// </summary>
        /// <param name="ep">End point to associate the exception with.</param>
        /// <param name="ex">Exception message to report.</param>
        void NotifyException(IDataEndPoint ep, Exception ex);

        /// <summary>
        /// True if any registered destination of type T satisfies func.
        /// </summary>
        bool Any<T>(Func<T, Boolean> func);
        /// <summary>
        /// Calls func on every registered destination of type T; the result tells whether any was
        /// found.
        /// </summary>
        Boolean Invoke<T>(Action<T> func);
    }

    /// <summary>
    /// One registered destination, with the type it was registered as.
    /// </summary>
    public interface IDataConnector
    {
        Type RegisteredType { get; }
        String Name { get; }
        Object Object { get; }
    }

    public interface IDataDestinationDiagnostics
    {
        IReadOnlyCollection<IDataConnector> Destinations { get; }
    }
}
