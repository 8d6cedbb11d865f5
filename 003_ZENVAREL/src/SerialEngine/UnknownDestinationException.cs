using System;

namespace ZENVAREL.SerialEngine
{
    /// <summary>
    /// The exception thrown by internet based sources when an unknown destination 
    /// (i.e. an IPAddress not currently instanced as a data endpoint) is specified.
    /// </summary>
    public class UnknownDestinationException : ApplicationException
    {
        /// <summary>
        /// The destination that was requested, but not known to the source.
        /// </summary>
        public object Destination { get; }

        /// <summary>
        /// The destination is kept as an object so any address type can be reported, and is
        /// formatted into the message.
        /// </summary>
        public UnknownDestinationException(object oDestination)
            : base(string.Format("Can't find a route to {0}", oDestination))
        {
            Destination = oDestination;
        }
    }
}
