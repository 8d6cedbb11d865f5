/*
 * Bit flags for kinds of endpoint address, which can be combined.
 */
using System;
using ZENVAREL.SerialEngine;

namespace ZENVAREL
{
  namespace SerialEngine
  {
    namespace UI
    {
      namespace Editors
      {
        [Flags]
        public enum EndPointAddressTypes
        {
          None = 0x00,
          IPAddress = 0x01,
          DNS = 0x02,
          MulticastDNS = 0x04,
          /// <summary>
          /// Equals IPAddress | DNS, that is 1 + 2 = 3.
          /// </summary>
          IPAndDNS = 0x03,
          /// <summary>
          /// All three single flags: 1 + 2 + 4 = 7.
          /// </summary>
          All = 0x07
        }


      }
    }
  }
}
