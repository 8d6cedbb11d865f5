using System;

namespace ZENVAREL.SerialEngine
{
    /// <summary>
    /// An exception raised when the serial manager fails.
    /// </summary>
    public class SerialEngineException : Exception
    {
        /// <summary>
        /// Creates a serial manager exception for the given message string.
        /// </summary>
        /// <param name="strMessage">The message string for this exception instance.</param>
        public SerialEngineException(string strMessage)
            : base(strMessage)
        {
        }
    }
}
