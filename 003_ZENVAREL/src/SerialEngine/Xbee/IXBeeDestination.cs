using System;

namespace ZENVAREL.SerialEngine.Xbee
{
    /// <summary>
    /// An external interface for a remote logical XBee device.
    /// </summary>
    public interface IXBeeDestination
    {
        /// <summary>
        /// Send data via an XBee device.
        /// </summary>
        /// <param name="EndPoint">Where to transmit the data.</param>
        /// <param name="abyData">Data to send.</param>
        void Send(XBeeDeviceAddress EndPoint, Byte[] abyData);
    }
}
