/*
 * Reads eight bytes from nStartIndex as an unsigned 64-bit value by reversing them for
 * BitConverter. The result is big-endian on little-endian hosts.
 */
using System.Linq;

namespace ZENVAREL.SerialEngine.Xbee
{
    internal static class BigEndianBitConverter
    {
        public static ulong ToUInt64(byte[] abyData, int nStartIndex)
        {
            // skip bytes
            return System.BitConverter.ToUInt64(abyData.Skip(nStartIndex).Take(8)
                                                 // reverse order
                                                 .Reverse().ToArray(), 0);
        }
    }
}
