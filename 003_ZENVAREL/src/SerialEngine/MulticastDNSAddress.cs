/*
 * Describes an endpoint by a multicast DNS service name, made of a host and a service type. It
 * resolves that name through an IMDNSService looked up in AppServices at resolve time. Saved XML
 * uses "host" and "service-type" attributes, which the internal constructors read and
 * WriteProperties writes. Equality, hashing and text all come from the wrapped service name.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using ZENVAREL.Services;

namespace ZENVAREL.SerialEngine
{
    /// <summary>This endpoint address supports multicast DNS names, often used with custom hardware devices that support the ethernet connectivity features of an RS232 port.</summary>
    public class MulticastDNSAddress : IPEndPointAddressBase, IInternetAddress, IBroadcastedServiceAddress
    {
        internal const string Id = "mDNS";
        readonly MulticastDNSServiceName m_Service;

        public MulticastDNSAddress(MulticastDNSServiceName Name)
        {
            m_Service = Name ?? throw new ArgumentNullException(nameof(Name));
        }

        public MulticastDNSAddress(string strHostName, string strServiceType)
        {
            m_Service = new MulticastDNSServiceName(strHostName, strServiceType);
        }

        internal MulticastDNSAddress(XmlNode xnEndPoint)
        {
            string strHost = xnEndPoint.Attributes["host"].Value;
            string strServiceType = xnEndPoint.Attributes["service-type"].Value;
            m_Service = new MulticastDNSServiceName(strHost, strServiceType);
        }

        internal MulticastDNSAddress(XElement xe)
        {
            string strHost = xe.Attributes("host").First().Value;
            string strServiceType = xe.Attributes("service-type").First().Value;
            m_Service = new MulticastDNSServiceName(strHost, strServiceType);
        }

        public MulticastDNSServiceName Service => m_Service;
        public override Task<IPEndPoint> ResolveAsync()
        {
            // Resolve runs before the task is built, so the lookup happens on the caller's thread
            // and any exception is thrown directly rather than through a faulted task.
            return Task.FromResult(Resolve());
        }

        public override IPEndPoint Resolve()
        {
            // Throws InvalidOperationException when no resolver is registered, and
            // SerialConnectionException when the resolver returns null for this name.
            var svcMDNS = AppServices.GetService<IMDNSService>() ?? throw new InvalidOperationException("No mDNS resolver available");
            return svcMDNS.ResolveService(m_Service) ?? throw new SerialConnectionException($"Unable to resolve {m_Service}");
        }

        public override string GetTypeId()
        {
            return Id;
        }

        protected override void WriteProperties(XmlWriter xwOut)
        {
            xwOut.WriteAttributeString("host", m_Service.HostName);
            xwOut.WriteAttributeString("service-type", m_Service.ServiceType);
        }

        protected override void WriteProperties(XElement xe)
        {
            xe.Add(new XAttribute("host", m_Service.HostName), new XAttribute("service-type", m_Service.ServiceType));
        }

        public override bool Equals(IEndPointAddress other)
        {
            MulticastDNSAddress mdnsOther = other as MulticastDNSAddress;
            // Equality delegates to the service name's Equals, so two addresses match exactly when
            // their names do.
            return mdnsOther != null && m_Service.Equals(mdnsOther.m_Service);
        }

        public override int GetHashCode()
        {
            return m_Service.GetHashCode();
        }

        public override string ToString()
        {
            return m_Service.ToString();
        }

        public string EndPointText => m_Service.ToString();

        /// <summary>
        /// Each read performs a full resolve, so it can be slow and can throw the same exceptions
        /// as Resolve.
        /// </summary>
        public int Port => Resolve().Port;

        public string Server => m_Service.HostName;
    }
}
