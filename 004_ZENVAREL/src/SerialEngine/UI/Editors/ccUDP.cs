using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZENVAREL.SerialEngine.UI.Editors
{
    /// <summary>
    /// Editor of a UDP source: the local port and the destination, which may be a broadcast. The
    /// address can't be edited while connected, as in ccUDPSourcePanel.
    /// </summary>
    public class ccUDP : ccNamedSourceEditor
    {
        private readonly SharedUDPPort m_Source;
        private readonly NumericUpDown numPort = new NumericUpDown { Location = new Point(40, Row2), Size = new Size(70, 20), Maximum = 65535, Name = "numPort" };
        private readonly ComboBox cbAddressType = new ComboBox { Location = new Point(116, Row2), Size = new Size(60, 21), DropDownStyle = ComboBoxStyle.DropDownList, Name = "cbAddressType" };
        private readonly ccMixedAddressEditor ccDestination = new ccMixedAddressEditor { Location = new Point(182, Row2 - 1), Size = new Size(250, 23), Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right, Name = "ccDestination" };

        public ccUDP(SerialSourceManager SourceManager, SharedUDPPort Source)
            : base(SourceManager, Source)
        {
            m_Source = Source;
            ccDestination.AvailableAddressTypes = EndPointAddressTypes.All;
            ccDestination.Selector = cbAddressType;
            // This lets the destination be a broadcast address.
            ccDestination.EnableIPBroadcastButton = true;
            Controls.Add(new Label { Text = "Port", Location = new Point(3, Row2 + 3), AutoSize = true });
            Controls.AddRange(new Control[] { numPort, cbAddressType, ccDestination });
            // These are set before the handlers are attached, so loading the source's values does
            // not write them back or mark it modified.
            numPort.Value = Source.PortNumber;
            ccDestination.Edit(Source.DefaultDestination);
            UpdateState(Source.IsConnected);

            numPort.ValueChanged += numPort_ValueChanged;
            ccDestination.EndPointChanged += ccDestination_EndPointChanged;
            Source.UDPPortChanged += Source_UDPPortChanged;
            Source.DestinationChanged += Source_DestinationChanged;
        }

        protected override void UpdateState(bool bConnected)
        {
            base.UpdateState(bConnected);
            numPort.Enabled = !bConnected;
            cbAddressType.Enabled = !bConnected;
            // The whole address row locks while connected. The disabled controls are what keep it
            // from changing.
            ccDestination.Enabled = !bConnected;
        }

        protected override void DisconnectEvents()
        {
            base.DisconnectEvents();
            m_Source.UDPPortChanged -= Source_UDPPortChanged;
            m_Source.DestinationChanged -= Source_DestinationChanged;
        }

        private void numPort_ValueChanged(object sender, EventArgs e)
        {
            // The ushort cast fits, because Maximum is 65535 and the minimum is 0.
            m_Source.PortNumber = (ushort)numPort.Value;
            RaiseSourceModified();
        }

        private void ccDestination_EndPointChanged(object sender, EndPointChangedEventArgs e)
        {
            // There is no connection check here, unlike ccTCPClient. Disabling the editor in
            // UpdateState is what blocks changes while connected.
            m_Source.DefaultDestination = e.EndPoint;
            RaiseSourceModified();
        }

        private void Source_UDPPortChanged(object sender, UDPPortChanged e)
        {
            OnUIThread(() => numPort.Value = m_Source.PortNumber);
        }

        private void Source_DestinationChanged(object sender, DestinationChangedEventArgs e)
        {
            // The source may raise this on any thread, so the editor is refreshed on the UI
            // thread.
            OnUIThread(() => ccDestination.Edit(m_Source.DefaultDestination));
        }
    }
}
