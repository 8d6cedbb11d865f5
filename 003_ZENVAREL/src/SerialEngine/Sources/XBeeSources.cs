#pragma warning disable 1591 // disable missing xml comments warnings

using System;
using System.IO;
using System.IO.Ports;
using System.Threading;
using ZENVAREL.Protocols;
using NLog;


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


    /// <summary>
    /// Should be private to XBeeDataSource, but is exposed to permit testing.
    /// </summary>
    class XBeeEndPoint : IDataEndPoint, IEquatable<IDataEndPoint> {
        public bool Equals(IDataEndPoint Test)
        {
            // Any IDataEndPoint that is not an XBeeEndPoint compares unequal.
            return Equals(Test as XBeeEndPoint);
        }

        public bool Equals(XBeeEndPoint dc) {
            return dc != null &&
                dc.m_Port == this.m_Port &&
                dc.m_RemoteDeviceAddress == this.m_RemoteDeviceAddress;
        }

        public int HashCode{ get { return m_RemoteDeviceAddress.GetHashCode(); }}

        public XBeeEndPoint(ZENVAREL.SerialEngine.Xbee.XBeeDeviceAddress RemoteDeviceAddress, SharedXbeePort Port) {
            if (Port == null) throw new ArgumentNullException("Port");
            if (RemoteDeviceAddress == null) throw new ArgumentNullException("RemoteDeviceAddress");
            m_Port = Port;
            m_RemoteDeviceAddress = RemoteDeviceAddress;
        }

        public string DisplayName { get { return m_Port.DisplayName; } }

        public bool Writeable { get { return m_Port.IsConnected; } }

        public IEndPointAddress Address { get { return m_RemoteDeviceAddress; } }

        public void Write(byte[] abyData) {
            // A null payload is ignored. A payload over 100 bytes throws before anything is sent.
            if (abyData != null) {
                if (abyData.Length > 100) {
                    throw new SerialConnectionException(string.Format(Properties.Resources.Err_PayloadTooBig,
                        100, abyData.Length));
                }
                m_Port.SendPayload(m_RemoteDeviceAddress, abyData);
            }
        }

        private readonly SharedXbeePort m_Port;
        private readonly ZENVAREL.SerialEngine.Xbee.XBeeDeviceAddress m_RemoteDeviceAddress;
    }
}
