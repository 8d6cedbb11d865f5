using System.IO.Ports;
using System.Threading;

namespace ZENVAREL.SerialEngine.Sources {

    /// <summary>
    /// A serial port that is a bit more capable of supporting the funky reset
    /// circuitry that must support both XBee and raw serial connections to devices.
    /// </summary>
	class COMPort : SerialPort, ISerialPort {

        private bool m_bResetTogglesDTR = true;
        private bool m_bResetTogglesRTS = true;

        /// <summary>
        /// Whether this port's DTR pin should be toggled to trigger target device reset
        /// </summary>
        public bool ResetTogglesDTR {
            get { return m_bResetTogglesDTR; }
            set { m_bResetTogglesDTR = value; }
        }

        /// <summary>
        /// Whether this port's RTS pin should be toggled to trigger target device reset
        /// </summary>
        public bool ResetTogglesRTS {
            get { return m_bResetTogglesRTS; }
            set { m_bResetTogglesRTS = value; }
        }

        /// <summary>
        /// Whether this port is capable of resetting an external device
        /// </summary>
        public bool CanResetDevice {
            // Reset needs an open port and at least one line chosen to toggle.
            get { return IsOpen && (m_bResetTogglesDTR || m_bResetTogglesRTS); }
        }

        #region ISerialPort Members
  
        public void ApplyConfiguration(RS232PortConfiguration cfg) {
            BaudRate = cfg.BaudRate;
            DataBits = cfg.DataBits;
            Handshake = cfg.Handshaking;
            Parity = cfg.Parity;
            StopBits = cfg.StopBits;
            // These are the resting line levels. A reset pulse inverts them and then restores
            // them.
            DtrEnable = ! cfg.DisableDTR;
            RtsEnable = ! cfg.DisableRTS;
            m_bResetTogglesDTR = cfg.ResetTogglesDTR;
            m_bResetTogglesRTS = cfg.ResetTogglesRTS;
        }

        public void ResetDevice() {
            if (CanResetDevice) {
                // Each selected line is inverted, held for 60 ms, then inverted back, so it ends
                // at the level it started at.
                ToggleResetPins();
                Thread.Sleep(60);
                ToggleResetPins();
            }
        }

        private void ToggleResetPins() {
       	    if (m_bResetTogglesDTR) {
                DtrEnable = ! DtrEnable;
            }
	        if (m_bResetTogglesRTS) {
                RtsEnable = ! RtsEnable;
            }
	    }
        #endregion

        #region Inherits from SerialPort...
        System.IO.Stream ISerialPort.BaseStream {
            get { return base.BaseStream; }
        }

        int ISerialPort.BaudRate {
            get { return base.BaudRate; }
            set { base.BaudRate = value; }
        }

        bool ISerialPort.IsOpen {
            get { return base.IsOpen; }
        }

        void ISerialPort.Open() {
            base.Open();
        }

        void ISerialPort.Close() {
            base.Close();
        }

        void ISerialPort.Write(byte[] abyBuffer, int nOffset, int nCount) {
            base.Write(abyBuffer, nOffset, nCount);
        }
        #endregion
    }
}
