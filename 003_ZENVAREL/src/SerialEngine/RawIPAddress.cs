/*
 * Describes an endpoint by a literal IP address and port, so resolving never contacts DNS and just
 * hands back the stored value. The stored IPEndPoint is never shared with callers: the
 * constructors build their own, and EndPoint returns a fresh copy. Saved XML uses "ip-address" and
 * "port" attributes.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;

namespace ZENVAREL.SerialEngine
{
    /// <summary>This endpoint addresses uses a raw IPv4/IPv6 address (not subject to DNS resolution).</summary>
    public class RawIPAddress : IPEndPointAddressBase, IInternetAddress
    {
        internal const string Id = "raw";
        readonly IPEndPoint m_EndPoint;

        public static RawIPAddress LocalHost(int nPort) { return new RawIPAddress(new IPAddress(new byte[] { 127, 0, 0, 1 }), nPort); }

        public RawIPAddress()
        {
            // The parameterless default is loopback on port 23.
            m_EndPoint = new IPEndPoint(new IPAddress(new byte[] { 127, 0, 0, 1 }), 23);
        }

        public RawIPAddress(IPAddress Address, int nPort)
        {
            if (Address == null) { throw new ArgumentNullException(nameof(Address)); }
            // IPEndPoint rejects ports outside 0 to 65535 with ArgumentOutOfRangeException.
            m_EndPoint = new IPEndPoint(Address, nPort);
        }

        public RawIPAddress(IPEndPoint ep)
        {
            // A copy, so later changes to the caller's endpoint do not reach this address.
            m_EndPoint = new IPEndPoint((ep ?? throw new ArgumentNullException(nameof(ep))).Address, ep.Port);
        }

        internal RawIPAddress(XmlNode xnEndPoint)
        {
            // IPAddress.Parse accepts dotted IPv4 or IPv6 text and throws FormatException on
            // anything else.
            var ipAddr = IPAddress.Parse(xnEndPoint.Attributes["ip-address"].Value);
            int nPort = XmlConvert.ToInt32(xnEndPoint.Attributes["port"].Value);
            m_EndPoint = new IPEndPoint(ipAddr, nPort);
        }

        internal RawIPAddress(XElement xe)
        {
            var ipAddr = IPAddress.Parse(xe.Attributes("ip-address").First().Value);
            int nPort = XmlConvert.ToInt32(xe.Attributes("port").First().Value);
            m_EndPoint = new IPEndPoint(ipAddr, nPort);
        }

        /// <summary>
        /// A fresh copy on every read; callers may change the returned object freely.
        /// </summary>
        public IPEndPoint EndPoint => new IPEndPoint(m_EndPoint.Address, m_EndPoint.Port);

        #region IInternetAddress Members

        public string Server => m_EndPoint.Address.ToString(); // This formats the IP address in the form you'd expect

        public int Port => m_EndPoint.Port;

        #endregion

        public override Task<IPEndPoint> ResolveAsync()
        {
            return Task.FromResult(EndPoint);
        }

        public override IPEndPoint Resolve()
        {
            return EndPoint;
        }

        public override string GetTypeId()
        {
            return Id;
        }

        protected override void WriteProperties(XmlWriter xwOut)
        {
            xwOut.WriteAttributeString("ip-address", m_EndPoint.Address.ToString());
            xwOut.WriteAttributeString("port", XmlConvert.ToString(m_EndPoint.Port));
        }

        protected override void WriteProperties(XElement xe)
        {
            xe.Add(new XAttribute("ip-address", m_EndPoint.Address.ToString()), new XAttribute("port", XmlConvert.ToString(m_EndPoint.Port)));
        }

        public override bool Equals(IEndPointAddress other)
        {
            RawIPAddress ripOther = other as RawIPAddress;
            // IPEndPoint equality compares both address and port.
            return ripOther != null && m_EndPoint.Equals(ripOther.EndPoint);
        }

        public override int GetHashCode()
        {
            return m_EndPoint.GetHashCode();
        }

        public override string ToString()
        {
            return m_EndPoint.ToString();
        }
    }
}
