using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;

namespace ZENVAREL.SerialEngine
{
    /// <summary>
    /// Base for saveable IP endpoints. GetTypeId picks the "type" attribute that Create switches
    /// on, so each derived Id must be unique and must stay stable across saved files.
    /// </summary>
    public abstract class IPEndPointAddressBase
    {
        /// <summary>Called in derived classes to create a type identifier string used to determine which derived class to instantiate when loading saved connection definitions.</summary>
        /// <returns>A string containing a derived-class-type-specific id</returns>
        public abstract string GetTypeId();

        /// <summary>Called by Save() to serialize the derived class's own properties</summary>
        /// <param name="xwOut">An xml output stream positioned just after the saved type id.</param>
        protected abstract void WriteProperties(XmlWriter xwOut);
        protected abstract void WriteProperties(XElement xe);

        #region IInternetAddress Members

        /// <summary>Resolves the current endpoint to a real IP address and port. Asynchronous version.</summary>
        /// <returns>The resolved IP end point.</returns>
        public abstract Task<IPEndPoint> ResolveAsync();

        /// <summary>Resolves the current endpoint to a real IP address and port. Synchronous version.</summary>
        /// <returns>The resolved IP end point.</returns>
        public abstract IPEndPoint Resolve();

        /// <summary>Checks for equality against another endpoint address object.</summary>
        /// <param name="other">The other endpoint to compare against.</param>
        /// <returns>Equality status</returns>
        public abstract bool Equals(IEndPointAddress other);

        #endregion

        /// <summary>Saves the current state of the endpoint in XML format.</summary>
        /// <param name="xwOut">The destination for the state XML</param>
        public void Save(XmlWriter xwOut)
        {
            // Writes <end-point type="..."> followed by the derived attributes; the XmlNode Create
            // reads back this same layout.
            xwOut.WriteStartElement("end-point");
            xwOut.WriteAttributeString("type", GetTypeId());
            WriteProperties(xwOut);
            xwOut.WriteEndElement();
        }

        public XElement ToXElement()
        {
            XElement xeResult = new XElement("end-point", 
                new XAttribute("type", GetTypeId()));
            WriteProperties(xeResult);
            return xeResult;
        }

        public static IInternetAddress Create(XmlNode xnData)
        {
            // Expects xnData to be the parent of <end-point>. A missing element or type attribute
            // throws NullReferenceException.
            XmlNode xnEndPoint = xnData.SelectSingleNode("end-point");
            string strType = xnEndPoint.Attributes["type"].Value;
            switch (strType)
            {
                case DNSAddress.Id:
                    return new DNSAddress(xnEndPoint);

                case MulticastDNSAddress.Id:
                    return new MulticastDNSAddress(xnEndPoint);

                case RawIPAddress.Id:
                    return new RawIPAddress(xnEndPoint);

                default:
                    throw new SerialEngineException($"Unrecognized end point type: {strType}");
            }
        }

        /// <summary>
        /// Unlike the XmlNode overload, xe must be the &lt;end-point&gt; element itself.
        /// </summary>
        public static IInternetAddress Create(XElement xe)
        {
            string strType = xe.Attributes("type").First().Value;
            switch (strType)
            {
                case DNSAddress.Id:
                    return new DNSAddress(xe);

                case MulticastDNSAddress.Id:
                    return new MulticastDNSAddress(xe);

                case RawIPAddress.Id:
                    return new RawIPAddress(xe);

                default:
                    throw new SerialEngineException($"Unrecognized end point type: {strType}");
            }
        }

        #region IEquatable<IInternetAddress> Members

        /// <summary>Tests this IP address for equality with another, derived from the type id</summary>
        /// <param name="other">The other address to compare</param>
        /// <returns>True if both are equal, false if not</returns>
        public bool Equals(IInternetAddress other)
        {
            // The type-id check stops endpoints of different kinds from comparing equal before the
            // derived Equals runs.
            return other != null && string.Equals(other.GetTypeId(), GetTypeId(), StringComparison.Ordinal)
                && Equals((IEndPointAddress)other);
        }
        #endregion
    }
}
