/*
 * Runs an XBee radio over a serial port, turning application writes into XBee transmit frames and
 * incoming frames into data for one processor per sending device. Received serial bytes go to
 * XBeePacketManager, which raises ReceivedXBeeNodeData for each node message; the handler passes
 * the payload to the processor for the sender's address. The packet manager is also registered as
 * the IXBeeProtocolHandler service and as a destination of the processor manager. Outgoing data is
 * wrapped in XBeeTXPacket, XBeeATPacket or XBeeRemoteATPacket frames, limited to 100 payload
 * bytes, escaped and written through the base serial port.
 */
using ZENVAREL.Persistence;
using ZENVAREL.Protocols;
using ZENVAREL.SerialEngine.Sources;
using ZENVAREL.SerialEngine.Xbee;
using System;
using System.Collections.Generic;

namespace ZENVAREL.SerialEngine
{
    public class SharedXbeePort : SharedRS232Port, INetworkSource
    {
        /// <summary>
        /// Hides the base TypeId so this source saves and identifies itself under its own type.
        /// </summary>
        public new const string TypeId = "SharedXbeePort";

        readonly MultiDataProcessorManager<XBeeDeviceAddress> m_DataProcessor;
        readonly XBeePacketManager m_PacketManager;

        internal SharedXbeePort(ProtocolManager GlobalProtocolProvider)
            : base(
            SharedXbeePort.TypeId,
            GlobalProtocolProvider,
            Properties.Resources.DefaultXBeeSourceName,
            false)
        {
            m_DataProcessor = SetupDataProcessing(GlobalProtocolProvider);
            m_PacketManager = this.SetupPacketManager();
            
            // Must run after both fields are set, because it registers the packet manager with the
            // services and the processor manager.
            this.RegisterXBeeProtocol();
        }

        public SharedXbeePort(ProtocolManager GlobalProtocolProvider, int nSourceId)
            : base(
            SharedXbeePort.TypeId,
            GlobalProtocolProvider,
            Properties.Resources.DefaultXBeeSourceName,
            nSourceId,
            false)
        {
            m_DataProcessor = SetupDataProcessing(GlobalProtocolProvider);
            m_PacketManager = this.SetupPacketManager();

            this.RegisterXBeeProtocol();
        }

        protected override void Dispose(bool bDisposing)
        {
            m_DataProcessor.Dispose();
            base.Dispose(bDisposing);
        }

        private MultiDataProcessorManager<XBeeDeviceAddress> SetupDataProcessing(ProtocolManager GlobalProtocolProvider)
        {
            // The factory gives each device address an XBeeEndPoint tied to this source.
            return new MultiDataProcessorManager<XBeeDeviceAddress>(
                this,
                GlobalProtocolProvider,
                EqualityComparer<XBeeDeviceAddress>.Default,
                address => new XBeeEndPoint(address, this),
                false);
        }

        private XBeePacketManager SetupPacketManager()
        {
            XBeePacketManager Manager = new XBeePacketManager(this);
            // Every node message the manager decodes is routed to PacketManager_RXMessageReceived.
            Manager.ReceivedXBeeNodeData += PacketManager_RXMessageReceived;

            return Manager;
        }

        private void RegisterXBeeProtocol()
        {
            m_Services.AddService<IXBeeProtocolHandler>(m_PacketManager, false);
            m_DataProcessor.RegisterDestination<IXBeeProtocolHandler>(m_PacketManager, null);
        }

        #region XBee addressing and sending
        public XBeeDeviceAddress DefaultAddress
        {
            get { return m_DataProcessor.DefaultDestination; }
            // The setter ignores SetDefaultDestination's result and raises no events.
            set { m_DataProcessor.SetDefaultDestination(value); }
        }

        /// <summary>
        /// Retrieves the local XBee interface, allowing local device handling.
        /// </summary>
        public IXBeeProtocolHandler ProtocolHandler
        {
            get
            {
                return m_PacketManager;
            }
        }

        protected override IDataProcessorManager DataProcessorManager
        {
            get
            {
                return m_DataProcessor;
            }
        }

        public void SendPayload(XBeeDeviceAddress DeviceAddress, byte[] byPayload)
        {
            // The 100-byte limit keeps the frame's one-byte length field in range. The frame goes
            // to the given address and the default address is not changed.
            if (byPayload.Length > 100)
                throw new SerialConnectionException("Payload exceeds maximum size");

            XBeeTXPacket TxPacket = new XBeeTXPacket(DeviceAddress, byPayload);
            byte[] abyData = TxPacket.GetPacketData();
            base.Write(abyData, 0, abyData.Length);
        }

        public void SendLocalDeviceCommand(string sCommand, byte[] abyParameter, bool queued)
        {
            // The local command frame carries no device address.
            if (abyParameter.Length > 100)
                throw new SerialConnectionException(
                    String.Format(
                        Properties.Resources.Err_PayloadTooBig,
                        100,
                        abyParameter.Length));

            XBeeATPacket Packet = new XBeeATPacket(sCommand, abyParameter, queued);
            byte[] abyData = Packet.GetPacketData();
            base.Write(abyData, 0, abyData.Length);
        }

        public void SendRemoteDeviceCommand(
            XBeeDeviceAddress DestinationAddress,
            string sCommand,
            byte[] abyParameter, bool queued)
        {
            if (abyParameter.Length > 100)
                throw new SerialConnectionException(
                    String.Format(
                        Properties.Resources.Err_PayloadTooBig,
                        100,
                        abyParameter.Length));

            // The target becomes the default address, so later Write calls go to this device as
            // well.
            this.DefaultAddress = DestinationAddress;

            XBeeRemoteATPacket Packet = new XBeeRemoteATPacket(this.DefaultAddress,
                sCommand,
                abyParameter,
                queued);

            byte[] abyData = Packet.GetPacketData();
            base.Write(abyData, 0, abyData.Length);
        }

        public override void Write(byte[] abyData, int nOffset, int nCount)
        {
            // Sends to the default address. A payload over 100 bytes is rejected before any copy.
            if (nCount > 100)
                throw new SerialConnectionException(
                    String.Format(
                        Properties.Resources.Err_PayloadTooBig,
                        100,
                        nCount));

            byte[] abyPayload;
            // The caller's array is used as is when nCount covers it all; otherwise the slice is
            // copied. For example, a 10-byte array with offset 2 and count 4 gives a 4-byte
            // payload of elements 2 to 5.
            if (nCount == abyData.Length)
            {
                abyPayload = abyData;
            }
            else
            {
                abyPayload = new byte[nCount];
                Array.Copy(abyData, nOffset, abyPayload, 0, abyPayload.Length);
            }

            if (this.DefaultAddress == null)
                throw new SerialConnectionException("No destination address selected");

            XBeeTXPacket TxPacket = new XBeeTXPacket(this.DefaultAddress, abyPayload);
            byte[] abyPacket = TxPacket.GetPacketData();
            // base.Write sends the escaped frame bytes directly, skipping this method's framing.
            base.Write(abyPacket, 0, abyPacket.Length);
        }

        public IEndPointAddress CreateBroadcastEndPoint()
        {
            return XBeeDeviceAddress.CreateBroadcastAddress();
        }
        #endregion

        #region INetworkSource Members

        public IDataContext GetContext(IEndPointAddress Destination)
        {
            // Only XBee device addresses are accepted; the processor is fetched with GetProcessor,
            // as on receive, rather than looked up with a check for a missing entry.
            if(Destination == null) throw new ArgumentNullException("Destination");

            XBeeDeviceAddress ConvertedDestination = Destination as XBeeDeviceAddress;
            if (ConvertedDestination != null)
            {
                var Target = GetProcessor(ConvertedDestination).DataEndPoint;
                return new DataContext(Target, DataDestinations);
            }

            throw new InvalidDestinationException(Destination);
        }
        #endregion

        #region SerialSource Members
        
        protected override void DispatchReceivedData(byte[] abyData)
        {
            // Raw serial bytes are not processed directly; the packet manager buffers them until
            // whole frames arrive.
            m_PacketManager.AddToBuffer(abyData);
        }

        private void PacketManager_RXMessageReceived(object sender, ReceivedXBeeNodeDataEventArgs e)
        {
            // Frames with an empty payload are dropped before any processor is created.
            if (e.Packet.Data.Length == 0)
                    return;

            // Each sending device gets its own processor, chosen by the sender address in the
            // frame.
            GetProcessor(e.Packet.SenderAddress).Process(e.Packet.Data);
        }
        #endregion

        #region Private Members
        private DataProcessor GetProcessor(XBeeDeviceAddress Device)
        {
            // Checked here so both the receive path and GetContext fail the same way on a missing
            // address.
            if (Device == null)
                throw new ArgumentNullException("Device");

            return m_DataProcessor.GetProcessor(Device);
        }
        #endregion
    }
}
