/*
 * Exception for protocol failures, carrying only a message.
 */
using System;

namespace ZENVAREL.Protocols
{
    public class ProtocolErrorException : Exception
    {
        public ProtocolErrorException(string strMessage) : base(strMessage)
        {
        }
    }
}
