using ZENVAREL.SerialEngine;
using ZENVAREL.SerialEngine.Xbee;
using System;

namespace ZENVAREL.Sources.Xbee
{
    /// <summary>
    /// Lets one of the sub-sources send a packet out through the shared port
    /// </summary>
    internal class RemoteXBeeDestination : IXBeeDestination
    {
        private readonly SharedXbeePort m_Source;

        public RemoteXBeeDestination(SharedXbeePort Source)
        {
            m_Source = Source ?? throw new ArgumentNullException(nameof(Source));
        }

        /// <summary>
        /// Hands the payload straight to the shared port, so every sub-source sends through one
        /// port and its addressing.
        /// </summary>
        public void Send(XBeeDeviceAddress EndPoint, byte[] abyPayload)
        {
            m_Source.SendPayload(EndPoint, abyPayload);
        }
    }
}
