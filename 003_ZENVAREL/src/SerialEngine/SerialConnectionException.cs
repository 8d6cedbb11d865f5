/*
 * An ApplicationException subtype that carries a message and, optionally, the exception that
 * caused it.
 */
using System;

namespace ZENVAREL.SerialEngine
{
    public class SerialConnectionException : ApplicationException
    {
        #region Constructors

        public SerialConnectionException(string strMessage)
            : base(strMessage)
        {
        }

        /// <summary>
        /// Passing ex to the base keeps it as InnerException, so its stack trace survives the wrap.
        /// </summary>
        public SerialConnectionException(string strMessage, Exception ex)
            : base(strMessage, ex)
        {
        }

        #endregion
    }
}
