using ZENVAREL.Protocols;
using ZENVAREL.SerialEngine.Sources.Xbee;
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
    /// <summary>
    /// Where an XBee device sits relative to this host.
    /// </summary>
    public enum eDeviceLocation
    {
        Unknown,
        Local,
        Remote,
        NotPresent,
        /// <summary>
        /// The local device that answers commands: the first to answer a node discovery.
        /// </summary>
        LocalCommandMaster,
        LocalCommandAvailable,
        southbound = LocalCommandMaster,
    }
    /// <summary>
    /// Role of the device in the XBee network.
    /// </summary>
    public enum eDeviceType
    {
        Unknown,
        Coordinator,
        Router,
        EndDevice,
        NotPresent,
    }
}
