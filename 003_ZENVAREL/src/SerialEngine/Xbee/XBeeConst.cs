using System;

namespace ZENVAREL.SerialEngine.Xbee
{
    /// <summary>
    /// Values of the XBee API.
    /// </summary>
    public static class XBeeConst
    {
        /// <summary>
        /// High half of every XBee 64-bit address, most significant byte first.
        /// </summary>
        public static byte[] SENDER_ADDRESS_HIGH => new byte[] { 0x00, 0x13, 0xA2, 0x00 };

        /// <summary>
        /// The 16-bit network address to send to when it is not known.
        /// </summary>
        public static byte[] UNKNOWN_NETWORK_ADDRESS => new byte[] { 0xFF, 0xFE };

        /// <summary>
        /// API frame types received from the modem.
        /// </summary>
        public enum EAPI : byte
        {
            AT_RESPONSE = 0x88,
            MODEM_STATUS = 0x8A,
            TRANSMIT_STATUS = 0x8B,
            RX_PACKET = 0x90,
            REMOTE_COMMAND_RESPONSE = 0x97,
        }

        /// <summary>
        /// Delivery status of a transmit status frame; any other value is a failure.
        /// </summary>
        public enum ETransmitStatus : byte
        {
            SUCCESS = 0x00,
        }

        /// <summary>
        /// Discovery status of a transmit status frame.
        /// </summary>
        [Flags]
        public enum EDiscoveryStatus : byte
        {
            NOT_AVAILABLE = 0x00,
            ADDRESS_DISCOVERED = 0x01,
            ROUTE_DISCOVERY = 0x02,
            EXTENDED_TIMEOUT_DISCOVERY = 0x40,
        }
    }
}
