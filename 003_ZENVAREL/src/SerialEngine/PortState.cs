using System;

namespace ZENVAREL.SerialEngine
{
    /// <summary>
    /// A port the port manager knows of, present or not, with the description and device id
    /// found for it (by the WMI query on Windows); PortName is required.
    /// </summary>
    class PortState
    {
        public string PortName { get; private set; }
        public PortState(string strPortName, bool bPresent)
        {
            this.PortName = strPortName ?? throw new ArgumentNullException(nameof(strPortName));
            this.Present = bPresent;
        }

        public bool Present { get; set; }
        public string DeviceDescription { get; set; }
        public string DeviceId { get; set; }
    }
}
