/*
 * Describes a network endpoint by host name and port, and turns it into an IPEndPoint by DNS
 * lookup when resolved. It can be built directly or from saved XML attributes "server-name" and
 * "port-number". WriteProperties writes the same attribute names back, so the readers and writers
 * must stay in step. Lookup failures, whether an empty result or a SocketException, surface as
 * SerialConnectionException, so callers handle one exception type.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;

namespace ZENVAREL.SerialEngine
{
    /// <summary>This class allows an IP endpoint to be identified by using a DNS name. As you might expect, name resolution happens through DNS.</summary>
    public class DNSAddress : IPEndPointAddressBase, IInternetAddress
    {
        /// <summary>
        /// Type id written into the saved "type" attribute; the base class matches it to pick this
        /// class when loading.
        /// </summary>
        internal const string Id = "DNS";

        public string Server { get; }

        public int Port { get; }

        /// <summary>Create a new instance of DNSAddress</summary>
        /// <param name="strServerName">The server name to use</param>
        /// <param name="nPort">The port number to use</param>
        public DNSAddress(string strServerName, int nPort)
        {
            // A null name becomes empty, so GetHashCode and ToString never see a null Server from
            // this constructor.
            Server = strServerName ?? String.Empty;
            Port = nPort;
        }

        internal DNSAddress(XmlNode xnNode)
        {
            if (xnNode == null) { throw new ArgumentNullException(nameof(xnNode)); }
            Server = xnNode.Attributes["server-name"].Value;
            // XmlConvert parses with invariant rules, so a port saved as "8080" loads the same
            // under any culture.
            Port = XmlConvert.ToInt32(xnNode.Attributes["port-number"].Value);
        }

        internal DNSAddress(XElement xe)
        {
            Server = xe.Attributes("server-name").First().Value;
            Port = XmlConvert.ToInt32(xe.Attributes("port-number").First().Value);
        }

        #region IPEndPointAddressBase Members

        public async override Task<IPEndPoint> ResolveAsync()
        {
            try
            {
                IPAddress[] aIPs = await Dns.GetHostAddressesAsync(Server);
                if (aIPs == null || aIPs.Length == 0)
                {
                    throw new SerialConnectionException($"Host not found: {Server}");
                }

                // Only the first returned address is used, in the order DNS gave them; for a host
                // with both IPv6 and IPv4 addresses, the family of that first entry decides.
                return new IPEndPoint(aIPs[0], Port);
            }
            catch (SocketException sx)
            {
                // Wrapping keeps the socket error text as the message and the original exception
                // as the inner exception.
                throw new SerialConnectionException(sx.Message, sx);
            }
        }

        public override IPEndPoint Resolve()
        {
            try
            {
                IPAddress[] aIPs = Dns.GetHostAddresses(Server);
                if (aIPs == null || aIPs.Length == 0)
                {
                    throw new SerialConnectionException($"Host not found: {Server}");
                }

                return new IPEndPoint(aIPs[0], Port);
            }
            catch (SocketException sx)
            {
                throw new SerialConnectionException(sx.Message, sx);
            }
        }

        public override string GetTypeId()
        {
            return Id;
        }

        protected override void WriteProperties(XmlWriter xwOut)
        {
            xwOut.WriteAttributeString("server-name", Server);
            xwOut.WriteAttributeString("port-number", XmlConvert.ToString(Port));
        }

        protected override void WriteProperties(XElement xe)
        {
            xe.Add(new XAttribute("server-name", Server), new XAttribute("port-number", Port));
        }
        #endregion

        public override string ToString()
        {
            return $"{Server}:{Port}";
        }

        public override bool Equals(IEndPointAddress other)
        {
            DNSAddress dnsOther = other as DNSAddress;
            // Names compare ordinally and case-sensitively, so "Host" and "host" with equal ports
            // are different addresses.
            return dnsOther != null && dnsOther.Port == Port && string.Equals(dnsOther.Server, Server);
        }

        public override int GetHashCode()
        {
            return Server.GetHashCode() ^ Port;
        }
    }
}
