/*
 * Serves as the shared base for outgoing XBee frames. Subclass constructors fill the header
 * properties and build Packet in frame order, calling GetChecksum on the unescaped bytes and
 * appending the result last. GetPacketData then produces the bytes for the wire by escaping every
 * byte after the start byte, including the length and checksum. GetPacketData expects Packet to be
 * set, so it is only meaningful after a subclass constructor has run.
 */
using ZENVAREL.SerialEngine.Xbee;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZENVAREL.SerialEngine
{
    public abstract class XBeeTransmitPacket
    {
        public byte StartByte { get; set; }
        public byte FrameType { get; set; }
        public byte FrameID { get; set; }
        public XBeeDeviceAddress RemoteDeviceAddress { get; set; }
        public byte[] NetworkAddress { get; set; }
        public byte Checksum { get; set; }
        public List<byte> Packet { get; set; }

        /// <summary>
        /// Returns a copy of the packet data, including the 
        /// protocol specified escape characters.
        /// </summary>
        public byte[] GetPacketData()
        {
            // Escaping works on a copy, so Packet keeps the unescaped frame.
            byte[] abyUnEscaped = Packet.ToArray();
            List<byte> Escaped = new List<byte>();

            if (abyUnEscaped.Length > 0)
            {
                Escaped.Add(abyUnEscaped[0]);   // start byte is never escaped

                for (int II = 1; II < abyUnEscaped.Length; ++II)
                {
                    // Each reserved byte is replaced by 0x7D followed by the byte XOR 0x20; for
                    // example, 0x7E becomes 0x7D 0x5E and 0x11 becomes 0x7D 0x31, so the output
                    // can be longer than Packet.
                    if (abyUnEscaped[II] == 0x7E
                        || abyUnEscaped[II] == 0x7D
                        || abyUnEscaped[II] == 0x13
                        || abyUnEscaped[II] == 0x11)
                    {
                        Escaped.Add(0x7D);
                        Escaped.Add(Convert.ToByte(abyUnEscaped[II] ^ 0x20));

                        continue;
                    }

                    Escaped.Add(abyUnEscaped[II]);
                }
            }

            return Escaped.ToArray();
        }

        /// <summary>
        /// Returns the correct checksum for the packet.
        /// </summary>
        /// <returns>The checksum.</returns>
        public byte GetChecksum(List<byte> lbyPacket)
        {
            byte byTotal = 0;
            // The sum starts at index 3, skipping the start byte and the two length bytes, and
            // wraps at 8 bits. For bytes 0x10, 0x01, 0xF0 the total 0x101 wraps to 0x01, and the
            // checksum is 0xFF - 0x01 = 0xFE.
            for (int II = 3; II < lbyPacket.Count; II++)
            {
                byTotal = (byte)(byTotal + lbyPacket[II]);
            }
            byTotal = (byte)(0xFF - byTotal);

            return byTotal;
        }
    }
}
