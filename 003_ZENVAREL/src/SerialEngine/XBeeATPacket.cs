/*
 * Builds an unescaped AT command frame for the locally attached XBee with no device address. The
 * frame type depends on whether the command is queued. The layout is start byte, two length bytes,
 * frame type, frame id, command bytes and parameter bytes; the length byte is then set and the
 * checksum appended.
 */
using ZENVAREL.SerialEngine.Xbee;
using System.Collections.Generic;

namespace ZENVAREL.SerialEngine
{
    class XBeeATPacket :
        XBeeTransmitPacket
    {
        #region public Properties

        public string Command { get; private set; }

        public byte[] CommandParameter { get; private set; }

        #endregion

        #region Constructors

        public XBeeATPacket(string sCommand, byte[] abyParameter, bool queued)
        {
            this.StartByte = 0x7E;

            this.FrameType = (byte)(queued ? 0x09 : 0x08);
            this.FrameID = 0x01;        //no reply sent if 0

            this.RemoteDeviceAddress = null; // not used

            this.Command = sCommand;
            this.CommandParameter = abyParameter;

            Packet = new List<byte>();

            Packet.Add(StartByte);
            Packet.Add(0);
            Packet.Add(0);
            Packet.Add(FrameType);
            Packet.Add(FrameID);
            Packet.AddRange(XBeeCommands.GetCommandBytes(Command));
            Packet.AddRange(CommandParameter);

            // The length counts everything after the start byte and the two length bytes,
            // excluding the checksum, which is not yet added. With a two-byte command and a
            // one-byte parameter, Count is 8, so the value is 5. Only the low byte is set.
            Packet[2] = (byte)(Packet.Count - 3);
            Packet.Add(GetChecksum(Packet));
        }

        #endregion
    }
}
