/*
 * Edits a DNS endpoint as a server name in a text box plus a port in a spinner that the designer
 * limits to 1–65535. Any edit to either control rebuilds a DNSAddress from both and raises
 * EndPointChanged, and the base-class SetEndPoint/GetEndPoint pair maps onto the typed EndPoint
 * property.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace ZENVAREL.SerialEngine.UI.Editors
{
    public partial class ccDNSEndPoint : ccEndPointEditorBase
    {
        public ccDNSEndPoint()
        {
            InitializeComponent();
        }

        public override string ToString()
        {
            return "DNS";
        }

        public DNSAddress EndPoint
        {
            // A new DNSAddress is built on each read, and the decimal spinner value is cast to
            // int.
            get { return new DNSAddress(txtServer.Text, (int)numDestinationPort.Value); }
            set
            {
                txtServer.Text = value.Server;
                // Each assignment fires its control's change event when the value differs. One set
                // can therefore raise EndPointChanged twice, first with the new server and the old
                // port.
                numDestinationPort.Value = value.Port;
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

        public override void SetEndPoint(IInternetAddress ep)
        {
            // A null ep also fails the pattern test and ends in ArgumentException.
            if (!(ep is DNSAddress da))
                throw new ArgumentException("Not a DNSAddress");

            this.EndPoint = da;
        }

        public override IInternetAddress GetEndPoint()
        {
            return EndPoint;
        }

        private void txtServer_TextChanged(object sender, EventArgs e)
        {
            RaiseEndPointChanged(EndPoint);
        }

        private void numDestinationPort_ValueChanged(object sender, EventArgs e)
        {
            RaiseEndPointChanged(EndPoint);
        }
    }
}
