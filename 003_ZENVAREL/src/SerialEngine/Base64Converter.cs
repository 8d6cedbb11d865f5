namespace ZENVAREL.SerialEngine
{
    /// <summary>
    /// Encodes bytes as base64 text framed by STX and ETX, with '+' and '/' as the two last
    /// alphabet symbols.
    /// </summary>
    public static class Base64Converter
    {
        public static byte[] EncodeMessage(byte[] abyData)
        {
            return EncodeMessage(abyData, 0, abyData.Length);
        }

        public static byte[] EncodeMessage(byte[] abyData, int nOffset, int nLength)
        {
            // Empty input yields null, not an empty STX/ETX frame, so callers must handle null.
            if (nLength == 0) { return null; }
            byte[] abyReturn;
            // Each 3 input bytes become 4 output bytes. For 5 bytes: (5-1)/3+1 = 2 groups, nPad =
            // 3-(5%3) = 1, output 2*4+2 = 10 bytes.
            int nNumberOf3ByteSequences = (nLength - 1)/3 + 1;
            int nPad = nLength % 3;
            if (nPad > 0) { nPad = 3 - nPad; }

            abyReturn = new byte[nNumberOf3ByteSequences * 4 + 2]; // Have 2 more than four times the sequences, one for STX and one for ETX
            abyReturn[0] = ASCII.STX; // Include the STX and ETX in the message
            abyReturn[abyReturn.Length - 1] = ASCII.ETX;

            byte dc, s, t, w, x, y, ar, @as, by;
            int j;
            bool tisPad = false;
            bool sisPad = false;

            for (int i = 0; i < nNumberOf3ByteSequences; i++)
            {
                // Only the last group can be short. nPad 2 means it holds one real byte, and nPad
                // 1 means it holds two.
                if (i == nNumberOf3ByteSequences - 1)
                {
                    if (nPad == 2) { sisPad = true; }
                    if (nPad > 0) { tisPad = true; }
                }

                j = i * 3;
                dc = abyData[j + nOffset];
                // Padded positions read as zero so the index never runs past nOffset+nLength.
                s = sisPad ? (byte)0 : abyData[j + 1 + nOffset];
                t = tisPad ? (byte)0 : abyData[j + 2 + nOffset];

                w = (byte)((dc & 0xfc) >> 2); // First 6 bits of first byte
                x = (byte)((dc & 0x3) << 4); // Last 2 bits of first byte
                ar = (byte)((s & 0xf0) >> 4); // First 4 bits of second byte
                ar = (byte)(ar + x);

                y = (byte)((s & 0xf) << 2); // Last 4 bits of second byte
                @as = (byte)((t & 0xc0) >> 6); // First 2 bits of third byte
                @as = (byte)(@as + y);
                by = (byte)(t & 0x3f); // Last 6 bits of third byte

                j = i * 4 + 1;
                abyReturn[j] = Base64Encode(w);
                abyReturn[j + 1] = Base64Encode(ar);
                if (sisPad)
                {
                    // 0x3d is '='; padded positions are written as '=' instead of an encoded
                    // symbol.
                    abyReturn[j + 2] = 0x3d;
                }
                else
                {
                    abyReturn[j + 2] = Base64Encode(@as);
                }
                if (tisPad)
                {
                    abyReturn[j + 3] = 0x3d;
                }
                else
                {
                    abyReturn[j + 3] = Base64Encode(by);
                }
            }

            return abyReturn;
        }

        /// <summary>
        /// Maps a 6-bit value (0..63) to its alphabet byte; any value of 63 or more falls through
        /// to '/'.
        /// </summary>
        private static byte Base64Encode(byte byData)
        {
            byte byReturn;

            if (byData < 26) // map to A-Z
            {
                byReturn = (byte)(byData + 65);
            }
            else if (byData < 52) // map to a-z
            {
                byReturn = (byte)(byData - 26 + 97);
            }
            else if (byData < 62) // map to 0-9
            {
                byReturn = (byte)(byData - 52 + 48);
            }
            else if (byData == 62) // I'm using this instead of the original "-"
            {
                byReturn = 0x2B;
            }
            else // I'm using this instead of the original "_"
            {
                byReturn = 0x2F;
            }

            return byReturn;
        }
    }
}
