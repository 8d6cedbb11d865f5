using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZENVAREL.SerialEngine.UI.Editors
{
    /// <summary>
    /// Editor of a TCP server source: the port it listens on.
    /// </summary>
    public class ccTCPServer : ccNamedSourceEditor
    {
        private readonly SharedTCPServerPort m_Source;
        /// <summary>
        /// 65535 is the highest TCP port, and the minimum stays at the NumericUpDown default of 0.
        /// </summary>
        private readonly NumericUpDown numPort = new NumericUpDown { Location = new Point(40, Row2), Size = new Size(70, 20), Maximum = 65535, Name = "numPort" };

        public ccTCPServer(SerialSourceManager SourceManager, SharedTCPServerPort Source)
            : base(SourceManager, Source)
        {
            m_Source = Source;
            Controls.Add(new Label { Text = "Port", Location = new Point(3, Row2 + 3), AutoSize = true });
            Controls.Add(numPort);
            // A value outside 0..65535 throws here. It is set before ValueChanged is attached, so
            // loading does not mark the source modified.
            numPort.Value = Source.PortNumber;
            UpdateState(Source.IsConnected);

            numPort.ValueChanged += numPort_ValueChanged;
            Source.PortChanged += Source_PortChanged;
        }

        protected override void UpdateState(bool bConnected)
        {
            base.UpdateState(bConnected);
            numPort.Enabled = !bConnected;
        }

        protected override void DisconnectEvents()
        {
            base.DisconnectEvents();
            m_Source.PortChanged -= Source_PortChanged;
        }

        private void numPort_ValueChanged(object sender, EventArgs e)
        {
            m_Source.PortNumber = (int)numPort.Value;
            RaiseSourceModified();
        }

        private void Source_PortChanged(object sender, TCPPortChanged e)
        {
            // Setting Value raises ValueChanged only when the number differs from the one shown.
            OnUIThread(() => numPort.Value = m_Source.PortNumber);
        }
    }
}
