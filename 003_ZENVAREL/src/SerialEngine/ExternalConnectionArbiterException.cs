using System;

using ZENVAREL.SerialEngine.Properties;
// ReSharper disable LocalizableElement

namespace ZENVAREL.SerialEngine
{
    /// <summary>
    /// An exception raised when the external connection arbiter fails.
    /// </summary>
    public class ExternalConnectionArbiterException : ApplicationException
    {
        /// <summary>
        /// Creates a connection arbiter exception for the given message string.
        /// </summary>
        /// <param name="strMessage">The message string for this exception instance.</param>
        public ExternalConnectionArbiterException(string strMessage)
            : base(strMessage)
        {
        }
    }
}
