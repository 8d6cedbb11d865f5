/*
 * Read-only diagnostic view of one data processor: its address, active decoder ids and
 * destinations.
 */
using System.Collections.Generic;
using ZENVAREL.SerialEngine;

namespace ZENVAREL.Protocols
{
    public interface IDataProcessorDiagnostics
    {
        IReadOnlyCollection<string> ActiveDecoders { get; }
        IEndPointAddress Address { get; }
        DataDestinationManager DataDestinations { get; }
    }
}
