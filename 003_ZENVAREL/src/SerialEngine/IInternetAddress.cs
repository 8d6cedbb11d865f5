using ZENVAREL.Protocols;
using System;
using System.Net;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;

namespace ZENVAREL.SerialEngine
{
    public interface IInternetAddress : IEndPointAddress,IEquatable<IEndPointAddress>,IEquatable<IInternetAddress>
    {
        /// <summary>
        /// The "type" attribute saved with the address, which IPEndPointAddressBase.Create reads back.
        /// </summary>
        String GetTypeId();
        /// <summary>
        /// Resolution may do a DNS lookup; the async form keeps the UI thread free.
        /// </summary>
        Task<IPEndPoint> ResolveAsync();
        IPEndPoint Resolve();
        void Save(XmlWriter xwOut);
        XElement ToXElement();
        /// <summary>
        /// Server name.
        /// </summary>
        String Server { get; }
        /// <summary>
        /// TCP service port.
        /// </summary>
        Int32 Port { get; }
    }
}
