using System;
using System.Net;

namespace ZENVAREL.SerialEngine
{
    /// <summary>
    /// A network source that can send data to an IP end point.
    /// </summary>
    public interface IInternetSource : INetworkSource
    {
        /// <summary>
        /// Send a block of data to the given destination.
        /// </summary>
        /// <param name="Destination">Where to send the data.</param>
        /// <param name="abyData">Data source.</param>
        /// <param name="nOffset">Offset into buffer.</param>
        /// <param name="nCount">Byte count to send.</param>
        void Write(IPEndPoint Destination, Byte[] abyData, Int32 nOffset, Int32 nCount);
    }
}
