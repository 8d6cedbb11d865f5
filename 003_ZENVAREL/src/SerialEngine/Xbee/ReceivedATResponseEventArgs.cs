/*
 * Event data wrapping a received AT response packet, set once by the constructor and privately
 * settable.
 */
using System;

namespace ZENVAREL.SerialEngine.Xbee
{
    public class ReceivedATResponseEventArgs : EventArgs
    {
        public ReceivedATResponsePacket Packet { get; private set; }

        public ReceivedATResponseEventArgs(ReceivedATResponsePacket NewPacket)
        {
            Packet = NewPacket;
        }
    }
}
