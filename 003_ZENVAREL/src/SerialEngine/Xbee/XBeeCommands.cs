using System.Collections.Generic;
using System.Text;

namespace ZENVAREL.SerialEngine.Xbee
{
    public static class XBeeCommands
    {
        /// <summary>
        /// The two ASCII bytes of an AT command, "ND" gives 4E 44.
        /// </summary>
        public static IEnumerable<byte> GetCommandBytes(string strCommand)
        {
            return Encoding.ASCII.GetBytes(strCommand);
        }
    }
}
