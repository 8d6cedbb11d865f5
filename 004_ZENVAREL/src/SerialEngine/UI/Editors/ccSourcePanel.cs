/*
 * Base panel for a connection source: a separator docked on the right plus two helpers that
 * derived panels call with their own check-box button. SetConnectionState maps a ConnectionState
 * to the button's checked flag and image. ConnectClicked turns a click into a connect, disconnect
 * or cancel, depending on the source's current state, and reports connection failures in a message
 * box.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using ZENVAREL.SerialEngine.UI.Properties;

namespace ZENVAREL.SerialEngine.UI.Editors {
    public partial class ccSourcePanel : UserControl, ISourcePanel {
        public ccSourcePanel() {
            InitializeComponent();
        }

        /// <summary>
        /// Shows or hides the 3-pixel separator docked on the right edge.
        /// </summary>
        public bool ShowSeparator { get => pnlSeparator.Visible; set => pnlSeparator.Visible = value; }

        protected void SetConnectionState(CheckBox chkConnect, ConnectionState cs) {
            // Any state but Disconnected shows as checked, and Checked is set before the switch,
            // which throws for a state it does not know.
            chkConnect.Checked = cs != ConnectionState.Disconnected;
            switch (cs) {
                case ConnectionState.Disconnected:
                    chkConnect.Image = Resources.Labelled_Disconnected;
                    break;
                case ConnectionState.Connected:
                    chkConnect.Image = Resources.Labelled_Connected;
                    break;
                case ConnectionState.SomeConnected:
                    chkConnect.Image = Resources.Labelled_SomeConnected;
                    break;
                case ConnectionState.Connecting:
                    chkConnect.Image = Resources.Labelled_Connecting1;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(cs));
            }
        }

        protected async Task ConnectClicked(CheckBox chkConnect, SerialSource ss) {
            try {
                switch (ss.ConnectionState) {
                    case ConnectionState.Disconnected:
                        // The button stays disabled for the whole await, so a second click cannot
                        // start another connect. The finally block re-enables it even when
                        // ConnectAsync throws.
                        chkConnect.Enabled = false;
                        try {
                            await ss.ConnectAsync();
                        } finally {
                            chkConnect.Enabled = true;
                        }
                        break;
                    case ConnectionState.Connected:
                    case ConnectionState.SomeConnected:
                        ss.Disconnect();
                        break;
                    // Reached only for a connection this call did not start, since the button is
                    // disabled while this method awaits its own connect.
                    case ConnectionState.Connecting:
                        ss.CancelConnection();
                        break;
                    default:
                        throw new InvalidOperationException($"Unknown state: {ss.ConnectionState}");
                }
            } catch (SerialConnectionException ex) {
                // Only SerialConnectionException is reported here, with this panel as the message
                // box owner. The InvalidOperationException for an unknown state is not caught.
                MessageBox.Show(this, ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        protected override void Dispose(bool disposing) {
            if(disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
