using ZENVAREL.SerialEngine;
using System;

namespace ZENVAREL.Protocols
{
    /// <summary>
    /// A container of destinations for errors.
    /// </summary>
    public interface IErrorDestination
    {
        /// <summary>
        /// Report an error.
        /// </summary>
        /// <param name="strErrorMessage">Error to report.</param>
        void RaiseError(String strErrorMessage);

        /// <summary>
        /// Report an error.
        /// </summary>
        /// <param name="Context">Context the error applies to.</param>
        /// <param name="strErrorMessage">Error to report.</param>
        void RaiseError(IDataEndPoint Context, String strErrorMessage);

        /// <summary>
        /// Report an exception.
        /// </summary>
        /// <param name="Context">Context the error applies to.</param>
        /// <param name="ex">Error to report.</param>
        void RaiseException(IDataEndPoint Context, Exception ex);

        /// <summary>
        /// Report an exception.
        /// </summary>
        /// <param name="ex">Error to report.</param>
        void RaiseException(Exception ex);
    }
}
