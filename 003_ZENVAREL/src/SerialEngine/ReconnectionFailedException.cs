/*
 * Reports serial sources that could not be reconnected, building its message from their display
 * names and port names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Permissions;
using System.Text;

namespace ZENVAREL.SerialEngine
{
    [Serializable]
    public class ReconnectionFailedException : ApplicationException
    {
        public List<SerialSource> Sources { get; }

        public ReconnectionFailedException()
            : base()
        {
        }

        public ReconnectionFailedException(List<SerialSource> failedReconnect)
            : base()
        {
            this.Sources = failedReconnect;
        }

        public override string Message
        {
            get
            {
                // Without a source list, as with the parameterless constructor, the standard
                // exception message is used.
                if (this.Sources == null)
                {
                    return base.Message;
                }
                if (this.Sources.Count == 1)
                {
                    // One source gives a message such as "Couldn't reconnect Meter (COM3)".
                    return "Couldn't reconnect " + this.Sources[0].DisplayName + " (" + this.Sources[0].PortDisplayName + ")";
                }
                // Two or more sources are joined with commas, giving "Couldn't reconnect: A
                // (COM1), B (COM2)"; an empty list yields just the prefix.
                StringBuilder sb = new StringBuilder();
                bool bFirst = true;
                sb.Append("Couldn't reconnect: ");
                foreach (SerialSource src in this.Sources)
                {
                    if (!bFirst) { sb.Append(", "); }
                    sb.Append(src.DisplayName + " (" + src.PortDisplayName + ")");
                    bFirst = false;
                }
                return sb.ToString();
            }
        }
    }
}
