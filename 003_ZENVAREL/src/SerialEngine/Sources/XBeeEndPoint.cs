/*
 * Represents one remote XBee device as a writable end point, sending payloads through a shared
 * port to that device's address.
 */
using System;
using ZENVAREL.Protocols;

namespace ZENVAREL.SerialEngine.Sources {

    /// <summary>
    /// Data end point for one remote XBee device, written through the SharedXbeePort.
    /// </summary>
    class XBeeEndPoint : IDataEndPoint, IEquatable<IDataEndPoint> {
        public bool Equals(IDataEndPoint Test)
        {
            return Equals(Test as XBeeEndPoint);
        }

        /// <summary>
        /// Two end points are equal when they share the same port and their remote addresses
        /// compare equal with ==; anything that is not an XBeeEndPoint is unequal.
        /// </summary>
        public bool Equals(XBeeEndPoint dc) {
            return dc != null &&
                dc.m_Port == this.m_Port &&
                dc.m_RemoteDeviceAddress == this.m_RemoteDeviceAddress;
        }

        /// <summary>
        /// Derived from the remote address alone; this is a property, not an override of
        /// GetHashCode.
        /// </summary>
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

        /// <summary>
        /// Null data is ignored; a payload over 100 bytes, for example 101, throws before anything
        /// is sent.
        /// </summary>
        public void Write(byte[] abyData) {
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
