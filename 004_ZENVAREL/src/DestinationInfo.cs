/*
 * Pairs a name with a collection of data connectors; ToString gives only the name, so text
 * formatting shows nothing of the connectors.
 */
using System.Collections.Generic;
using ZENVAREL.Protocols;

namespace ZENVAREL
{
  namespace SerialEngine
  {
    namespace UI
    {
      namespace Diagnostics
      {
        internal class DestinationInfo
        {
          public string Name { get; set; }
          public IEnumerable<IDataConnector> Destinations { get; set; }
          public override string ToString()
          {
            // Null if Name was never set.
            return Name;
          }
        }
      }
    }
  }
}
