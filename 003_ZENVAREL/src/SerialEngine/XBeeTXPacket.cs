/*
 * Builds an unescaped transmit frame that carries an application payload to one XBee device, sent
 * to the unknown network address with zero broadcast radius and options. A null address or payload
 * is rejected first. Then the start byte, placeholder length, header fields and payload are laid
 * out, the low length byte is filled in and the checksum appended.
 */
using ZENVAREL.SerialEngine.Xbee;
using System;
using System.Collections.Generic;

namespace ZENVAREL.SerialEngine
{
    class XBeeTXPacket :
        XBeeTransmitPacket
    {
        #region public Properties

        public byte BroadcastRadius { get; private set; }

        public byte Options { get; private set; }

        public byte[] Payload { get; private set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor for new outgoing packet
        /// </summary>
        public XBeeTXPacket(XBeeDeviceAddress aRemoteDeviceAddress, byte[] abyPayload)
        {
            if (aRemoteDeviceAddress == null)
                throw new ArgumentNullException("RemoteDeviceAddress");
            // A null payload would fail in AddRange below, so it is rejected here with a named
            // argument.
            if (abyPayload == null)
                throw new ArgumentNullException("abyPayload");

            this.StartByte = 0x7E;
            this.FrameType = 0x10;
            this.FrameID = 0x01;        //no reply sent if 0
            this.RemoteDeviceAddress = aRemoteDeviceAddress;
            this.NetworkAddress = XBeeConst.UNKNOWN_NETWORK_ADDRESS;
            this.BroadcastRadius = 0x00;
            this.Options = 0x00;
            this.Payload = abyPayload;

            // Only the two network address bytes at indexes 0 and 1 are written below, so any
            // other length is rejected first.
            if (NetworkAddress.Length != 2)
            {
                throw new ArgumentException("Network Address must contain only 2 bytes");
            }

            Packet = new List<byte>();

            Packet.Add(StartByte);
            Packet.Add(0);
            Packet.Add(0);
            Packet.Add(FrameType);
            Packet.Add(FrameID);
            Packet.AddRange(RemoteDeviceAddress.GetBytes());
            Packet.Add(NetworkAddress[0]);
            Packet.Add(NetworkAddress[1]);
            Packet.Add(BroadcastRadius);
            Packet.Add(Options);
            Packet.AddRange(abyPayload);

            // Only byte 2 is set and byte 1 stays 0, so the body must fit in 255 bytes; the
            // callers' 100-byte payload limit keeps it within that.
            Packet[2] = (byte)(Packet.Count - 3);
            Packet.Add(GetChecksum(Packet));
        }

        #endregion
    }
}
