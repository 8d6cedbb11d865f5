using System;
using System.Collections.Generic;
using ZENVAREL.Persistence;

namespace ZENVAREL.SerialEngine.Simulation
{
    /// <summary>
    /// Maintain a collection of all simulated data streams.
    /// </summary>
    public interface IVirtualStreamManager
    {
        /// <summary>
        /// Search for a named stream.
        /// </summary>
        /// <param name="strKey"><see cref="IVirtualStream.InstanceId"/> to find.</param>
        /// <param name="ss">[Optional] If not null, this narrows the search to a specific source.</param>
        /// <returns>
        /// <see cref="IVirtualStream"/> with matching criteria, else null.
        /// </returns>
        IVirtualStream FindStream(String strKey, SerialSource ss);
        /// <summary>
        /// Visit all streams.
        /// </summary>
        IEnumerable<IVirtualStream> Streams { get; }
        /// <summary>
        /// Provide access to all streams that are compatible with a specific source type.
        /// </summary>
        /// <param name="ss">Source type to check</param>
        /// <returns>Dynamic collection of the relevant streams.</returns>
        IEnumerable<IVirtualStream> GetStreamsFor(SerialSource ss);
    }
}
