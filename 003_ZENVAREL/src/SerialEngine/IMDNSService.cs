using System;
using System.Collections.Generic;
using System.Net;
using System.Windows.Forms;

namespace ZENVAREL.SerialEngine
{
    /// <summary>
    /// Provide ability to discover and resolve service names to IP and port.
    /// </summary>
    public interface IMDNSService
    {
        /// <summary>
        /// Convert a multicast DNS service name to an IP end point.
        /// </summary>
        /// <param name="Name">Name to convert.</param>
        /// <returns><see cref="IPEndPoint"/>If found, null otherwise.</returns>
        IPEndPoint ResolveService(MulticastDNSServiceName Name);
        /// <summary>
        /// Provide any service filters that are in place.
        /// </summary>
        /// <returns>Filter collection.</returns>
        IReadOnlyCollection<String> GetServiceFilters();
        /// <summary>
        /// Services that have been identified for interest.
        /// </summary>
        /// <returns>Collection of services.</returns>
        IReadOnlyCollection<MulticastDNSServiceName> GetAdvertisedServices();
        /// <summary>
        /// Prompt to manage the MDNS list of repositories
        /// </summary>
        /// <param name="hParent"></param>
        void Manage(IWin32Window hParent);
        /// <summary>
        /// Start the operation of browsing for MDNS devices.
        /// </summary>
        /// <remarks>
        /// By default, this service will not bind to listen to available services.  This
        /// call starts the default browsing operation.
        /// </remarks>
        void AutoStartBrowsing();
    }
}
