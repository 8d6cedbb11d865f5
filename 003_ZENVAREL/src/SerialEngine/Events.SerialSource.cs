using System;
using System.ComponentModel.Design;
using System.Net;
using ZENVAREL.Protocols;

namespace ZENVAREL.SerialEngine
{
    #region Other Events


    /// <summary>
    /// IsConnected and ConnectionState are read from the source each time, so they show its current
    /// state, not the state when the event was raised.
    /// </summary>
    public class ConnectionStateChanged : EventArgs
    {
        public ConnectionStateChanged(SerialSource src)
        {
            Source = src ?? throw new ArgumentNullException(nameof(src));
        }

        public SerialSource Source { get; private set; }

        public bool IsConnected => Source.IsConnected;

        public ConnectionState ConnectionState => Source.ConnectionState;
    }
    #endregion

    #region SerialSourceEventArgs Derived Calsses

    public class AutoConnectChangedEventArgs : SerialSourceEventArgs
    {
        public AutoConnectChangedEventArgs(SerialSource theSource, bool bAutoConnectEnabled) : base(theSource)
        {
            AutoConnectEnabled = bAutoConnectEnabled;
        }

        public bool AutoConnectEnabled { get; private set; }
    }

    public class DisplayNameChangedEventArgs : SerialSourceEventArgs
    {
        public DisplayNameChangedEventArgs(string strNewDisplayName, SerialSource theSource) : base(theSource)
        {
            NewDisplayName = strNewDisplayName;
        }

        /// <summary>
        /// May be null; the constructor does not check it.
        /// </summary>
        public string NewDisplayName { get; private set; }
    }

    public class AddressableDestinationChanged : SerialSourceEventArgs
    {
        public AddressableDestinationChanged(SerialSource theSource, IPEndPoint NewDestination) : base(theSource)
        {
            Destination = NewDestination;
        }

        /// <summary>
        /// May be null; the constructor does not check it.
        /// </summary>
        public IPEndPoint Destination { get; private set; }
    }

    public class TCPPortChanged : SerialSourceEventArgs
    {
        public TCPPortChanged(SerialSource src, int nPort) : base(src)
        {
            Port = nPort;
        }

        /// <summary>
        /// Stored as an int with no range check, unlike the ushort UDP port.
        /// </summary>
        public int Port { get; }
    }

    public class UDPPortChanged : SerialSourceEventArgs
    {
        public UDPPortChanged(SerialSource theSource, ushort NewPort) : base(theSource)
        {
            Port = NewPort;
        }

        /// <summary>
        /// ushort limits this to the valid UDP port range of 0 to 65535.
        /// </summary>
        public ushort Port { get; private set; }
    }

    public class RS232PortNameChangedEventArgs : SerialSourceEventArgs
    {
        public RS232PortNameChangedEventArgs(SerialSource theSource, RS232PortName NewPortName) : base(theSource)
        {
            this.NewPortName = NewPortName;
        }

        public RS232PortName NewPortName { get; private set; }
    }

    public class RS232BaudRateChangedEventArgs : SerialSourceEventArgs
    {
        public RS232BaudRateChangedEventArgs(SerialSource theSource, int nNewBaudRate) : base(theSource)
        {
            NewBaudRate = nNewBaudRate;
        }

        public int NewBaudRate { get; private set; }
    }

    #endregion
}
