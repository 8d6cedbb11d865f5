/*
 * Switches between an mDNS, a DNS and an IP endpoint editor, showing one of them as the panel's
 * child. Controls[0] is taken as the active editor. An outside ComboBox, assigned through
 * Selector, lists the editors allowed by AvailableAddressTypes, and picking one swaps the child.
 * Edit loads an address into the matching editor and shows it. EndPointChanged forwards each
 * child's changes and reports the new address when the user switches editors.
 */
using System;
using System.Windows.Forms;
using ZENVAREL.SerialEngine;

namespace ZENVAREL.SerialEngine.UI.Editors
{
    public partial class ccMixedAddressEditor : Panel
    {
        #region Constructor
        public ccMixedAddressEditor()
        {
            this.InitializeComponent();

            // All three editors fill the panel, so whichever one is added as the child takes the
            // whole area.
            this.m_DNSControl.Dock = DockStyle.Fill;
            this.m_MDNSControl.Dock = DockStyle.Fill;
            this.m_IPControl.Dock = DockStyle.Fill;

            this.m_IPControl.EndPointChanged += this.IPControl_EndPointChanged;
            this.m_DNSControl.EndPointChanged += this.DNSControl_EndPointChanged;
            this.m_MDNSControl.EndPointChanged += this.MDNSControl_EndPointChanged;
        }
        #endregion

        #region Properties

        // Indicates whether the IP editor has a broadcast button.
        // false: No button, IP address textbox only.

        public bool EnableIPBroadcastButton
        {
            get
            {
                return this.m_IPControl.ShowBroadcastButton;
            }
            set
            {
                this.m_IPControl.ShowBroadcastButton = value;
            }
        }

        public EndPointAddressTypes AvailableAddressTypes
        {
            get
            {
                return m_AvailableAddressTypes;
            }
            set
            {
                this.m_AvailableAddressTypes = value;
                this.UpdateSelector();
            }
        }

        #endregion

        #region Events
        public event EventHandler<EndPointChangedEventArgs> EndPointChanged;

        #endregion

        #region Public API

        public ComboBox Selector
        {
            get
            {
                return this.cbAddressType;
            }
            set
            {
                // The old combo box is cleared and detached so it stops switching this panel. Null
                // is accepted and just leaves no selector.
                if (this.cbAddressType != null)
                {
                    this.cbAddressType.Items.Clear();
                    this.cbAddressType.SelectedIndexChanged -= this.cbAddressType_SelectedIndexChanged;
                }
                this.cbAddressType = value;
                this.UpdateSelector();
            }
        }

        /// <summary>
        /// Rebuilds the list in a fixed order (mDNS, DNS, IP) and selects the first entry. For
        /// example, DNS | IPAddress gives the items DNS and IP, and index 0 shows the DNS editor.
        /// With no matching flag the list is empty and the current child stays.
        /// </summary>
        private void UpdateSelector()
        {
            if (this.cbAddressType != null)
            {
                this.cbAddressType.Items.Clear();

                if (m_AvailableAddressTypes.HasFlag(EndPointAddressTypes.MulticastDNS))
                    this.cbAddressType.Items.Add(this.m_MDNSControl);

                if (m_AvailableAddressTypes.HasFlag(EndPointAddressTypes.DNS))
                    this.cbAddressType.Items.Add(this.m_DNSControl);

                if (m_AvailableAddressTypes.HasFlag(EndPointAddressTypes.IPAddress))
                    this.cbAddressType.Items.Add(this.m_IPControl);

                // Removing the handler before adding it keeps exactly one handler, however often
                // the list is rebuilt.
                this.cbAddressType.SelectedIndexChanged -= this.cbAddressType_SelectedIndexChanged;
                this.cbAddressType.SelectedIndexChanged += this.cbAddressType_SelectedIndexChanged;

                if (cbAddressType.Items.Count > 0)
                {
                    cbAddressType.SelectedIndex = 0;
                }
            }
        }

        public void Edit(IInternetAddress destination)
        {
            // Nothing happens when destination is the very instance the active editor returns,
            // including null with no editor shown. Any other null or unknown type matches no
            // branch below.
            if (!object.ReferenceEquals(destination, this.GetSelectedEndPoint()))
            {

                // Blocks forwarding of child change events while the editor is loaded in code. The
                // finally clears the flag on every return path.
                this.m_bBlockEndPointChangedEvents = true;
                try
                {

                    var dns = destination as DNSAddress;
                    if (dns != null)
                    {
                        this.m_DNSControl.SetEndPoint(destination);
                        // The port is copied into the IP editor too, so switching to it keeps the
                        // same port. The IP branch does the same for the DNS editor.
                        this.m_IPControl.Port = dns.Port;

                        this.ShowAddressEditor(this.m_DNSControl);
                        return;
                    }

                    if (destination is MulticastDNSAddress)
                    {
                        this.m_MDNSControl.SetEndPoint(destination);
                        this.ShowAddressEditor(this.m_MDNSControl);
                        return;
                    }

                    var ip = destination as RawIPAddress;
                    if (ip != null)
                    {
                        this.m_IPControl.SetEndPoint(destination);
                        this.m_DNSControl.Port = ip.EndPoint.Port;
                        this.ShowAddressEditor(this.m_IPControl);
                        return;
                    }
                }
                finally
                {
                    this.m_bBlockEndPointChangedEvents = false;
                }
            }
        }

        public IInternetAddress GetSelectedEndPoint()
        {
            return this.GetActiveEditor()?.GetEndPoint();
        }

        private void ShowAddressEditor(Control cEditor)
        {
            // This dereferences cbAddressType, so Edit needs Selector assigned first. The child is
            // replaced before the selection changes, so the SelectedIndexChanged handler finds
            // that editor already active and neither swaps again nor raises EndPointChanged.
            if (this.cbAddressType.SelectedItem != cEditor)
            {
                this.Controls.Clear();
                this.Controls.Add(cEditor);
                this.cbAddressType.SelectedItem = cEditor;
            }
        }
        #endregion

        #region Event Handlers

        private void cbAddressType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Items that are not endpoint editors give null, which clears the panel and shows
            // nothing.
            var Selected = this.cbAddressType.SelectedItem as ccEndPointEditorBase;
            if (GetActiveEditor() != Selected)
            {
                this.Controls.Clear();
                if (Selected != null)
                {
                    this.Controls.Add(Selected);

                    // Dispatched directly rather than through RaiseEndPointChanged, so the block
                    // flag does not apply here. It carries the newly shown editor's current
                    // address.
                    EventHelper.Dispatch(this.EndPointChanged, this, () => new EndPointChangedEventArgs(Selected.GetEndPoint()));
                }
            }
        }

        private ccEndPointEditorBase GetActiveEditor()
        {
            // An empty panel means no editor is shown, so GetSelectedEndPoint returns null.
            if(this.Controls.Count == 0)
            {
                return null;
            }
            return this.Controls[0] as ccEndPointEditorBase;
        }

        private void IPControl_EndPointChanged(object sender, EndPointChangedEventArgs e)
        {
            this.RaiseEndPointChanged(e);
        }

        private void MDNSControl_EndPointChanged(object sender, EndPointChangedEventArgs e)
        {
            this.RaiseEndPointChanged(e);
        }

        private void DNSControl_EndPointChanged(object sender, EndPointChangedEventArgs e)
        {
            this.RaiseEndPointChanged(e);
        }

        private void RaiseEndPointChanged(EndPointChangedEventArgs e)
        {
            if (!this.m_bBlockEndPointChangedEvents)
                EventHelper.Dispatch(this.EndPointChanged, this, () => e);
        }
        #endregion 

        #region Fields
        private ComboBox cbAddressType;

        private readonly ccMDNSEndPoint m_MDNSControl = new ccMDNSEndPoint();
        private readonly ccDNSEndPoint m_DNSControl = new ccDNSEndPoint();
        private readonly ccIPEndPoint m_IPControl = new ccIPEndPoint();

        private EndPointAddressTypes m_AvailableAddressTypes = EndPointAddressTypes.All;

        private bool m_bBlockEndPointChangedEvents = false;
        #endregion
    }
}
