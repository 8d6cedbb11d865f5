/*
 * Pairs a port name with whether the port is present, built from a default name, a given name, or
 * a PortState snapshot.
 */
using System;

namespace ZENVAREL.SerialEngine
{
    public class RS232PortInfo
    {
        internal RS232PortInfo() 
        { 
            Name = new RS232PortName();
            Present = true;
        }

        internal RS232PortInfo(RS232PortName n, bool bPresent)
        {
            this.Name = n ?? throw new ArgumentNullException(nameof(n));
            this.Present = bPresent;
        }

        internal RS232PortInfo(PortState ps)
        {
            // Copies the name, description and device id from the snapshot into the name object.
            this.Name = new RS232PortName(ps.PortName, ps.DeviceDescription, ps.DeviceId);
            this.Present = ps.Present;
        }

        public RS232PortName Name { get; }

        public bool Present { get; }
    }
}
