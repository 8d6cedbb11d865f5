namespace ZENVAREL.SerialEngine.Xbee.Packets {
    /// <summary>
    /// Contains the serial number of an XBee device
    /// </summary>
    public class SerialNumber {
        public ulong Value {
            get;
        }

        internal SerialNumber(byte[] abyLowPartPacketData) {
            // Only the first four bytes are read, in the machine's byte order via BitConverter.
            // Fewer than four bytes throws ArgumentException.
            Value = System.BitConverter.ToUInt32(abyLowPartPacketData, 0);
        }

    }
}
