/*
 * Edits a raw IP endpoint with an IP address control, a port spinner allowing 0–65535, and an
 * optional broadcast button. Port changes raise EndPointChanged at once. Address changes raise
 * only after the address control validates, and only if the address differs from m_IpAddress.
 * Code-driven sets through EndPoint update m_IpAddress first, so they do not make a later
 * validation report a change.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Windows.Forms;
using IPAddressControlLib;

namespace ZENVAREL.SerialEngine.UI.Editors
{
    public partial class ccIPEndPoint : ccEndPointEditorBase
    {
        /// <summary>
        /// Holds the last address set in code, by broadcast or by the user. Validated compares
        /// against it and raises only when the user's address differs.
        /// </summary>
        private IPAddress m_IpAddress;

        public ccIPEndPoint()
        {
            InitializeComponent();
            // Seeds the comparison baseline with the control's starting address, so the first
            // Validated has a value to compare against.
            m_IpAddress = ipDestination.IPAddress;
        }

        public override string ToString()
        {
            return "IP Address";
        }

        public RawIPAddress EndPoint
        {
            get { return new RawIPAddress(ipDestination.IPAddress, (int)numDestinationPort.Value); }
            set
            {
                // Updated before the control, so the next Validated sees no difference. The port
                // assignment still raises through ValueChanged when the port changes.
                m_IpAddress = value.EndPoint.Address;
                ipDestination.IPAddress = value.EndPoint.Address;
                numDestinationPort.Value = value.EndPoint.Port;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int Port
        {
            get { return (int)numDestinationPort.Value; }
            set
            {
                numDestinationPort.Value = value;
            }

        }

        [DefaultValue(false)]
        [Description("Controls whether the broadcast button is visible or not")]
        public bool ShowBroadcastButton
        {
            get { return bttnBroadcast.Visible; }
            set
            {
                bttnBroadcast.Visible = value;
            }
        }

        public override void SetEndPoint(IInternetAddress ep)
        {
            // A null or non-RawIPAddress argument makes the as-cast yield null, which leads to the
            // ArgumentException.
            EndPoint = ep as RawIPAddress ?? throw new ArgumentException("Not a RawIPAddress");
        }

        public override IInternetAddress GetEndPoint()
        {
            return EndPoint;
        }

        private void ipDestination_Validated(object sender, EventArgs e)
        {
            if (!m_IpAddress.Equals(ipDestination.IPAddress))
            {
                m_IpAddress = ipDestination.IPAddress;
                RaiseEndPointChanged(EndPoint);
            }
        }

        private void numDestinationPort_ValueChanged(object sender, EventArgs e)
        {
            RaiseEndPointChanged(EndPoint);
        }

        private void bttnBroadcast_Click(object sender, EventArgs e)
        {
            m_IpAddress = new IPAddress(new byte[] { 255, 255, 255, 255 });
            ipDestination.IPAddress = m_IpAddress;
            RaiseEndPointChanged(EndPoint);
        }
    }
}
