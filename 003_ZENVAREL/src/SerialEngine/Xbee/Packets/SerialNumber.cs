namespace ZENVAREL.SerialEngine.Xbee.Packets {
    /// <summary>
    /// Contains the serial number of an XBee device
    /// </summary>
    public class SerialNumber {
        public ulong Value {
            get;
        }

        internal SerialNumber(byte[] abyLowPartPacketData) {
            // Only the first four bytes are read, most significant first as the radio sends them:
            // 40 A1 B2 C3 gives 0x40A1B2C3. Fewer than four bytes throws ArgumentException.
            Value = (uint)System.Net.IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(abyLowPartPacketData, 0));
        }

    }
}
