using System;
using System.IO.Ports;
using System.Xml;
using System.Configuration;

namespace ZENVAREL.SerialEngine
{
    /// <summary>
    /// Captures the state of the configurable RS232 port attributes, offering persistence to an XML
    /// store and (for now) direct support for serial ports via <code>System.IO.Ports</code>.
    /// </summary>
    [Serializable]
    [SettingsSerializeAs(SettingsSerializeAs.Xml)]
    public class RS232PortConfiguration
    {
        #region Constructors and Destructor

        /// <summary>
        /// Basic constructor. Includes defaults.
        /// </summary>
        public RS232PortConfiguration ()
        {
            // The default is 9600 baud, 8 data bits, no parity, 1 stop bit and no handshake.
            BaudRate = 9600;
            DataBits = 8;
            Handshaking = Handshake.None;
            Parity = Parity.None;
            StopBits = StopBits.One;
            DisableDTR = false;
            DisableRTS = false;
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="template">
        /// The object to copy as a template for the constructed instance.
        /// </param>
        public RS232PortConfiguration (RS232PortConfiguration template)
        {
            CopyFrom (template);
        }

        /// <summary>
        /// Initializes configurable port properties from a (presumably open) serial port.
        /// </summary>
        /// <param name="Source">The source serial port.</param>
        public RS232PortConfiguration (SerialPort Source)
        {
            // Signals are recorded in inverted form: DisableDTR is true when DTR is off.
            BaudRate = Source.BaudRate;
            DataBits = Source.DataBits;
            Handshaking = Source.Handshake;
            Parity = Source.Parity;
            StopBits = Source.StopBits;
            DisableDTR = !Source.DtrEnable;
            // When the handshake mode drives RTS itself, the RtsEnable value does not reflect a
            // user choice, so RTS is never marked as disabled.
            if (Source.Handshake == Handshake.RequestToSend || Source.Handshake == Handshake.RequestToSendXOnXOff)
            {
                DisableRTS = false;
            }
            else
            {
                DisableRTS = !Source.RtsEnable;
            }
        }

        /// <summary>
        /// Initializes a RS232PortConfiguration object from an XML data store.
        /// </summary>
        /// <param name="xnConfiguration">
        /// The node containing the settings for the port configuration.
        /// </param>
        public RS232PortConfiguration (XmlNode xnConfiguration)
        {
            // baud-rate is the only required element. If it is missing, a null reference is thrown
            // here. The other settings fall back to the same defaults as the basic constructor.
            BaudRate = XmlConvert.ToInt32(xnConfiguration.SelectSingleNode("baud-rate/text()").Value);

            var xnData = xnConfiguration.SelectSingleNode("data-bits/text()");
            if (xnData?.Value != null)
                DataBits = XmlConvert.ToInt32(xnData.Value);
            else
                DataBits = 8;

            xnData = xnConfiguration.SelectSingleNode("handshaking/text()");

            // An unknown enum name in handshaking, parity or stop-bits silently falls back to the
            // default instead of throwing.
            if (xnData != null && Enum.TryParse(xnData.Value, out Handshake hshake))
            {
                Handshaking = hshake;
            }
            else
            {
                Handshaking = Handshake.None;
            }

            xnData = xnConfiguration.SelectSingleNode("parity/text()");
            if (xnData != null && Enum.TryParse(xnData.Value, out Parity pty))
            {
                Parity = pty;
            }
            else
            {
                Parity = Parity.None;
            }

            var sBits = xnConfiguration.SelectSingleNode("stop-bits/text()");
            if (sBits != null && Enum.TryParse(sBits.Value, out StopBits sbits))
            {
                StopBits = sbits;
            }
            else
            {
                StopBits = StopBits.One;
            }

            xnData = xnConfiguration.SelectSingleNode("disable-dtr/text()");
            if (xnData != null)
            {
                DisableDTR = XmlConvert.ToBoolean(xnData.Value);
            }
            else
            {
                DisableDTR = false;
            }

            xnData = xnConfiguration.SelectSingleNode("disable-rts/text()");
            // disable-rts defaults to false.
            DisableRTS = xnData != null && XmlConvert.ToBoolean(xnData.Value);

            xnData = xnConfiguration.SelectSingleNode("reset-toggles-dtr/text()");
            // A missing reset-toggles element defaults to true. This keeps configurations saved
            // before these elements existed behaving as they did.
            ResetTogglesDTR = (xnData == null) || XmlConvert.ToBoolean (xnData.Value);

            xnData = xnConfiguration.SelectSingleNode ("reset-toggles-rts/text()");
            ResetTogglesRTS = (xnData == null) || XmlConvert.ToBoolean (xnData.Value);
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Saves the non-transient port configuration values to the named output XML writer. 
        /// </summary>
        /// <param name="xwOut">The writer representing the output stream.</param>
        public void Save (XmlWriter xwOut)
        {
            // Element names and value formats must match the XmlNode constructor, so that a saved
            // configuration round-trips.
            xwOut.WriteElementString ("baud-rate", XmlConvert.ToString (BaudRate));
            xwOut.WriteElementString ("data-bits", XmlConvert.ToString (DataBits));
            xwOut.WriteElementString ("handshaking", Handshaking.ToString ());
            xwOut.WriteElementString ("parity", Parity.ToString ());
            xwOut.WriteElementString ("stop-bits", StopBits.ToString ());
            xwOut.WriteElementString ("disable-dtr", XmlConvert.ToString (DisableDTR));
            xwOut.WriteElementString ("disable-rts", XmlConvert.ToString (DisableRTS));

            xwOut.WriteElementString ("reset-toggles-dtr", XmlConvert.ToString (ResetTogglesDTR));
            xwOut.WriteElementString ("reset-toggles-rts", XmlConvert.ToString (ResetTogglesRTS));
        }

        /// <summary>
        /// Initializes the properties of this object to those of a given RS232PortConfiguration object.
        /// </summary>
        /// <param name="Source">The RS232PortConfiguration object to copy properties from.</param>
        public void CopyFrom (RS232PortConfiguration Source)
        {
            // This is a field-by-field copy. When properties are added, they must be added here as
            // well, or copies will silently lose them.
            BaudRate = Source.BaudRate;
            DataBits = Source.DataBits;
            Handshaking = Source.Handshaking;
            Parity = Source.Parity;
            StopBits = Source.StopBits;
            DisableDTR = Source.DisableDTR;
            DisableRTS = Source.DisableRTS;

            ResetTogglesRTS = Source.ResetTogglesRTS;
            ResetTogglesDTR = Source.ResetTogglesDTR;
        }
        #endregion

        #region Serial Port Configuration

        /// <summary>
        /// Specifies the <code>System.IO.Ports.SerialPort.BaudRate</code> for the serial port.
        /// </summary>
        public int BaudRate { get; set; }

        /// <summary>
        /// Specifies the <code>System.IO.Ports.SerialPort.DataBits</code> for the serial
        /// port.
        /// </summary>
        public int DataBits { get; set; }

        /// <summary>
        /// Specifies the <code>System.IO.Ports.SerialPort.Handshake</code> for the serial
        /// port.
        /// </summary>
        public Handshake Handshaking { get; set; }

        /// <summary>
        /// Specifies the <code>System.IO.Ports.SerialPort.Parity</code> for the serial port.
        /// </summary>
        public Parity Parity { get; set; }

        /// <summary>
        /// Specifies the <code>System.IO.Ports.SerialPort.StopBits</code> for the serial port.
        /// </summary>
        public StopBits StopBits { get; set; }

        /// <summary>
        /// Disables modification of the serial port's DTR signal.
        /// </summary>
        public bool DisableDTR { get; set; }

        /// <summary>
        /// Disables modification of the serial port's RTS signal.
        /// </summary>
        public bool DisableRTS { get; set; }

        // by default, keep the previous behavior of toggling the serial port lines at startup.
        public bool ResetTogglesDTR { get; set; } = true;

        /// <summary>
        /// Defaults to true, like ResetTogglesDTR, for the same reason.
        /// </summary>
        public bool ResetTogglesRTS { get; set; } = true;

        #endregion
    }
}
