using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZENVAREL.SerialEngine.UI.Editors
{
    /// <summary>
    /// Editor of a serial port source: port, baud rate, reset where the port can reset, and the
    /// full configuration through Advanced.
    /// </summary>
    public class ccRS232 : ccNamedSourceEditor
    {
        private readonly SharedRS232Port m_Source;
        private readonly ccPortCombo ccPort = new ccPortCombo { Location = new Point(3, Row2), Size = new Size(150, 21), Name = "ccPort" };
        private readonly ComboBox cbBaudRate = new ComboBox { Location = new Point(159, Row2), Size = new Size(80, 21), Name = "cbBaudRate" };
        private readonly Button bttnReset = new Button { Location = new Point(245, Row2 - 1), Size = new Size(60, 23), Text = "Reset", Name = "bttnReset" };
        private readonly Button bttnAdvanced = new Button { Location = new Point(311, Row2 - 1), Size = new Size(80, 23), Text = "Advanced...", Name = "bttnAdvanced" };

        public ccRS232(SerialSourceManager SourceManager, SharedRS232Port Source)
            : base(SourceManager, Source)
        {
            m_Source = Source;
            foreach (string strRate in Properties.Settings.Default.RS232BaudRates)
                cbBaudRate.Items.Add(int.Parse(strRate));
            Controls.AddRange(new Control[] { ccPort, cbBaudRate, bttnReset, bttnAdvanced });
            ccPort.SelectedPort = Source.PortName;
            cbBaudRate.Text = Source.BaudRate.ToString();
            // SelectPort also sets CanConnect. A source with no port, or a port of type None,
            // starts with connect disabled.
            SelectPort(Source.PortName);
            UpdateState(Source.IsConnected);

            ccPort.SelectionChangeCommitted += ccPort_SelectionChangeCommitted;
            // Picking from the list and leaving the box after typing both go through SetBaudRate,
            // so a typed rate is checked the same way.
            cbBaudRate.SelectionChangeCommitted += (s, e) => SetBaudRate(cbBaudRate.SelectedItem.ToString());
            cbBaudRate.Validated += (s, e) => SetBaudRate(cbBaudRate.Text);
            bttnReset.Click += (s, e) => m_Source.Reset();
            bttnAdvanced.Click += bttnAdvanced_Click;
            Source.RS232PortChanged += Source_RS232PortChanged;
            Source.BaudRateChanged += Source_BaudRateChanged;
        }

        protected override void UpdateState(bool bConnected)
        {
            base.UpdateState(bConnected);
            ccPort.Enabled = !bConnected;
            bttnAdvanced.Enabled = !bConnected;
            // Reset needs an open port that reports it can reset. It is off while disconnected,
            // which is the reverse of the other fields.
            bttnReset.Enabled = bConnected && m_Source.CanReset;
        }

        protected override void DisconnectEvents()
        {
            base.DisconnectEvents();
            m_Source.RS232PortChanged -= Source_RS232PortChanged;
            m_Source.BaudRateChanged -= Source_BaudRateChanged;
        }

        private void SelectPort(RS232PortName Port)
        {
            ccPort.SelectedPort = Port;
            ccConnectButton1.CanConnect = Port != null && Port.Type != RS232PortName.EPortType.None;
        }

        /// <summary>
        /// A rate that is not a whole number, or that the open port refuses, is put back.
        /// </summary>
        private void SetBaudRate(string strRate)
        {
            try
            {
                // Only a positive whole number that differs from the current rate is applied.
                // "abc", "0" or the same rate change nothing and raise no modification.
                if (int.TryParse(strRate, out var nRate) && nRate > 0 && nRate != m_Source.BaudRate)
                {
                    m_Source.BaudRate = nRate;
                    RaiseSourceModified();
                }
            }
            catch (SerialConnectionException)
            {
            }
            // The box is always rewritten from the source, so a refused or invalid rate is
            // replaced by the rate in use.
            cbBaudRate.Text = m_Source.BaudRate.ToString();
        }

        private void ccPort_SelectionChangeCommitted(object sender, PortEventArgs e)
        {
            m_Source.PortName = e.Port;
            RaiseSourceModified();
        }

        private void bttnAdvanced_Click(object sender, EventArgs e)
        {
            using (var f = new frmRS232Configuration(m_Source))
            {
                if (f.ShowDialog(this) == DialogResult.OK)
                    RaiseSourceModified();
            }
        }

        private void Source_RS232PortChanged(object sender, RS232PortNameChangedEventArgs e)
        {
            // The port may change off the UI thread, and SelectPort re-evaluates CanConnect for
            // the new port.
            OnUIThread(() => SelectPort(m_Source.PortName));
        }

        private void Source_BaudRateChanged(object sender, RS232BaudRateChangedEventArgs e)
        {
            OnUIThread(() => cbBaudRate.Text = m_Source.BaudRate.ToString());
        }
    }
}
