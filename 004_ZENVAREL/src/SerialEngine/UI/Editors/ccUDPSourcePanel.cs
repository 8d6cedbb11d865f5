/*
 * Binds one SharedUDPPort to a row of controls: a name label, an address-type selector that drives
 * the endpoint editor, and a connect button. The constructor subscribes to the port's name,
 * connection and destination events, and Dispose removes the same three handlers. Each event
 * refreshes the matching control, then UpdateControls resets which controls are enabled. Edits
 * made in the endpoint editor are written straight back to the port's default destination.
 */
using System;
using System.Windows.Forms;

namespace ZENVAREL.SerialEngine.UI.Editors
{
    public partial class ccUDPSourcePanel : ccSourcePanel
    {
        //----------------------------------------------------------------------------
        //--               D A T A
        //----------------------------------------------------------------------------
        private readonly SharedUDPPort m_Source;

        //----------------------------------------------------------------------------
        //--               C O N S T R U C T O R
        //----------------------------------------------------------------------------

        public ccUDPSourcePanel(SharedUDPPort Source)
        {
            InitializeComponent();
            // Runs after InitializeComponent, so a null port throws only once the child controls
            // already exist.
            m_Source = Source ?? throw new System.ArgumentNullException("Source");

            lblSourceName.Text = m_Source.DisplayName;
            m_Source.ConnectionStateChanged += Source_ConnectionStateChanged;
            m_Source.DisplayNameChanged += Source_DisplayNameChanged;
            m_Source.DestinationChanged += Source_DestinationChanged;

            // Loads the port's current destination into the editor; a null destination makes
            // EditEndPoint throw, so construction fails for a port without one.
            EditEndPoint(m_Source.DefaultDestination);
            SetConnectionState(chkConnect, m_Source.ConnectionState);
            UpdateControls();
        }

        //----------------------------------------------------------------------------
        //--               M E T H O D S
        //----------------------------------------------------------------------------
        protected override void Dispose(bool disposing)
        {
            if ( disposing )
            {
                if ( components != null ) components.Dispose();
                // The port is shared and outlives this panel, so its handlers must be removed here
                // or its events would keep calling into a disposed panel.
                m_Source.ConnectionStateChanged -= Source_ConnectionStateChanged;
                m_Source.DisplayNameChanged -= Source_DisplayNameChanged;
                m_Source.DestinationChanged -= Source_DestinationChanged;
            }

            base.Dispose(disposing);
        }

        private void UpdateControls()
        {
            bool IsConnected = m_Source.IsConnected;

            // Address type and endpoint can only be edited while the port is disconnected.
            cbAddressType.Enabled = !IsConnected;
            ccMixedAddressEditor1.Enabled = !IsConnected;
            // Depends only on the port number, not on the connection state: a port number of 0
            // disables connecting.
            chkConnect.Enabled = (m_Source.PortNumber != 0);
        }


        //----------------------------------------------------------------------------
        //--               E V E N T   H A N D L E R S
        //----------------------------------------------------------------------------
        private void Source_DisplayNameChanged(object sender, DisplayNameChangedEventArgs e)
        {
            lblSourceName.Text = m_Source.DisplayName;
        }

        private void Source_ConnectionStateChanged(object sender, ConnectionStateChanged e)
        {
            SetConnectionState(chkConnect, m_Source.ConnectionState);
            UpdateControls();
        }

        private void Source_DestinationChanged(object sender, DestinationChangedEventArgs e)
        {
            // Passes the port's own value, so EditEndPoint finds it equal and only refreshes the
            // editor.
            EditEndPoint(m_Source.DefaultDestination);
            UpdateControls();
        }

        //------------------------------------------------------------------------
        private void EditEndPoint(IInternetAddress Destination)
        {
            if ( Destination == null ) throw new ArgumentNullException("Destination");

            // Assigns only when the value differs, so a call from Source_DestinationChanged does
            // not set the same destination again and re-raise the change.
            if ( m_Source.DefaultDestination != Destination ) m_Source.DefaultDestination = Destination;

            ccMixedAddressEditor1.Edit(Destination);
        }

        private void ccMixedAddressEditor1_EndPointChanged(object sender, EndPointChangedEventArgs e)
        {
            // Any DestinationChanged this raises returns through Source_DestinationChanged, which
            // reloads the editor and re-evaluates the enabled states.
            m_Source.DefaultDestination = e.EndPoint;
        }

        //------------------------------------------------------------------------
        private async void chkConnect_Click(object sender, EventArgs e)
        {
            // The button has AutoCheck off, so a click does not toggle it; its checked look
            // changes only through code such as SetConnectionState.
            await ConnectClicked(chkConnect, m_Source);
        }
    }
}
