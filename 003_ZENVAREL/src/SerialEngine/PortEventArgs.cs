using System;

namespace ZENVAREL.SerialEngine
{
    /// <summary>
    /// Simple <code>EventArgs</code>-derived class to associate ports with event notifications.
    /// </summary>
    public class PortEventArgs : EventArgs
    {
        /// <summary>
        /// Basic constructor for the port changed event.
        /// </summary>
        /// <param name="PortChanged">The port that has been changed.</param>
        public PortEventArgs(RS232PortName PortChanged)
        {
            // The port is set once; subscribers cannot replace it.
            Port = PortChanged;
        }

        /// <summary>
        /// Retrieves the port associated with this port notification.
        /// </summary>
        public RS232PortName Port
        {
            // Read-only to subscribers.
            get; private set;
        }
    }
}
