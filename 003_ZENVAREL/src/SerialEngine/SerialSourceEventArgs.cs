/*
 * Event argument classes that carry the SerialSource an event concerns, with subclasses adding the
 * one changed value. The base stores the source at construction and exposes it read-only. Every
 * derived class passes its source to the base constructor and sets its own value there, so none of
 * these objects changes after it is built.
 */
using System;
using System.Net;

namespace ZENVAREL.SerialEngine
{
    public class SerialSourceEventArgs : EventArgs
    {
        /// <summary>
        /// Assigned only in the constructor, with no null check, so Source returns exactly what was
        /// passed, including null.
        /// </summary>
        private readonly SerialSource m_Source;

        public SerialSourceEventArgs(SerialSource theSource)
        {
            m_Source = theSource;
        }

        public SerialSource Source
        {
            get
            {
                return m_Source;
            }
        }
    }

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
        /// <summary>
        /// Unlike its siblings, this constructor takes the new name first and the source second.
        /// </summary>
        public DisplayNameChangedEventArgs(string strNewDisplayName, SerialSource theSource) : base(theSource)
        {
            NewDisplayName = strNewDisplayName;
        }

        public string NewDisplayName { get; private set; }
    }

    public class AddressableDestinationChanged : SerialSourceEventArgs
    {
        public AddressableDestinationChanged(SerialSource theSource, IPEndPoint NewDestination) : base(theSource)
        {
            Destination = NewDestination;
        }

        public IPEndPoint Destination { get; private set; }
    }

    public class TCPPortChanged : SerialSourceEventArgs
    {
        public TCPPortChanged(SerialSource src, int nPort) : base(src)
        {
            Port = nPort;
        }

        /// <summary>
        /// An int, while UDPPortChanged uses ushort, whose range is 0 to 65535.
        /// </summary>
        public int Port { get; }
    }

    public class UDPPortChanged : SerialSourceEventArgs
    {
        public UDPPortChanged(SerialSource theSource, ushort NewPort) : base(theSource)
        {
            Port = NewPort;
        }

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
}
