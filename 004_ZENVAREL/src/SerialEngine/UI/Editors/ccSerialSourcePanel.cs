/*
 * Shows one serial source as a connect button, a name label and a port picker, and keeps them in
 * step with the source in both directions. The constructor copies the source's name, port and
 * connection state into the controls, then subscribes to the source's change events. Dispose
 * removes those subscriptions. Picking a port writes it back to the source, and a click hands the
 * source to the base class's connect logic.
 */
using System;
using System.Windows.Forms;
using ZENVAREL.SerialEngine.UI.Properties;

namespace ZENVAREL.SerialEngine.UI.Editors {
    public partial class ccSerialSourcePanel : ZENVAREL.SerialEngine.UI.Editors.ccSourcePanel {
        /// <summary>
        /// Null when the panel is built by the parameterless constructor, which is why Dispose
        /// checks it before unsubscribing.
        /// </summary>
        private SharedRS232Port m_Source;

        /// <summary>
        /// Required by the Editor Data GUI designer
        /// </summary>
        public ccSerialSourcePanel() {
            InitializeComponent();
            // do not manipulate Site here, this constructor is used by Site
        }

        /// <summary>
        /// Gives each child control already in Controls the same site as the panel.
        /// </summary>
        public override System.ComponentModel.ISite Site {
            get { return base.Site; }
            set {
                base.Site = value;
                foreach (Control c in Controls)
                    c.Site = value;
            }
        }

        public ccSerialSourcePanel(SharedRS232Port Source) {
            m_Source = Source ?? throw new ArgumentNullException(nameof(Source));

            // Must run before the lines below, which write to controls that InitializeComponent
            // creates.
            InitializeComponent();

            lblSourceName.Text = m_Source.DisplayName;
            ccPort.SelectedPort = m_Source.PortName;
            SetConnectionState();

            m_Source.ConnectionStateChanged += Source_ConnectionStateChanged;
            m_Source.RS232PortChanged += Source_RS232PortChanged;
            m_Source.DisplayNameChanged += Source_DisplayNameChanged;
        }

        protected override void Dispose(bool disposing) {
            if (disposing) {
                components?.Dispose();
                if (m_Source != null) {
                    // Removing these handlers drops the source's references to this panel, so the
                    // source no longer calls into a disposed control.
                    m_Source.ConnectionStateChanged -= Source_ConnectionStateChanged;
                    m_Source.RS232PortChanged -= Source_RS232PortChanged;
                    m_Source.DisplayNameChanged -= Source_DisplayNameChanged;
                }
            }
            base.Dispose(disposing);
        }

        private void Source_DisplayNameChanged(object sender, DisplayNameChangedEventArgs e) {
            lblSourceName.Text = e.NewDisplayName;
        }

        private void Source_ConnectionStateChanged(object sender, ConnectionStateChanged e) {
            SetConnectionState();
        }

        private void Source_RS232PortChanged(object sender, RS232PortNameChangedEventArgs e) {
            ccPort.SelectedPort = e.NewPortName;
        }

        private void SetConnectionState() {
            SetConnectionState(chkConnect, m_Source.ConnectionState);
        }

        private void ccPort_SelectedPortChanged(object sender, PortEventArgs e) {
            m_Source.PortName = e.Port;
        }

        private async void chkConnect_Click(object sender, EventArgs e) {
            // The button has AutoCheck off, so a click does not toggle it. Its look changes only
            // when the source raises ConnectionStateChanged and SetConnectionState runs.
            await ConnectClicked(chkConnect, m_Source);
        }
    }
}
