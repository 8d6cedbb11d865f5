/*
 * Event data carrying a PAN id as an unsigned 64-bit value.
 */
using System;

namespace ZENVAREL.SerialEngine.Xbee
{
    public class PanIdEventArgs : EventArgs
    {
        public ulong PanId { get; }

        public PanIdEventArgs(ulong uPanId)
        {
            PanId = uPanId;
        }
    }
}
