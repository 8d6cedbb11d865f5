/*
 * Describes the XBee modem handler. Its methods issue queries, change the PAN id and start node
 * discovery. Its events report the replies and frames that arrive, and it also exposes a
 * statistics snapshot and the known devices.
 */
using ZENVAREL.Protocols;
using ZENVAREL.SerialEngine.Sources.Xbee;
using System;
using System.Collections.Generic;

namespace ZENVAREL.SerialEngine.Xbee
{
    public interface IXBeeProtocolHandler
    {
        /// <summary>
        /// Returns nothing; the serial number, if it arrives, is delivered through
        /// SerialNumberReceived.
        /// </summary>
        void QuerySerialNumber();
        void QueryNodeIdentification();
        void QueryOperatingPanId();
        /// <summary>
        /// A UInt16, so a PAN id ranges from 0 to 65535.
        /// </summary>
        void SetPanId(UInt16 uNewPanId);
        void BeginNodeDiscovery();
        event EventHandler<SerialNumberEventArgs> SerialNumberReceived;
        event EventHandler<NodeIdentificationEventArgs> NodeIdentificationReceived;
        event EventHandler<PanIdEventArgs> OperatingPanIdReceived;
        
        event EventHandler NodeReset;
        event EventHandler<ReceivedXBeeNodeDataEventArgs> ReceivedXBeeNodeData;

        event EventHandler<ReceivedTransmitStatusEventArgs> TransmitStatusMessageReceived;
        event EventHandler<ReceivedRemoteCommandResponseEventArgs> RemoteCommandResponseMessageReceived;
        event EventHandler<ReceivedATResponseEventArgs> ATRMessageReceived;
        event EventHandler<NodeDiscoveryInitiatedArgs> NodeDiscoveryInitiated;
        Stats GetStatsSnapshot();
        IEnumerable<XBeeDevice> XbeeAddresses { get; }
        event EventHandler<XBeeDeviceArgs> NewDevice;
    }
}
