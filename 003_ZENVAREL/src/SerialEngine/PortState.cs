using System;

namespace ZENVAREL.SerialEngine
{
    /// <summary>
    /// A snapshot of one discovered port from the WMI query; PortName is required.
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
