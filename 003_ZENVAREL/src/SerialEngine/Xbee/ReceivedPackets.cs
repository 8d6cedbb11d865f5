using System;
using System.Linq;
using System.Text;

namespace ZENVAREL.SerialEngine.Xbee
{
    /// <summary>
    /// Frame data after the API frame type byte. A field beyond a short frame reads as zero, and
    /// a byte run beyond it is empty.
    /// </summary>
    public abstract class ReceivedPacket
    {
        private readonly byte[] m_abyFrameData;

        protected ReceivedPacket(byte[] abyFrameData)
        {
            m_abyFrameData = abyFrameData ?? new byte[0];
        }

        protected byte ByteAt(int nIndex, byte byMissing = 0)
        {
            return nIndex < m_abyFrameData.Length ? m_abyFrameData[nIndex] : byMissing;
        }

        protected byte[] BytesFrom(int nIndex, int nCount = int.MaxValue)
        {
            return m_abyFrameData.Skip(nIndex).Take(nCount).ToArray();
        }

        protected XBeeDeviceAddress AddressAt(int nIndex)
        {
            return new XBeeDeviceAddress(Enumerable.Range(nIndex, 8).Select(i => ByteAt(i)).ToArray(), 0);
        }
    }

    /// <summary>
    /// AT command response (0x88): frame id, command, status, data.
    /// </summary>
    public class ReceivedATResponsePacket : ReceivedPacket
    {
        public ReceivedATResponsePacket(byte[] abyFrameData) : base(abyFrameData)
        {
            Command = Encoding.ASCII.GetString(BytesFrom(1, 2));
            Status = ByteAt(3);
            CommandData = BytesFrom(4);
        }

        public string Command { get; }

        public byte Status { get; }

        public byte[] CommandData { get; }
    }

    /// <summary>
    /// Received data (0x90): 64-bit sender, 16-bit sender, receive options, data.
    /// </summary>
    public class ReceivedDeviceDataPacket : ReceivedPacket
    {
        private const byte SentFromEndDevice = 0x40;

        public ReceivedDeviceDataPacket(byte[] abyFrameData) : base(abyFrameData)
        {
            SenderAddress = AddressAt(0);
            SentByEndDevice = (ByteAt(10) & SentFromEndDevice) != 0;
            Data = BytesFrom(11);
        }

        public XBeeDeviceAddress SenderAddress { get; }

        public bool SentByEndDevice { get; }

        public byte[] Data { get; }
    }

    /// <summary>
    /// Transmit status (0x8B): frame id, 16-bit destination, retries, delivery status, discovery
    /// status. A frame too short to hold a delivery status is not a success.
    /// </summary>
    public class ReceivedTransmitStatusPacket : ReceivedPacket
    {
        public ReceivedTransmitStatusPacket(byte[] abyFrameData) : base(abyFrameData)
        {
            DeliveryStatus = (XBeeConst.ETransmitStatus)ByteAt(4, 0xFF);
            DiscoveryStatus = (XBeeConst.EDiscoveryStatus)ByteAt(5);
        }

        public XBeeConst.ETransmitStatus DeliveryStatus { get; }

        public XBeeConst.EDiscoveryStatus DiscoveryStatus { get; }
    }

    /// <summary>
    /// Remote AT command response (0x97): frame id, 64-bit and 16-bit source, command, status, data.
    /// </summary>
    public class ReceivedRemoteCommandResponsePacket : ReceivedPacket
    {
        public ReceivedRemoteCommandResponsePacket(byte[] abyFrameData) : base(abyFrameData)
        {
            SourceAddress = AddressAt(1);
            Command = Encoding.ASCII.GetString(BytesFrom(11, 2));
            Status = ByteAt(13);
            CommandData = BytesFrom(14);
        }

        public XBeeDeviceAddress SourceAddress { get; }

        public string Command { get; }

        public byte Status { get; }

        public byte[] CommandData { get; }
    }
}
