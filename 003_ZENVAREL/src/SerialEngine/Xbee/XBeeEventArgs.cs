/*
 * Event argument types for XBee traffic. Each one wraps the packet, device or serial number passed
 * to its constructor and exposes it read-only, without checking for null.
 * NodeDiscoveryInitiatedArgs carries no data, so raising the event is the whole signal.
 */
using System;

namespace ZENVAREL.SerialEngine.Xbee
{
    public class XBeeDeviceArgs : EventArgs
    {
        public XBeeDeviceArgs(XBeeDevice Device)
        {
            this.Device = Device;
        }

        public XBeeDevice Device { get; }
    }

    public class NodeDiscoveryInitiatedArgs : EventArgs
    {
    }

    public class ReceivedXBeeNodeDataEventArgs : EventArgs
    {
        /// <summary>
        /// The packet's fields are decoded when it is constructed, so handlers read a ready sender
        /// address, end-device flag and data.
        /// </summary>
        public ReceivedXBeeNodeDataEventArgs(ReceivedDeviceDataPacket Packet)
        {
            this.Packet = Packet;
        }

        public ReceivedDeviceDataPacket Packet { get; }
    }

    public class SerialNumberEventArgs : EventArgs
    {
        public SerialNumberEventArgs(Packets.SerialNumber SerialNumber)
        {
            this.SerialNumber = SerialNumber;
        }

        public Packets.SerialNumber SerialNumber { get; }
    }

    public class ReceivedTransmitStatusEventArgs : EventArgs
    {
        public ReceivedTransmitStatusEventArgs(ReceivedTransmitStatusPacket Packet)
        {
            this.Packet = Packet;
        }

        public ReceivedTransmitStatusPacket Packet { get; }
    }

    public class ReceivedRemoteCommandResponseEventArgs : EventArgs
    {
        public ReceivedRemoteCommandResponseEventArgs(ReceivedRemoteCommandResponsePacket Packet)
        {
            this.Packet = Packet;
        }

        public ReceivedRemoteCommandResponsePacket Packet { get; }
    }
}
