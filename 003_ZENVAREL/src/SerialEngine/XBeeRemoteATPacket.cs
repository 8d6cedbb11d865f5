/*
 * Builds an unescaped AT command frame addressed to a remote XBee device, carrying the device
 * address, the unknown network address, an options byte, the command and its parameter. It follows
 * the same pattern as the other frames: two placeholder length bytes, then the body, then the low
 * length byte is filled in and the checksum appended.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ZENVAREL.SerialEngine.Xbee;

namespace ZENVAREL.SerialEngine
{
    class XBeeRemoteATPacket :
        XBeeTransmitPacket
    {
        #region public Properties

        public byte Options { get; private set; }

        public string Command { get; private set; }

        public byte[] CommandParameter { get; private set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor for new packet
        /// </summary>
        public XBeeRemoteATPacket(XBeeDeviceAddress aRemoteDeviceAddress,
                                  string sCommand,
                                  byte[] abyParameter,
                                  bool queued)
        {
            this.StartByte = 0x7E;
            this.FrameType = 0x17;
            this.FrameID = 0x01;        //no reply sent if 0
            this.RemoteDeviceAddress = aRemoteDeviceAddress;
            this.NetworkAddress = XBeeConst.UNKNOWN_NETWORK_ADDRESS;

            //Disable ack, apply configuration immediately
            this.Options = (byte)(queued ? 0x00 : 0x02);

            this.Command = sCommand;
            this.CommandParameter = abyParameter;

            // The two network address bytes are written by index below, so any other length is
            // rejected before the frame is built.
            if (NetworkAddress.Length != 2)
            {
                throw new ArgumentException("Network Address should be 2 bytes");
            }

            Packet = new List<byte>();

            Packet.Add(StartByte);
            Packet.Add(0);
            Packet.Add(0);
            Packet.Add(FrameType);
            Packet.Add(FrameID);
            Packet.AddRange(aRemoteDeviceAddress.GetBytes());
            Packet.Add(NetworkAddress[0]);
            Packet.Add(NetworkAddress[1]);
            Packet.Add(Options);
            Packet.AddRange(XBeeCommands.GetCommandBytes(Command));
            Packet.AddRange(CommandParameter);

            // Counts frame type through the parameter bytes, which is the frame without the start
            // byte, the two length bytes and the checksum.
            Packet[2] = (byte)(Packet.Count - 3);
            Packet.Add(GetChecksum(Packet));
        }

        #endregion
    }
}
