/*
 * Event args for a serial source's connection change. IsConnected and ConnectionState read the
 * source each time they are read, so they give its state at that moment.
 */
using System;

namespace ZENVAREL.SerialEngine
{
    public class ConnectionStateChanged : EventArgs
    {
        public ConnectionStateChanged(SerialSource src)
        {
            Source = src ?? throw new ArgumentNullException(nameof(src));
        }

        public SerialSource Source { get; private set; }

        public bool IsConnected => Source.IsConnected;

        public ConnectionState ConnectionState => Source.ConnectionState;
    }
}
