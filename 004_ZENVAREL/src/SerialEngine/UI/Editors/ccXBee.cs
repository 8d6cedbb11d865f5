/*
 * Binds a WinForms editor to one SharedXbeePort and keeps its controls and the source in step in
 * both directions. The constructor fills the baud list from settings and copies the source's name,
 * port, rate and connection state into the controls. It then subscribes to the source and to its
 * IXBeeProtocolHandler service, and DisconnectEvents removes those same handlers. User edits write
 * straight to the source, and the source's change events write back to the controls and call
 * RaiseSourceModified. Protocol-handler events are marshalled with BeginInvoke when InvokeRequired
 * before they touch the address list.
 */
using System;
using System.Windows.Forms;
using ZENVAREL.SerialEngine.Xbee;
using ZENVAREL.SerialEngine.UI.Editors;

namespace ZENVAREL.SerialEngine.UI.Editors
{
    public partial class ccXBee : ccEditorBase, ISourceEditor
    {
        readonly SharedXbeePort m_Source;
        
        public ccXBee (SerialSourceManager SourceManager, SharedXbeePort Source)
            : base (SourceManager)
        {
            // This is assigned before the controls are initialised because setting txtName.Text
            // below fires txtName_TextChanged, which writes through XBeeSource.
            m_Source = Source ?? throw new ArgumentNullException ("Source");
            InitializeComponent ();
            foreach (string rate in Properties.Settings.Default.XBeeS2BaudRates)
                this.cbBaudRate.Items.Add (int.Parse (rate));
            // The combo holds boxed ints. If the source's rate is not among them, nothing ends up
            // selected.
            cbBaudRate.SelectedItem = Source.BaudRate;
            this.txtName.Text = Source.DisplayName;
            Select (Source.PortName);
            UpdateState (Source.IsConnected);
            ConnectEvents (Source);
        }

        public SerialSource Source
        {
            get { return m_Source; }
        }
        
        private void ConnectEvents (SharedXbeePort Source)
        {
            var xbee = Source.Services.GetService<IXBeeProtocolHandler> ();
            // The check runs before any subscription, so a missing service leaves no handler
            // attached.
            if (xbee == null)
                throw new InvalidOperationException ("XBee sources are expected to provide the IXBeeProtocolHandler. But I couldn't find it");
            
            xbee.NewDevice += Source_NewAddress;
            xbee.NodeDiscoveryInitiated += Source_NodeDiscoveryInitiated;

            Source.ConnectionStateChanged += Source_ConnectionStateChanged;
            Source.BaudRateChanged += Source_BaudRateChanged;
            Source.RS232PortChanged += Source_PortChanged;
            Source.DisplayNameChanged += Source_DisplayNameChanged;
        }
        
        protected override void DisconnectEvents ()
        {
            m_Source.ConnectionStateChanged -= Source_ConnectionStateChanged;
            m_Source.DisplayNameChanged -= Source_DisplayNameChanged;
            m_Source.BaudRateChanged -= Source_BaudRateChanged;
            m_Source.RS232PortChanged -= Source_PortChanged;
            var xbee = m_Source.Services.GetService<IXBeeProtocolHandler> ();
            // Here the four source handlers are already removed when this throws.
            if (xbee == null)
                throw new InvalidOperationException ("XBee sources are expected to provide the IXBeeProtocolHandler. But I couldn't find it");
            
            xbee.NewDevice -= Source_NewAddress;
            xbee.NodeDiscoveryInitiated -= Source_NodeDiscoveryInitiated;
        }

        void Source_NodeDiscoveryInitiated(object sender, NodeDiscoveryInitiatedArgs e)
        {
            if (InvokeRequired)
                BeginInvoke(new Action<int> (ClearAddresses), 0);
            else
                ClearAddresses(0);
        }

        void ClearAddresses (int a)
        {
            this.cbAddresses.Items.Clear ();
        }
        
        void Source_NewAddress(object sender, XBeeDeviceArgs e)
        {
            if (InvokeRequired)
                BeginInvoke (new Action<XBeeDevice> (AddNewDevice), e.Device);
            else
                AddNewDevice (e.Device);
        }

        void AddNewDevice (XBeeDevice NewDevice)
        {
            // This is a linear duplicate check using XBeeDevice.Equals, so a device reported twice
            // appears once.
            foreach (XBeeDevice d in cbAddresses.Items)
            {
                if (d.Equals (NewDevice))
                    return; //Device is already in list
            }
            
            cbAddresses.Items.Add (NewDevice);
            cbAddresses.Refresh();
            // Only the first southbound device is auto-selected, and only while nothing is
            // selected. Selecting it fires cbAddresses_SelectedIndexChanged, which copies its
            // address into DefaultAddress.
            if (cbAddresses.SelectedItem == null && NewDevice.location == eDeviceLocation.southbound)
                cbAddresses.SelectedIndex = cbAddresses.Items.Count - 1;
        }

        void cbAddresses_SelectedIndexChanged(object sender, EventArgs e)
        {
            SharedXbeePort s = XBeeSource;
            XBeeDevice d = (XBeeDevice)cbAddresses.SelectedItem;
            if (s != null && d != null)
                s.DefaultAddress = d.Address;
        }
        
        void UpdateState(bool bConnected)
        {
            // When connected, Reset and Node Disc. are enabled and Remove, port choice and
            // Advanced are disabled. When disconnected, it is the reverse.
            bttnRemove.Enabled = !bConnected;
            ccPort.Enabled = !bConnected;
            bttnReset.Enabled = bConnected;
            bttnAdvanced.Enabled = !bConnected;
            bttnNodeDiscovery.Enabled = bConnected;
        }
        
        void Select (RS232PortName Item)
        {
            ccPort.SelectedPort = Item;
            // Connecting is allowed only for a non-null port whose Type is not None.
            ccConnectButton1.CanConnect = (Item != null && Item.Type != RS232PortName.EPortType.None);
        }
        
        void Source_DisplayNameChanged(object sender, SerialSourceEventArgs e)
        {
            // Setting txtName.Text fires txtName_TextChanged, which writes the name back to the
            // source. This comparison stops the update and the modified notification when the name
            // already matches, for example when the change started in txtName itself.
            if (!String.Equals (txtName.Text, this.m_Source.DisplayName, StringComparison.CurrentCulture))
            {
                txtName.Text = m_Source.DisplayName;
                RaiseSourceModified ();
            }
        }
        
        void Source_PortChanged (object sender, RS232PortNameChangedEventArgs e)
        {
            Select (e.NewPortName);
            RaiseSourceModified ();
        }
        
        void Source_BaudRateChanged(object sender, RS232BaudRateChangedEventArgs e)
        {
            // The null test comes first so the unboxing cast never runs on an empty selection.
            if (cbBaudRate.SelectedItem == null || (int)cbBaudRate.SelectedItem != e.NewBaudRate)
            {
                cbBaudRate.SelectedItem = e.NewBaudRate;
                RaiseSourceModified ();
            }
        }
        
        void Source_ConnectionStateChanged(object sender, ConnectionStateChanged e)
        {
            UpdateState(m_Source.IsConnected);
        }
        
        void ccPort_SelectionChangeCommitted(object sender, PortEventArgs e)
        {
            // There is no guard here or in Source_PortChanged, so each port change calls
            // RaiseSourceModified if the source raises RS232PortChanged for it.
            XBeeSource.PortName = e.Port;
        }
        
        void txtName_TextChanged(object sender, EventArgs e)
        {
            XBeeSource.DisplayName = txtName.Text;
        }
        
        void cbBaudRate_SelectionChangeCommitted(object sender, EventArgs e)
        {
            XBeeSource.BaudRate = (int)cbBaudRate.SelectedItem;
        }
        
        void bttnRemove_Click(object sender, EventArgs e)
        {
            RemoveSource (m_Source);
        }
        
        void bttnReset_Click(object sender, EventArgs e)
        {
            XBeeSource.Reset();
        }
        
        void bttnAdvanced_Click(object sender, EventArgs e)
        {
            // The dialog is disposed after closing, and the source counts as modified only when it
            // returns OK.
            using (frmRS232Configuration f = new frmRS232Configuration (XBeeSource))
            {
                if (f.ShowDialog(this) == DialogResult.OK)
                    RaiseSourceModified ();
            }
        }
        
        SharedXbeePort XBeeSource
        {
            get { return m_Source; }
        }

        void bttnNodeDiscovery_Click(object sender, EventArgs e)
        {
            // The button is enabled only while connected (see UpdateState). Any
            // NodeDiscoveryInitiated and NewDevice events that follow clear and refill cbAddresses
            // through the handlers above.
            XBeeSource.ProtocolHandler.BeginNodeDiscovery();
        }
    }
}
