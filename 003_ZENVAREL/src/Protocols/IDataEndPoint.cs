using ZENVAREL.SerialEngine;
using System;

namespace ZENVAREL.Protocols
{
    /// <summary>
    /// Provide the ability to write data to a specific data address.
    /// </summary>
    public interface IDataEndPoint : IEquatable<IDataEndPoint>
    {
        /// <summary>
        /// Indicate if data can be written to this end point.
        /// </summary>
        Boolean Writeable { get; }

        /// <summary>
        /// Write the given data to the endpoint destination.
        /// </summary>
        /// <param name="abyData">Data to write.</param>
        void Write(Byte[] abyData);

        /// <summary>
        /// String display name for this endpoint.
        /// </summary>
        String DisplayName { get; }

        /// <summary>
        /// Return the <see cref="IEndPointAddress"/> of this end point.
        /// </summary>
        IEndPointAddress Address { get; }
    }
}
