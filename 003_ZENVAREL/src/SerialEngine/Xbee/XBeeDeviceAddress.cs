/*
 * Holds a 64-bit XBee address as one unsigned integer and converts it from and to an int, a hex
 * string and byte arrays. Byte arrays are written most significant byte first, so on a
 * little-endian host GetBytes output reads back through the buffer-and-offset constructor.
 * Equality and hashing use only the 64-bit value.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Globalization;

namespace ZENVAREL.SerialEngine.Xbee
{
    public class XBeeDeviceAddress : IEndPointAddress, IEquatable<IEndPointAddress>
    {
        private const int AddressLength = 4;
        private readonly ulong m_Address;
        public static XBeeDeviceAddress CreateBroadcastAddress()
        {
            return new XBeeDeviceAddress(0xFFFFUL);
        }

        #region Constructors
        private readonly Regex m_reFormatter = new Regex("(.{8})", RegexOptions.Singleline);

        public XBeeDeviceAddress(UInt64 uAddress)
        {
            m_Address = uAddress;
        }

        public XBeeDeviceAddress(int nAddress)
            : this(BitConverter.GetBytes(nAddress)) { }

        /// <summary>
        /// Spaces are stripped first, so ToString output parses back to the same value. A null
        /// string throws NullReferenceException, and a value wider than 64 bits throws
        /// OverflowException.
        /// </summary>
        public XBeeDeviceAddress(string strEndPoint)
        {
            strEndPoint = strEndPoint.Replace(" ", String.Empty);
            m_Address = UInt64.Parse(strEndPoint, NumberStyles.HexNumber);
        }

        public XBeeDeviceAddress(byte[] abyAddress)
        {
            if (abyAddress == null)
                throw new ArgumentNullException("abyAddress");
            if (abyAddress.Length != AddressLength)
                throw new ArgumentOutOfRangeException(
                    "abyAddress",
                    String.Format("Incorrect length. Expecting {0}, got {1}", AddressLength, abyAddress.Length));

            // The high dword comes from the reversed bytes of XBeeConst.SENDER_ADDRESS_HIGH. The
            // low dword is the four input bytes read in host order, so on a little-endian host
            // {0x78,0x56,0x34,0x12} gives a low dword of 0x12345678.
            m_Address = BitConverter.ToUInt32(XBeeConst.SENDER_ADDRESS_HIGH.Reverse().ToArray(), 0);
            m_Address <<= 32;
            m_Address |= BitConverter.ToUInt32(abyAddress, 0);
        }

        public XBeeDeviceAddress(byte[] Buffer, int nOffset)
        {
            // Reads the eight bytes at nOffset as a big-endian value, reversing them on
            // little-endian hosts. If fewer than eight bytes remain, BitConverter throws.
            if (BitConverter.IsLittleEndian)
                m_Address =
                    BitConverter.ToUInt64(
                    Buffer.Skip(nOffset).Take(8).Reverse().ToArray(), 0);
            else
                m_Address = BitConverter.ToUInt64(Buffer, nOffset);
        }
        #endregion Constructors

        #region GetBytes
        public byte[] GetBytes()
        {
            return BitConverter.GetBytes(m_Address).Reverse().ToArray();
        }
        #endregion GetBytes

        #region Properties
        /// <summary>
        /// The low 32 bits are reinterpreted as a signed int, so 0xFFFFFFFF reads as -1.
        /// </summary>
        public int LowDWord { get { return unchecked((int)(m_Address & 0xFFFFFFFF)); } }
        #endregion Properties

        #region Overrides
        public override string ToString()
        {
            // X16 pads the value to 16 hex digits, and the regex adds a space after each group of
            // eight, giving "0013A200 40A1B2C3 " with a trailing space.
            return m_reFormatter.Replace(m_Address.ToString("X16"), "$1 ");
        }
        #endregion Overrides

        #region IEquatable<IEndPointAddress> Members
        public override bool Equals(object obj)
        {
            // Casting to XBeeDeviceAddress selects the typed overload, so null or any other type
            // yields false.
            return this.Equals(obj as XBeeDeviceAddress);
        }

        public bool Equals(IEndPointAddress other)
        {
            XBeeDeviceAddress other2 = other as XBeeDeviceAddress;
            if (other2 == null)
                return false;
            return m_Address == other2.m_Address;
        }

        public bool Equals(XBeeDeviceAddress TestAddress)
        {
            if (TestAddress == null)
                return false;
            return m_Address == TestAddress.m_Address;
        }

        public override int GetHashCode()
        {
            return m_Address.GetHashCode();
        }
        #endregion IEquatable<IEndPointAddress> Members
    }
}
