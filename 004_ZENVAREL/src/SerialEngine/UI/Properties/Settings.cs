using System.Collections.Specialized;

namespace ZENVAREL.SerialEngine.UI.Properties
{
    /// <summary>
    /// The baud rates the windows part offers.
    /// </summary>
    internal sealed class Settings
    {
        public static Settings Default { get; } = new Settings();

        public StringCollection RS232BaudRates { get; } = new StringCollection
        {
            "300", "1200", "2400", "4800", "9600", "14400", "19200", "38400", "57600", "115200", "230400", "460800", "921600"
        };

        /// <summary>
        /// The rates an XBee series 2 radio supports (BD 0 to 7).
        /// </summary>
        public StringCollection XBeeS2BaudRates { get; } = new StringCollection
        {
            "1200", "2400", "4800", "9600", "19200", "38400", "57600", "115200"
        };
    }
}
