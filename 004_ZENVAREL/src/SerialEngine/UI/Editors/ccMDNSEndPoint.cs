/*
 * Edits an mDNS endpoint as a service type plus a host name, both held only as combo box text. The
 * drop-down lists are filled on demand from the IMDNSService found through AppServices: service
 * types come from its filters, and hosts from the advertised services that match the typed service
 * type. User edits and selections raise EndPointChanged with a freshly built MulticastDNSAddress.
 * Values pushed in through SetEndPoint only change the text.
 */
using System;
using System.Windows.Forms;
using ZENVAREL;
using ZENVAREL.SerialEngine;
using System.Linq;
using ZENVAREL.Services;

namespace ZENVAREL.SerialEngine.UI.Editors
{
    public partial class ccMDNSEndPoint : ccEndPointEditorBase
    {
        #region  Constructor
        public ccMDNSEndPoint()
        {
            this.InitializeComponent();
            this.cbRemote.LostFocus += this.cbRemote_LostFocus;
        }

        private void cbRemote_LostFocus(object sender, EventArgs e)
        {
        }
        #endregion

        /// <summary>
        /// ccMixedAddressEditor puts this control itself into its address-type combo box, so this
        /// text is what that box shows when no DisplayMember is set.
        /// </summary>
        public override string ToString()
        {
            return "mDNS";
        }

        #region Properties
        public MulticastDNSAddress EndPoint
        {
            get
            {
                return new MulticastDNSAddress(this.cbRemote.Text, this.cbService.Text);
            }
            set
            {
                // Test to see if something changed - this helps us avoid reentrancy.
                if (!string.Equals(this.cbRemote.Text, value.Service.HostName))
                {
                    this.cbRemote.Text = value.Service.HostName;
                }

                if (!string.Equals(this.cbService.Text, value.Service.ServiceType))
                {
                    this.cbService.Text = value.Service.ServiceType;
                }
            }
        }

        public override void SetEndPoint(IInternetAddress ep)
        {
            var mep = ep as MulticastDNSAddress;

            // The as-cast yields null both for a null argument and for any other address type, so
            // both end here.
            if (mep == null)
                throw new  ArgumentException("Not a MulticastDNSAddress");

            this.EndPoint = mep;
        }

        public override IInternetAddress GetEndPoint()
        {
            return this.EndPoint;
        }

        #endregion

        #region Control Events

        private void cbRemote_DropDown(object sender, EventArgs e)
        {
            this.cbRemote.Items.Clear();

            var oMDNSService = AppServices.GetService<IMDNSService>();

            if (oMDNSService != null)
            {
                string strService = this.cbService.Text;

                // The match on the service type text is exact and case-sensitive. The items are
                // the host records themselves, shown by HostName through DisplayMember. With no
                // service registered, the list stays empty.
                foreach (var hostInfo in oMDNSService.GetAdvertisedServices().Where(x => string.Equals(x.ServiceType, strService)))
                    this.cbRemote.Items.Add(hostInfo);
            }
        }

        private void cbService_DropDown(object sender, EventArgs e)
        {
            this.RefreshServices();
        }

        private void RefreshServices()
        {
            var oMDNSService = AppServices.GetService<IMDNSService>();

            if (oMDNSService != null)
            {
                // The current service text is kept across the rebuild and put back, so opening the
                // list does not lose it. Without a service, the old items stay.
                var curValue = this.cbService.Text;
                this.cbService.Items.Clear();

                foreach (var service in oMDNSService.GetServiceFilters())
                    this.cbService.Items.Add(service);

                this.cbService.Text = curValue;
            }
        }

        /// <summary>
        /// SelectionChangeCommitted and TextUpdate fire only for user actions, not for Text set in
        /// code, so loading an endpoint through the setter raises nothing.
        /// </summary>
        private void cbService_SelectionChangeCommitted(object sender, EventArgs e)
        {
            this.RaiseEndPointChanged(this.EndPoint);
        }

        private void cbRemote_SelectionChangeCommitted(object sender, EventArgs e)
        {
            this.RaiseEndPointChanged(this.EndPoint);
        }

        private void cbRemote_TextChanged(object sender, EventArgs e)
        {
        }

        private void cbRemote_TextUpdate(object sender, EventArgs e)
        {
            this.RaiseEndPointChanged(this.EndPoint);
        }

        private void cbService_TextChanged(object sender, EventArgs e)
        {
        }

        private void cbService_TextUpdate(object sender, EventArgs e)
        {
            this.RaiseEndPointChanged(this.EndPoint);
        }

        private void llService_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            var targetService = AppServices.GetService<IMDNSService>();

            // Does nothing when no mDNS service is registered.
            targetService?.Manage(this);
        }

        #endregion 
    }
}
