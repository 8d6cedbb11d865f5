/*
 * Turns text into a single byte block for the IMessage interface. The constructor takes one of two
 * paths: with escapes off the string is ASCII-encoded directly, and with escapes on ProcessEscapes
 * walks it character by character. Both paths append CR and then LF after the text when asked. The
 * resulting array does not change for the life of the message. GetBlockIterator yields that one
 * array, and IsEmpty reports whether it has no bytes.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace ZENVAREL.Protocols
{
    /// <summary>
    /// A text message sent to a human-friendly interface. Escape Processing is performed before converting to a byte
    /// array.
    /// </summary>
    public class ASCIIMessage : IMessage
    {
        // STATE 
        private readonly byte[] m_abyMessage;

        /// <summary>
        /// Builds a message from text, optionally processing escapes and appending line endings
        /// </summary>
        /// <param name="strMessage"></param>
        /// <param name="bProcessEscapes"></param>
        /// <param name="bAppendCR"></param>
        /// <param name="bAppendLF"></param>
        public ASCIIMessage(string strMessage, bool bProcessEscapes, bool bAppendCR, bool bAppendLF)
        {
            if (bProcessEscapes)
            {
                m_abyMessage = ProcessEscapes(strMessage, bAppendCR, bAppendLF);
            } else
            {
                // The array is sized up front as the encoded text length plus one byte for each
                // requested line ending. For example, "OK" with both endings gives 2 + 1 + 1 = 4
                // bytes.
                int iByteCount = Encoding.ASCII.GetByteCount(strMessage);
                if (bAppendCR) iByteCount++;
                if (bAppendLF) iByteCount++;

                m_abyMessage = new byte[iByteCount];
                int iCount = Encoding.ASCII.GetBytes(strMessage, 0, strMessage.Length, m_abyMessage, 0);
                // iCount holds how many text bytes GetBytes wrote, so CR goes directly after the
                // text and LF after CR. The assert then checks that every slot was filled.
                if (bAppendCR && iCount < m_abyMessage.Length) m_abyMessage[iCount++] = (byte)'\r';
                if (bAppendLF && iCount < m_abyMessage.Length) m_abyMessage[iCount++] = (byte)'\n';
                System.Diagnostics.Debug.Assert(iCount == iByteCount);
            }
        }

        public IEnumerable<byte[]> GetBlockIterator()
        {
            yield return m_abyMessage;
        }

        public bool IsEmpty
        {
            get
            {
                return m_abyMessage == null || m_abyMessage.Length == 0;
            }
        }

        protected byte[] ProcessEscapes(string strText, bool bAppendCR, bool bAppendLF)
        {
            // Null or empty text with no line endings yields an empty array; with a line ending
            // requested it falls through to the loop as empty text.
            if (string.IsNullOrEmpty(strText))
            {
                if (!bAppendCR && !bAppendLF)
                {
                    return new byte[0];
                }
                strText = string.Empty;
            }

            // Parse the text string for control characters
            bool bProcessingEscapedCharacter = false;
            bool bHexCharacter = false, bHexCharacter2 = false;
            int iHex = 0;

            // A capacity of text length plus two is always enough. Each plain character yields one
            // byte, a two-character escape at most two, and a four-character hex escape one, plus
            // up to two line endings.
            List<byte> liMessage = new List<byte>(strText.Length + 2);
            foreach (char ch in strText)
            {
                if (bProcessingEscapedCharacter)
                {
                    //NOTE: Treat unknown escaped sequences as literals...
                    //      i.e. \k -> \k rather than -> k
                    bProcessingEscapedCharacter = false;
                    switch (ch)
                    {
                        case 'n':
                            liMessage.Add((byte)'\n');
                            break;

                        case 'r':
                            liMessage.Add((byte)'\r');
                            break;

                        case 't':
                            liMessage.Add((byte)'\t');
                            break;

                        // Starts a hex escape: the next two characters are taken as hex digits
                        // whatever they are, even a backslash.
                        case 'x':
                            bHexCharacter = true;
                            iHex = 0;
                            break;

                        case '\\':
                            liMessage.Add((byte)'\\');
                            break;

                        default:
                            liMessage.Add((byte)'\\');
                            liMessage.Add((byte)ch);
                            break;
                    }
                }
                else if (bHexCharacter)
                {
                    int iDigit;
                    // A character that is not a hex digit makes TryParse fail and leave iDigit at
                    // 0, so it counts as zero. For example, in \x4A the '4' gives iHex = 16 * 4 =
                    // 64.
                    int.TryParse(ch.ToString(), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out iDigit);
                    iHex = 16 * iDigit;
                    bHexCharacter = false;
                    bHexCharacter2 = true;
                }
                else if (bHexCharacter2)
                {
                    int iDigit;
                    int.TryParse(ch.ToString(), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out iDigit);
                    // Continuing the example, 'A' adds 10, so iHex = 74 and byte 0x4A is emitted;
                    // the mask keeps the value in byte range.
                    iHex += iDigit;
                    liMessage.Add((byte)(iHex & 0xff));
                    bHexCharacter2 = false;
                }
                else if (ch == '\\')
                {
                    bProcessingEscapedCharacter = true;
                    continue;
                }
                else
                {
                    liMessage.Add((byte)ch);
                }
            }

            // Line endings are added after all escapes are processed, so they are never treated as
            // escapes themselves.
            if (bAppendCR) liMessage.Add((byte)'\r');
            if (bAppendLF) liMessage.Add((byte)'\n');

            return liMessage.ToArray();
        }
    }
}
