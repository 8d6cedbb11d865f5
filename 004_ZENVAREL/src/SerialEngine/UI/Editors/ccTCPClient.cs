using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZENVAREL.SerialEngine.UI.Editors
{
    /// <summary>
    /// Editor of a TCP client source: the server it connects to, by IP address, DNS name or mDNS
    /// service. The destination can't change while connected.
    /// </summary>
    public class ccTCPClient : ccNamedSourceEditor
    {
        private readonly SharedTCPClientPort m_Source;
        private readonly ComboBox cbAddressType = new ComboBox { Location = new Point(3, Row2), Size = new Size(80, 21), DropDownStyle = ComboBoxStyle.DropDownList, Name = "cbAddressType" };
        private readonly ccMixedAddressEditor ccDestination = new ccMixedAddressEditor { Location = new Point(89, Row2 - 1), Size = new Size(268, 23), Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right, Name = "ccDestination" };

        public ccTCPClient(SerialSourceManager SourceManager, SharedTCPClientPort Source)
            : base(SourceManager, Source)
        {
            m_Source = Source;
            ccDestination.AvailableAddressTypes = EndPointAddressTypes.All;
            ccDestination.Selector = cbAddressType;
            Controls.AddRange(new Control[] { cbAddressType, ccDestination });
            // This runs before EndPointChanged is attached, so loading the current destination
            // does not write it back or mark the source modified.
            ccDestination.Edit(Source.Destination);
            UpdateState(Source.IsConnected);

            ccDestination.EndPointChanged += ccDestination_EndPointChanged;
            Source.DestinationChanged += Source_DestinationChanged;
        }

        protected override void UpdateState(bool bConnected)
        {
            base.UpdateState(bConnected);
            cbAddressType.Enabled = !bConnected;
            ccDestination.Enabled = !bConnected;
        }

        protected override void DisconnectEvents()
        {
            base.DisconnectEvents();
            m_Source.DestinationChanged -= Source_DestinationChanged;
        }

        private void ccDestination_EndPointChanged(object sender, EndPointChangedEventArgs e)
        {
            // Edits that arrive while connected are dropped, so the destination changes only while
            // disconnected.
            if (!m_Source.IsConnected)
            {
                m_Source.Destination = e.EndPoint;
                RaiseSourceModified();
            }
        }

        private void Source_DestinationChanged(object sender, DestinationChangedEventArgs e)
        {
            // The source may raise this on any thread, so the editor is refreshed on the UI
            // thread.
            OnUIThread(() => ccDestination.Edit(m_Source.Destination));
        }
    }
}
