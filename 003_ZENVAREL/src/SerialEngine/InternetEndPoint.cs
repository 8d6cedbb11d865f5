/*
 * Data end point that sends to one remote internet address through a given internet source. Write
 * resolves the address again on every call and passes the bytes to the source. Two end points are
 * equal only when they share the same source instance and hold equal addresses.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using ZENVAREL.Protocols;

namespace ZENVAREL.SerialEngine
{
    class InternetEndPoint : IDataEndPoint, IEquatable<IDataEndPoint>
    {
        readonly IInternetSource m_Port;
        readonly IInternetAddress m_RemoteAddress;

        internal InternetEndPoint(IInternetAddress RemoteAddress, IInternetSource Port)
        {
            this.m_Port = Port ?? throw new ArgumentNullException("Port");

            this.m_RemoteAddress = RemoteAddress ?? throw new ArgumentNullException("RemoteAddress");
        }

        #region IDataEndPoint Members

        public bool Writeable
        {
            // Writable depends only on the source's connection, not on whether the address
            // resolves.
            get { return this.m_Port.IsConnected; }
        }

        public IEndPointAddress Address

        {
            get { return this.m_RemoteAddress; }
        }

        public void Write(byte[] abyData)
        {
            // Null or empty data returns before any address resolution.
            if (abyData == null || abyData.Length == 0)
                return;

            IPEndPoint Address = ResolveIPAddress(m_RemoteAddress);
            m_Port.Write(Address, abyData, 0, abyData.Length);
        }

        public bool Equals(IDataEndPoint other)
        {
            InternetEndPoint Convert = other as InternetEndPoint;
            // The source is compared by reference and the address by its own Equals.
            return Convert != null
                && m_Port == Convert.m_Port
                && m_RemoteAddress.Equals(Convert.m_RemoteAddress);
        }

        public string DisplayName
        {
            get { return this.m_RemoteAddress.ToString(); }
        }
        #endregion

        private IPEndPoint ResolveIPAddress(IInternetAddress Destination)
        {
            if (Destination == null) throw new ArgumentNullException("Destination");

            // Runs the async resolve on the thread pool and blocks on Result, so Write waits for
            // resolution, and a failure surfaces as an AggregateException.
            return Task.Run(() => Destination.ResolveAsync())
                .Result;
        }
    }
}
