#pragma warning disable 1591 // disable missing xml comments warnings

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ZENVAREL.SerialEngine.Sources.Xbee;
using NLog;

namespace ZENVAREL.SerialEngine.Xbee
{
    /// <summary>
    /// Turns the raw byte stream from the shared port into checked API frames, dispatches them by
    /// frame type, keeps per-frame statistics and an address book of nodes seen. Every piece of
    /// mutable state is guarded by m_oLock.
    /// </summary>
    internal class XBeePacketManager : IXBeeProtocolHandler
    {
        /// <summary>
        /// Initialize a new instance of the XBeePacketManager class.
        /// </summary>
        /// <param name="Source">The SharedXbeePort instance that sits on top of this.</param>
        public XBeePacketManager(SharedXbeePort Source)
        {
            if (Source == null) throw new ArgumentNullException("Source");
            m_Source = Source;
        }

        private const string DebugTraceContext = "XBee";

        /// <summary>
        /// Performs a node discovery and will raise an event with updated node information (strings that identify the device)
        /// </summary>
        public void BeginNodeDiscovery()
        {
            // The initiated event fires before the address book is cleared and the ND command is
            // sent, so listeners can reset their own lists before any discovered node arrives.
            RaiseNodeDiscoveryInitiated();
            lock (m_oLock)
            {
                // Clearing the book means every node that answers this discovery raises NewDevice
                // again, even if it was known before. The first answer is then tagged as the
                // command master.
                m_XbeeDevices.Clear(); // clear all addresses before discovery
            }
            m_Source.SendLocalDeviceCommand("ND", new byte[] { }, false);
        }

        /// <summary>
        /// Queries the serial number of the module, the result is returned via event.
        /// </summary>
        public void QuerySerialNumber()
        {
            m_Source.SendLocalDeviceCommand("SL", new byte[] { }, false);
        }

        /// <summary>
        /// Queries the NI of the module, the result is returned via event.
        /// </summary>
        public void QueryNodeIdentification()
        {
            m_Source.SendLocalDeviceCommand("NI", new byte[] { }, false);
        }

        /// <summary>
        /// Queries the operating PAN ID of the module, the result is returned via event.
        /// </summary>
        public void QueryOperatingPanId()
        {
            m_Source.SendLocalDeviceCommand("OP", new byte[] { }, false);
        }

        /// <summary>
        /// Sets the modules PAN ID to the specified value.
        /// If the module is already configured with this PAN ID it resets the module, 
        /// which breaks connections if the module is an end device.  Therefore you 
        /// should check its current PAN id with QueryOperatingPanId() first
        /// </summary>
        /// <param name="uNewPanId"></param>
        public void SetPanId(ushort uNewPanId)
        {
            // The module expects the PAN ID most significant byte first. BitConverter gives
            // machine order, so the bytes are reversed, e.g. 0x1234 becomes { 0x12, 0x34 } on a
            // little-endian machine.
            byte[] idBytes = BitConverter.GetBytes(uNewPanId).Reverse().ToArray();
            m_Source.SendLocalDeviceCommand("ID", idBytes, false);
            // WR follows ID so the new PAN ID is written to the module's non-volatile memory and
            // not only applied to the running module.
            m_Source.SendLocalDeviceCommand("WR", new byte[] { }, false);
        }

        /// <summary>
        /// The XBee device that is directly connected to the computer
        /// </summary>
        public XBeeDeviceAddress DefaultEndPoint
        {
            get { return m_Source.DefaultAddress; }
        }

        /// <summary>
        /// Raised when we get a response from SL - serial number query.
        /// </summary>
        public event EventHandler<SerialNumberEventArgs> SerialNumberReceived;
        private void RaiseNewSerialNumberReceived(Packets.SerialNumber sn)
        {
            EventHelper.Dispatch(SerialNumberReceived, this, () => new SerialNumberEventArgs(sn));
        }

        /// <summary>
        /// Raised when we get a response from NI - node identification query.
        /// </summary>
        public event EventHandler<NodeIdentificationEventArgs> NodeIdentificationReceived;
        private void RaiseNewNodeIdentificationReceived(string strNodeIdentification)
        {
            EventHelper.Dispatch(NodeIdentificationReceived, this, () => new NodeIdentificationEventArgs(strNodeIdentification));
        }

        /// <summary>
        /// Raised when we get a response from OP - operating pan id.
        /// </summary>
        public event EventHandler<PanIdEventArgs> OperatingPanIdReceived;
        private void RaiseOperatingPanIdReceived(ulong uPanId)
        {
            EventHelper.Dispatch(OperatingPanIdReceived, this, () => new PanIdEventArgs(uPanId));
        }

        /// <summary>
        /// Raised when we get a response from a node discovery
        /// </summary>
        public event EventHandler<XBeeDeviceArgs> NewDevice;
        private void RaiseNewAddress(XBeeDevice Device)
        {
            EventHelper.Dispatch(NewDevice, this, () => new XBeeDeviceArgs(Device));
        }

        /// <summary>
        /// Raised when a node discovery starts (before any discovered nodes are raised).
        /// </summary>
        public event EventHandler<NodeDiscoveryInitiatedArgs> NodeDiscoveryInitiated;
        private void RaiseNodeDiscoveryInitiated()
        {
            EventHelper.Dispatch(NodeDiscoveryInitiated, this, () => new NodeDiscoveryInitiatedArgs());
        }

        /// <summary>
        /// Raised when a response packet is received
        /// </summary>
        public event EventHandler<ReceivedXBeeNodeDataEventArgs> ReceivedXBeeNodeData;
        private void RaiseReceivedXBeeNodeData(ReceivedDeviceDataPacket NewPacket)
        {
            EventHelper.Dispatch(ReceivedXBeeNodeData, this, () => new ReceivedXBeeNodeDataEventArgs(NewPacket));
        }

        /// <summary>
        /// Raised when a transmit status response is received
        /// </summary>
        public event EventHandler<ReceivedTransmitStatusEventArgs> TransmitStatusMessageReceived;
        private void RaiseTransmitStatusMessageReceived(ReceivedTransmitStatusPacket NewPacket)
        {
            EventHelper.Dispatch(TransmitStatusMessageReceived, this, () => new ReceivedTransmitStatusEventArgs(NewPacket));
        }
        
        /// <summary>
        /// Raised when a remote command response packet is received
        /// </summary>
        public event EventHandler<ReceivedRemoteCommandResponseEventArgs> RemoteCommandResponseMessageReceived;
        private void RaiseRemoteCommandResponseMessageReceived(ReceivedRemoteCommandResponsePacket NewPacket)
        {
            EventHelper.Dispatch(RemoteCommandResponseMessageReceived, this, () => new ReceivedRemoteCommandResponseEventArgs(NewPacket));
        }
      
        /// <summary>
        /// Raised when an AT response packet is received
        /// </summary>
        public event EventHandler<ReceivedATResponseEventArgs> ATRMessageReceived;
        private void RaiseATResponseMessageReceived(ReceivedATResponsePacket NewPacket)
        {
            EventHelper.Dispatch(ATRMessageReceived, this, () => new ReceivedATResponseEventArgs(NewPacket));
        }


        /// <summary>
        /// Raised when a modem status of reset is received
        /// </summary>
        public event EventHandler NodeReset;
        private void RaiseNodeReset()
        {
            EventHelper.Dispatch(NodeReset, this, () => new EventArgs());
        }

        /// <summary>
        /// Retrieves an enumerator for a snapshot collection of device addresses
        /// </summary>
        public IEnumerable<XBeeDevice> XbeeAddresses {
            // Returns a copy taken under the lock, so callers can enumerate it freely while frames
            // keep adding devices.
            get {
                lock (m_oLock) {
                    return new List<XBeeDevice>(m_XbeeDevices.Values);
                }
            }
        }

        /// <summary>
        /// Obtains a copy of the packet stats class.
        /// </summary>
        /// <returns></returns>
        public Stats GetStatsSnapshot() {
            lock (m_oLock) {
                // Copies the counters under the lock so the snapshot is consistent and does not
                // change afterwards.
                return new Stats(m_Stats);
            }
        }

        #region Packet Submission/Decoding
        /// <summary>
        /// Adds bytes to the packet buffer.
        /// </summary>
        /// <param name="buffer">The buffer to add to internal buffer.</param>
        public void AddToBuffer(byte[] buffer) {

            // Completed frames are collected here and processed only after the lock is released.
            // Handlers and event subscribers therefore never run inside the byte-scanning lock.
            List<byte[]> packets = new List<byte[]>();

            lock (m_oLock) {
                // Get the packet buffer, detecting & grabbing any complete packets in the stream
                // while scanning (since the whole buffer may not have been used)
                foreach (byte b in buffer) {
                    // 0x7D is never stored. It only marks that the following byte was escaped, so
                    // 7D 5E decodes to 7E and 7D 5D decodes to 7D.
                    if (b == EscapeControlCharacter) {
                        m_bUnescapeNext = true;
                        continue;
                    }
                    // A raw 0x7E always starts a new frame and throws away any partial one. Every
                    // start byte counts as a received packet, whether or not the frame later
                    // validates.
                    if (b == 0x7E) {
                        ResetPacketBuffer();
                        m_abyBuffer[m_nNextByte++] = b;
                        ++m_Stats.PacketsReceived;
                        continue;
                    }
                    // After an overflow, all bytes are dropped until the next 0x7E, so an
                    // oversized frame is skipped as a whole.
                    if (m_bOverflow) {
                        continue;
                    }

                    byte decoded = b;
                    if (m_bUnescapeNext) {
                        m_bUnescapeNext = false;
                        decoded = (byte)(b ^ EscapePattern);
                    }

                    m_abyBuffer[m_nNextByte++] = decoded;
                    // The overflow check comes after the store, so the last slot of the buffer is
                    // still written.
                    m_bOverflow = (m_nNextByte >= m_abyBuffer.Length);

                    // Record the overflow condition if we get one
                    if (m_bOverflow) {
                        ++m_Stats.PacketOverflowErrors;
                    }

                    /* If we haven't overflowed and we've got at least one byte of payload data */
                    if (!m_bOverflow && m_nNextByte > 3) {
                        m_byRunningChecksum += decoded;
                        int len = (m_abyBuffer[1] << 8) | (m_abyBuffer[2]); // This length
                        // The frame is complete at start byte + 2 length bytes + len data bytes +
                        // 1 checksum byte. For example, len 5 is complete when 9 bytes are
                        // buffered.
                        if ((len + 1 + 2 + 1) == m_nNextByte) { // Reached end of frame, verify checksum

                            // The sum of the frame data plus the checksum byte, kept to 8 bits,
                            // must equal 0xFF. For example, data 0x10 0x20 needs checksum 0xCF.
                            if (m_byRunningChecksum == 0xff) {
                                ++m_Stats.ValidPacketsReceived;
                                // Only the frame data is kept: the start byte, length and checksum
                                // are dropped, so the first byte is the API frame type.
                                packets.Add(m_abyBuffer.Skip(3).Take(len).ToArray());
                            } else {
                                ++m_Stats.PacketChecksumErrors;
                            }

                            // Resetting clears the index, overflow flag and checksum. Bytes that
                            // arrive before the next 0x7E land from index 0 and cannot form a
                            // frame until a start byte resets the buffer again.
                            ResetPacketBuffer();
                        }
                    }
                }
            }

            // Dispatch any packets we got
            foreach (byte[] packet in packets) {
                ProcessPacket(packet, 0, packet.Length);
            }
        }
        #endregion

        #region Private Stuff
        /// <summary>
        /// Packet buffer related operations.
        /// </summary>
        void ResetPacketBuffer() {
            m_bOverflow = false;
            m_bUnescapeNext = false;
            m_nNextByte = 0;
            m_byRunningChecksum = 0;
        }

        /// <summary>
        /// Process a packet.
        /// </summary>
        /// <param name="abyBuffer">Contains the packet</param>
        /// <param name="nFrameStart">The start of the packet in the packet buffer</param>
        /// <param name="nFrameLength">The length of the packet in the packet buffer</param>
        private void ProcessPacket(byte[] abyBuffer, int nFrameStart, int nFrameLength) {
            // Empty or out-of-range frames are counted as unknown and not dispatched.
            if (nFrameLength < 1 || nFrameStart < 0 || nFrameStart >= abyBuffer.Length) {
                lock (m_oLock) {
                    ++m_Stats.UnknownFrameCount;
                }
                return;
            }
            // The first byte selects the handler. Each handler receives the frame with that type
            // byte removed.
            byte apiId = abyBuffer[nFrameStart];
            switch (apiId) {
                case (byte)XBeeConst.EAPI.RX_PACKET:
                    HandleRXFrame(GetFrameData(abyBuffer, nFrameStart, nFrameLength));            // FrameType is RX Packet
                    break;
                case (byte)XBeeConst.EAPI.TRANSMIT_STATUS:
                    HandleTransmitStatusFrame(GetFrameData(abyBuffer, nFrameStart, nFrameLength)); // FrameType is Transmit Status
                    break;
                case (byte)XBeeConst.EAPI.REMOTE_COMMAND_RESPONSE:
                    HandleRemoteCommandResponseFrame(GetFrameData(abyBuffer, nFrameStart, nFrameLength)); // FrameType is Remote Command Response
                    break;
                case (byte)XBeeConst.EAPI.AT_RESPONSE:
                    HandleATResponseFrame(GetFrameData(abyBuffer, nFrameStart, nFrameLength));                        // FrameType is AT Response
                    break;
                case (byte)XBeeConst.EAPI.MODEM_STATUS:
                    HandleModemStatus(GetFrameData(abyBuffer, nFrameStart, nFrameLength));                        // FrameType is Modem Status
                    break;
                default:
                    lock (m_oLock) {
                        ++m_Stats.UnknownFrameCount;
                    }
                    break;
            }
        }

        private void HandleModemStatus(byte[] abyFrameData) {
            bool bNodeReset = false;
            lock (m_oLock) {
                // Only one-byte status frames are decoded. Any other length is dropped without
                // counting.
                if (abyFrameData.Length == 1) {
                    switch (abyFrameData[0]) {
                        case 0:
                            ++m_Stats.Modem_NodeReset;
                            // NodeReset is raised after m_oLock is released, so subscribers
                            // never run inside the lock.
                            bNodeReset = true;
                            break;
                        case 1:
                            ++m_Stats.Modem_WatchdogReset;
                            break;
                        case 2:
                            ++m_Stats.Modem_Associated;
                            break;
                        case 3:
                            ++m_Stats.Modem_Disassociated;
                            break;
                        case 4:
                            ++m_Stats.Modem_SyncLost;
                            break;
                        case 5:
                            ++m_Stats.Modem_CoordinatorRealignment;
                            break;
                        case 6:
                            ++m_Stats.Modem_CoordinatorStarted;
                            break;
                        default:
                            ++m_Stats.Modem_UnknownStatus;
                            break;
                    };
                }
            }

            if (bNodeReset) {
                RaiseNodeReset();
            }
        }

        private void HandleATResponseFrame(byte[] abyFrameData) {
            ReceivedATResponsePacket atPacket = new ReceivedATResponsePacket(abyFrameData);
            // The specific handlers run first. The generic AT response event is raised afterwards
            // for every AT response, including those already handled here.
            if (atPacket.Command == "ND") { // device discovery result
                HarvestAddressFromNDPacket(atPacket);
            } else if (atPacket.Command == "SL") { // serial number response
                HandleSerialNumberResponse(atPacket);
            } else if (atPacket.Command == "NI") { // node identification response
                HandleNodeIdentificationResponse(atPacket);
            } else if (atPacket.Command == "OP") { // operating pan id response
                HandleOperatingPanIdResponse(atPacket);
            }

            RaiseATResponseMessageReceived(atPacket);
        }

        private void HandleRemoteCommandResponseFrame(byte[] abyFrameData) {
            ReceivedRemoteCommandResponsePacket packet = new ReceivedRemoteCommandResponsePacket(abyFrameData);
            RaiseRemoteCommandResponseMessageReceived(packet);
        }

        private void HandleTransmitStatusFrame(byte[] abyFrameData) {
            ReceivedTransmitStatusPacket packet = new ReceivedTransmitStatusPacket(abyFrameData);

            lock (m_oLock) {
                // Any status other than SUCCESS counts as a failure.
                if (packet.DeliveryStatus == XBeeConst.ETransmitStatus.SUCCESS) {
                    ++m_Stats.Tx_DeliverySuccess;
                } else {
                    ++m_Stats.Tx_DeliveryFailed;
                }

                // The discovery status is treated as flags. One frame can increment several of
                // these counters, and the NOT_AVAILABLE check below is an exact comparison
                // instead.
                if (packet.DiscoveryStatus.HasFlag(XBeeConst.EDiscoveryStatus.ADDRESS_DISCOVERED)) {
                    ++m_Stats.Tx_AddressDiscovered;
                }

                if (packet.DiscoveryStatus.HasFlag(XBeeConst.EDiscoveryStatus.ROUTE_DISCOVERY)) {
                    ++m_Stats.Tx_RouteDiscovered;
                }

                if (packet.DiscoveryStatus.HasFlag(XBeeConst.EDiscoveryStatus.EXTENDED_TIMEOUT_DISCOVERY)) {
                    ++m_Stats.Tx_TimeoutDiscovery;
                }

                if (packet.DiscoveryStatus == XBeeConst.EDiscoveryStatus.NOT_AVAILABLE) {
                    ++m_Stats.Tx_NoDiscoveryOverhead;
                }
            }

            RaiseTransmitStatusMessageReceived(packet);
        }

        private void HandleRXFrame(byte[] abyFrameData) {
            ReceivedDeviceDataPacket packet = new ReceivedDeviceDataPacket(abyFrameData);

            // Only the low 32 bits of the sender address key the book. A sender that is not
            // flagged as an end device is stored as Unknown, so a later ND answer with a real type
            // replaces the entry.
            AddUnknownAddresses(packet.SenderAddress.LowDWord,
                packet.SentByEndDevice ? eDeviceType.EndDevice : eDeviceType.Unknown,
                eDeviceLocation.Remote,
                String.Empty);

            lock (m_oLock) {
                ++m_Stats.RemoteFramesReceived;
            }

            RaiseReceivedXBeeNodeData(packet);
        }

        private static byte[] GetFrameData(byte[] abyBuffer, int nFrameStart, int nFrameLength) {
            return abyBuffer.Skip(nFrameStart + 1).Take(nFrameLength - 1).ToArray();
        }
        #endregion

        #region Low Level Packet Handling
        private void HarvestAddressFromNDPacket(ReceivedATResponsePacket XBeePacket) {
            try {
                if (XBeePacket.Command == "ND") {
                    // Parsing indexes a List, so truncated ND data throws
                    // ArgumentOutOfRangeException, which is logged below and the node is skipped.
                    XBeeNodeDiscoveryPacket NodePacket = new XBeeNodeDiscoveryPacket(XBeePacket.CommandData.ToList());
                    eDeviceType type;
                    switch (NodePacket.DeviceType) {
                        case 0:
                            type = eDeviceType.Coordinator;
                            break;
                        case 1:
                            type = eDeviceType.Router;
                            break;
                        case 2:
                            type = eDeviceType.EndDevice;
                            break;
                        default:
                            type = eDeviceType.Unknown;
                            break;
                    }

                    // The first node added after the book is empty is marked as the command
                    // master. This relies on BeginNodeDiscovery having cleared the book.
                    var devLocation = m_XbeeDevices.Count == 0 ? eDeviceLocation.LocalCommandMaster : eDeviceLocation.LocalCommandAvailable;
                    AddUnknownAddresses(GetAddressAsInt(NodePacket.SenderAddressLow), type, devLocation, NodePacket.GetNodeIdentifierString());
                }
            } catch (ArgumentOutOfRangeException e) {
                var logger = NLog.LogManager.GetCurrentClassLogger();
                logger.Error<ArgumentOutOfRangeException>(e);
            }
        }

        private void HandleSerialNumberResponse(ReceivedATResponsePacket Packet) {
            // Serial number low part is a 32-bit field
            try {
                // SerialNumber throws ArgumentException, for example when fewer than four bytes
                // are present. The answer is then logged and no event is raised.
                Packets.SerialNumber sn = new Packets.SerialNumber(Packet.CommandData);
                RaiseNewSerialNumberReceived(sn);
            } catch (ArgumentException e) {
                LogManager.GetCurrentClassLogger().Error(e, "Can't decode serial number");
            }
        }

        private void HandleNodeIdentificationResponse(ReceivedATResponsePacket Packet) {
            // Node Identification (NI) is a string ASCII (null terminated)
            try {
                // The bytes are converted as they are. No terminator is stripped here.
                string NI = Encoding.ASCII.GetString(Packet.CommandData);
                RaiseNewNodeIdentificationReceived(NI);
            } catch (ArgumentException e) {
                LogManager.GetCurrentClassLogger().Error("Can't decode node identification", e);
            }
        }

        private void HandleOperatingPanIdResponse(ReceivedATResponsePacket Packet) {
            // Operating PAN ID is a 64-bit field MSB first
            try {
                // A response shorter than the 8 bytes needed is logged and no event is raised.
                ulong panId = BigEndianBitConverter.ToUInt64(Packet.CommandData, 0);
                RaiseOperatingPanIdReceived(panId);
            } catch (ArgumentException e) {
                LogManager.GetCurrentClassLogger().Error(e, "Can't decode pan id");
            }
        }
        #endregion

        #region Helper Methods
        /// <summary>
        /// Converts a byte array to an integer
        /// </summary>
        /// <param name="XBeeAddress">A 4-byte XBee Device Address</param>
        /// <returns></returns>
        private static int GetAddressAsInt(byte[] XBeeAddress) {
            // The bytes are combined most significant first, e.g. 00 13 A2 00 gives 1286656. A
            // first byte of 0x80 or more wraps the result to a negative int.
            return (XBeeAddress[0] * 16777216) + (XBeeAddress[1] * 65536) + (XBeeAddress[2] * 256) + (XBeeAddress[3]);
        }

        /// <summary>
        /// A known address is ignored unless its stored type is Unknown and a different type
        /// arrives. In that case the entry is replaced and NewDevice is raised again for the same
        /// address.
        /// </summary>
        private void AddUnknownAddresses(int nAddressValue, eDeviceType eDevType, eDeviceLocation devLocation, string sNodeIdentifier) {
            // The book is changed under m_oLock and NewDevice is raised after it is released.
            XBeeDevice newDevice = null;
            lock (m_oLock) {
                if (!m_XbeeDevices.ContainsKey(nAddressValue)) {
                    newDevice = new XBeeDevice(nAddressValue, eDevType, devLocation, sNodeIdentifier);
                    m_XbeeDevices.Add(nAddressValue, newDevice);
                } else {
                    // Some devices might not have told us their type yet (type has never been added to responses in API mode 1).
                    // This is a quick work around for that.
                    if (m_XbeeDevices[nAddressValue].type == eDeviceType.Unknown && m_XbeeDevices[nAddressValue].type != eDevType) {
                        m_XbeeDevices.Remove(nAddressValue);
                        newDevice = new XBeeDevice(nAddressValue, eDevType, devLocation, sNodeIdentifier);
                        m_XbeeDevices.Add(nAddressValue, newDevice);
                    }
                }
            }
            if (newDevice != null) {
                RaiseNewAddress(newDevice);
            }
        }
        #endregion

        /// <summary>
        /// The communication channel this uses.
        /// </summary>
        private readonly SharedXbeePort m_Source;

        #region Packet Buffer
        /// <summary>
        /// Maximum size of the packet buffer.
        /// XBee maximum packet size = 4,096 Bytes + 1 + 2 + 1 Byte (Byte count l + Byte count h + Checksum)
        /// </summary>
        private const int MAX_BUFFER_SIZE = 2000;
        /// <summary>
        /// The packet buffer.
        /// </summary>
        private readonly byte[] m_abyBuffer = new byte[MAX_BUFFER_SIZE];
        #endregion
        /// <summary>
        /// Index of the next byte to be read in the packet buffer.
        /// </summary>
        private int m_nNextByte = 0;

        /// <summary>
        /// Holds the running checksum so far.
        /// </summary>
        private byte m_byRunningChecksum = 0;

        /// <summary>
        /// Whether packet too big for buffer.
        /// </summary>
        private bool m_bOverflow = false;

        /// <summary>
        /// Next byte needs to be unescaped then escape status reset.
        /// </summary>
        private bool m_bUnescapeNext = false;

        /// <summary>
        /// Address book of discovered XBee addresses
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<int, XBeeDevice> m_XbeeDevices = new System.Collections.Generic.Dictionary<int, XBeeDevice>();

        /// <summary>
        /// All counters are changed only under m_oLock.
        /// </summary>
        private readonly Sources.Xbee.Stats m_Stats = new Sources.Xbee.Stats();

        private readonly object m_oLock = new object();

        private const byte EscapeControlCharacter = 0x7D;
		private const byte EscapePattern = 0x20;
    }

    /// <summary>
    /// Represents an XBee Discovery Packet, which is all additional data accompanying an ND result not included in the standard ND response.
    /// </summary>
    public class XBeeNodeDiscoveryPacket
    {
        private byte[] abyNetworkAddress;
        private const int START_OF_NETWORK_ADDRESS = 0;
        private byte[] abySenderAddressHigh;
        private const int START_OF_SENDER_ADDRESS_HIGH = 2;
        private byte[] abySenderAddressLow;
        private const int START_OF_SENDER_ADDRESS_LOW = 6;
        private byte[] abyNodeIdentifier;
        private const int START_OF_NODE_IDENTIFIER = 10;
        private byte[] abyParentNetworkAddress;
        private int nStartOfParentNetworkAddress;
        private byte byDeviceType;
        private int nStartOfDeviceType;
        private byte byStatus;
        private int nStartOfStatus;
        private byte[] abyProfileID;
        private int nStartOfProfileID;
        private byte[] abyManufacturerID;
        private int nStartOfManufacturerID;
        //node discovery packet

        /// <summary>
        /// Network Address is a 2-byte node address that changes as the network is formed.
        /// This is a legacy address that is still supported.
        /// </summary>
        public byte[] NetworkAddress
        {
            get { return abyNetworkAddress; }
            set { abyNetworkAddress = value; }
        }

        /// <summary>
        /// 4 Least significant fields of 64-bit Serial Number (High)
        /// </summary>
        public byte[] SenderAddressHigh
        {
            get { return abySenderAddressHigh; }
            set { abySenderAddressHigh = value; }
        }

        /// <summary>
        /// 4 Least significant fields of 64-bit Serial Number (Low)
        /// </summary>
        public byte[] SenderAddressLow
        {
            get { return abySenderAddressLow; }
            set { abySenderAddressLow = value; }
        }

        /// <summary>
        /// Information about the XBee Device (stored as a variable length null terminated ASCII string).
        /// We swap the node Identifier for the Node Identifier String below
        /// </summary>
        public byte[] NodeIdentifier
        {
            get { return abyNodeIdentifier; }
            set { abyNodeIdentifier = value; }
        }

        /// <summary>
        /// The 16 bit Network ID of the parent.  Router nodes will always have a 2 byte value.
        /// </summary>
        public byte[] ParentNetworkAddress
        {
            get { return abyParentNetworkAddress; }
            set { abyParentNetworkAddress = value; }
        }

        /// <summary>
        /// C - Coordinator
        /// R - Router
        /// E - End Device
        /// 
        /// C - 00
        /// R - 01
        /// E - 02
        /// </summary>
        public byte DeviceType
        {
            get { return byDeviceType; }
            set { byDeviceType = value; }
        }

        /// <summary>
        /// A value of 0x00 is device SUCCESS. All other values are reserved for future implementations.
        /// </summary>
        public byte Status
        {
            get { return byStatus; }
            set { byStatus = value; }
        }

        /// <summary>
        /// Identifies the source profile for this transmission. This value will be
        /// 0xC105 for standard transmissions and 0xC107 for Zigbee Device Object (ZDO) transactions.
        /// </summary>
        public byte[] ProfileID
        {
            get { return abyProfileID; }
            set { abyProfileID = value; }
        }

        /// <summary>
        /// Manufacturer identification number. Custom applications should use 0x101E.
        /// Digi XBee devices will have the manufacturer ID value of
        /// 0x101E, or 4126 decimal.
        /// </summary>
        public byte[] ManufacturerID
        {
            get { return abyManufacturerID; }
            set { abyManufacturerID = value; }
        }

        /// <summary>
        /// Initializes a new instance of the XBeeNodeDiscoveryPacket class.
        /// </summary>
        /// <param name="abyNodeBuffer">The data we use to fill the packet structure.</param>
        public XBeeNodeDiscoveryPacket(List<byte> abyNodeBuffer)
        {
            // This order is required. FindNodeIdentifier sets the parent address offset, which
            // sets the device type offset, and so on through to the manufacturer ID. Reordering
            // these calls reads at offset 0.
            NetworkAddress = FindNetworkAddress(abyNodeBuffer);
            SenderAddressHigh = FindSenderAddressHigh(abyNodeBuffer);
            SenderAddressLow = FindSenderAddressLow(abyNodeBuffer);
            NodeIdentifier = FindNodeIdentifier(abyNodeBuffer);
            ParentNetworkAddress = FindParentNetworkAddress(abyNodeBuffer);
            DeviceType = FindDeviceType(abyNodeBuffer);
            Status = FindStatus(abyNodeBuffer);
            ProfileID = FindProfileID(abyNodeBuffer);
            ManufacturerID = FindManufacturerID(abyNodeBuffer);
        }

        /// <summary>
        /// Finds the Manufacturer ID (MI) value from the buffer.
        /// </summary>
        /// <param name="abyEscapedBuffer">The buffer containing the MI value.</param>
        /// <returns>An array containing the Manufacturer ID (MI) from the buffer.</returns>
        private byte[] FindManufacturerID(List<byte> abyEscapedBuffer)
        {
            // Reads 2 bytes at the offset set by FindProfileID.
            byte[] abyManufacturerIDValue = new byte[2];
            for (int i = nStartOfManufacturerID; i < nStartOfManufacturerID + 2; i++)
            {
                abyManufacturerIDValue[i - nStartOfManufacturerID] = abyEscapedBuffer[i];
            }
            return abyManufacturerIDValue;
        }

        /// <summary>
        /// Finds the Profile ID (PI) value from the buffer.
        /// </summary>
        /// <param name="abyEscapedBuffer">The buffer containing the PI value.</param>
        /// <returns>An array containing the Profile ID (PI) from the buffer.</returns>
        private byte[] FindProfileID(List<byte> abyEscapedBuffer)
        {
            byte[] abyProfileIDValue = new byte[2];

            for (int i = nStartOfProfileID; i < nStartOfProfileID + 2; i++)
            {
                abyProfileIDValue[i - nStartOfProfileID] = abyEscapedBuffer[i];
            }
            nStartOfManufacturerID = nStartOfProfileID + 2;
            return abyProfileIDValue;
        }

        /// <summary>
        /// Finds the Status value from the buffer.
        /// </summary>
        /// <param name="abyEscapedBuffer">The buffer containing the Status value.</param>
        /// <returns>An array containing the Status from the buffer.</returns>
        private byte FindStatus(List<byte> abyEscapedBuffer)
        {
            // Status is one byte, so the profile ID starts right after it.
            nStartOfProfileID = nStartOfStatus + 1;
            return abyEscapedBuffer[nStartOfStatus];
        }

        /// <summary>
        /// Finds the Device Type value from the buffer.
        /// </summary>
        /// <param name="abyEscapedBuffer">The buffer containing the Device Type value.</param>
        /// <returns>An array containing the Device Type from the buffer.</returns>
        private byte FindDeviceType(List<byte> abyEscapedBuffer)
        {
            // Device type is one byte, so status follows directly.
            nStartOfStatus = nStartOfDeviceType + 1;
            return abyEscapedBuffer[nStartOfDeviceType];
        }

        /// <summary>
        /// Finds the Parent Network address value from the buffer.
        /// </summary>
        /// <param name="abyEscapedBuffer">The buffer containing the Parent Network address.</param>
        /// <returns>An array containing the Parent Network address from the buffer.</returns>
        private byte[] FindParentNetworkAddress(List<byte> abyEscapedBuffer)
        {
            byte[] abyParentNetworkAddress = new byte[2];
            for (int i = nStartOfParentNetworkAddress; i < nStartOfParentNetworkAddress + 2; i++)
            {
                abyParentNetworkAddress[i - nStartOfParentNetworkAddress] = abyEscapedBuffer[i];
            }
            // For example, with identifier "AB" at 10–11 and its terminator at 12, the parent
            // address is 13–14, type 15, status 16, profile 17–18 and manufacturer 19–20.
            nStartOfDeviceType = nStartOfParentNetworkAddress + 2;
            return abyParentNetworkAddress;
        }

        /// <summary>
        /// Finds the NI value from the buffer.
        /// </summary>
        /// <param name="abyEscapedBuffer">The buffer containing the NI value.</param>
        /// <returns>An array containing the node identifier value from the buffer.</returns>
        private byte[] FindNodeIdentifier(List<byte> abyEscapedBuffer)
        {
            List<byte> NIValue = new List<byte>();
            int nIndex = START_OF_NODE_IDENTIFIER;

            // The identifier runs from offset 10 up to the first 0x00. Without a terminator,
            // indexing runs past the end and throws ArgumentOutOfRangeException.
            while (abyEscapedBuffer[nIndex] != 0x00)
            {
                NIValue.Add(abyEscapedBuffer[nIndex]);
                nIndex++;
            }

            // Skips the 0x00 terminator.
            nStartOfParentNetworkAddress = nIndex + 1;

            return NIValue.ToArray();

        }

        /// <summary>
        /// Gets the node Identifier String from the buffer.
        /// </summary>
        /// <returns>An array containing the Node Identifier string from the buffer.</returns>
        public string GetNodeIdentifierString()
        {
            // Decoded with the machine's default code page, unlike the ASCII decoding of NI
            // responses.
            return System.Text.Encoding.Default.GetString(abyNodeIdentifier);
        }

        /// <summary>
        /// Finds the sender address (low) value from the buffer.
        /// </summary>
        /// <param name="abyEscapedBuffer">The actual buffer</param>
        /// <returns>An array containing the sender address.</returns>
        public byte[] FindSenderAddressLow(List<byte> abyEscapedBuffer)
        {
            byte[] SenderAddressLow = new byte[4];
            // Bytes 6–9, most significant first, as GetAddressAsInt expects.
            for (int i = START_OF_SENDER_ADDRESS_LOW; i < START_OF_NODE_IDENTIFIER; i++)
            {
                SenderAddressLow[i - START_OF_SENDER_ADDRESS_LOW] = abyEscapedBuffer[i];
            }

            return SenderAddressLow;
        }

        /// <summary>
        /// Finds the sender address (high) value from the packet.
        /// </summary>
        /// <param name="abyEscapedBuffer">The actual buffer</param>
        /// <returns>An array containing the sender address.</returns>
        public byte[] FindSenderAddressHigh(List<byte> abyEscapedBuffer)
        {
            byte[] SenderAddressHigh = new byte[4];
            for (int i = START_OF_SENDER_ADDRESS_HIGH; i < START_OF_SENDER_ADDRESS_LOW; i++)
            {
                SenderAddressHigh[i - START_OF_SENDER_ADDRESS_HIGH] = abyEscapedBuffer[i];
            }

            return SenderAddressHigh;
        }

        /// <summary>
        /// Finds the network address value from the buffer.
        /// </summary>
        /// <param name="abyNodeBuffer">The actual buffer</param>
        /// <returns>An array containing the network address.</returns>
        public virtual byte[] FindNetworkAddress(List<byte> abyNodeBuffer)
        {
            byte[] NetworkAddress = new byte[2];
            for (int i = START_OF_NETWORK_ADDRESS; i < START_OF_SENDER_ADDRESS_HIGH; i++)
            {
                NetworkAddress[i] = abyNodeBuffer[i];
            }

            return NetworkAddress;
        }

       
    }
}
