/*
 * Holds receive, transmit-status and modem event counters for an XBee connection. Setters are
 * internal, so only code in this assembly changes them. The copy constructor gives callers a
 * separate snapshot that later updates to the source object do not touch.
 */
using System;

namespace ZENVAREL.SerialEngine.Sources.Xbee
{
    public class Stats
    {
        /// <summary>
        /// Leaves every counter at zero.
        /// </summary>
        public Stats()
        {
        }

        /// <summary>
        /// Copies each of the twenty counters one by one; a new counter needs a line here too, or
        /// snapshots will report it as zero. Template must not be null.
        /// </summary>
        public Stats(Stats Template)
        {
            this.PacketsReceived = Template.PacketsReceived;
            this.ValidPacketsReceived = Template.ValidPacketsReceived;
            this.PacketChecksumErrors = Template.PacketChecksumErrors;
            this.PacketOverflowErrors = Template.PacketOverflowErrors;
            this.UnknownFrameCount = Template.UnknownFrameCount;
            this.RemoteFramesReceived = Template.RemoteFramesReceived;
            this.Tx_DeliverySuccess = Template.Tx_DeliverySuccess;
            this.Tx_DeliveryFailed = Template.Tx_DeliveryFailed;
            this.Tx_NoDiscoveryOverhead = Template.Tx_NoDiscoveryOverhead;
            this.Tx_AddressDiscovered = Template.Tx_AddressDiscovered;
            this.Tx_RouteDiscovered = Template.Tx_RouteDiscovered;
            this.Tx_TimeoutDiscovery = Template.Tx_TimeoutDiscovery;
            this.Modem_NodeReset = Template.Modem_NodeReset;
            this.Modem_WatchdogReset = Template.Modem_WatchdogReset;
            this.Modem_Associated = Template.Modem_Associated;
            this.Modem_Disassociated = Template.Modem_Disassociated;
            this.Modem_SyncLost = Template.Modem_SyncLost;
            this.Modem_CoordinatorRealignment = Template.Modem_CoordinatorRealignment;
            this.Modem_CoordinatorStarted = Template.Modem_CoordinatorStarted;
            this.Modem_UnknownStatus = Template.Modem_UnknownStatus;
        }

        /// <summary>
        /// Plain Int32 counters that start at zero; this class does no overflow checking on them.
        /// </summary>
        public Int32 PacketsReceived { get; internal set; }
        public Int32 ValidPacketsReceived { get; internal set; }
        public Int32 PacketChecksumErrors { get; internal set; }
        public Int32 PacketOverflowErrors { get; internal set; }
        public Int32 UnknownFrameCount { get; internal set; }
        public Int32 RemoteFramesReceived { get; internal set; }

        // Transmit Status
        public Int32 Tx_DeliverySuccess { get; internal set; }
        public Int32 Tx_DeliveryFailed { get; internal set; }
        public Int32 Tx_NoDiscoveryOverhead { get; internal set; }
        public Int32 Tx_AddressDiscovered { get; internal set; }
        public Int32 Tx_RouteDiscovered { get; internal set; }
        public Int32 Tx_TimeoutDiscovery { get; internal set; }

        // Modem Counters
        public Int32 Modem_NodeReset { get; internal set; }
        public Int32 Modem_WatchdogReset { get; internal set; }
        public Int32 Modem_Associated { get; internal set; }
        public Int32 Modem_Disassociated { get; internal set; }
        public Int32 Modem_SyncLost { get; internal set; }
        public Int32 Modem_CoordinatorRealignment { get; internal set; }
        public Int32 Modem_CoordinatorStarted { get; internal set; }
        public Int32 Modem_UnknownStatus { get; internal set; }
    }
}
