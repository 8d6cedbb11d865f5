using System;
using System.Collections.Generic;
using ZENVAREL.SerialEngine;

namespace ZENVAREL.Protocols
{
    /// <summary>
    /// External interface of DataProcessorManager.
    /// </summary>
    /// <remarks>
    /// <para>This is the primary class used to manage all of the decoders for a single data source.</para>
    /// <para>This class provides a single instance that can be referenced by any object that requires 
    /// access to all incoming data regardless of endpoints.</para>
    /// </remarks>
    public interface IDataProcessorManager : IDisposable
    {
        /// <summary>
        /// Create a final destination for dispatched messages. 
        /// </summary>
        /// <remarks>
        /// <para>Typically dispatched messages are provided to the application, but a dispatch target can be provided for a chain
        /// of decoders, so that decoded messages become raw data for another.</para>
        /// </remarks>
        /// <param name="Target"></param>
        void AddDispatchTarget(IDataProcessorManager Target);

        /// <summary>
        /// Activate all decoders associated with these protocols.
        /// </summary>
        /// <param name="astrProtocolIds">String IDs of protocols to activate.</param>
        void InstallProtocols(params String[] astrProtocolIds);

        /// <summary>
        /// Decoder destinations.
        /// </summary>
        DataDestinationManager SourceDataDestinations { get; }

        /// <summary>
        /// Remove a chained manager.
        /// </summary>
        /// <param name="Target">Manager to remove.</param>
        void RemoveDispatchTarget(IDataProcessorManager Target);

        /// <summary>
        /// Known end points for the data source.
        /// </summary>
        IReadOnlyCollection<IEndPointAddress> KnownEndPoints { get; }
        /// <summary>
        /// Notify all destinations of an error.
        /// </summary>
        /// <param name="ex">Error that occurred.</param>
        void NotifyConnectionError(Exception ex);
        /// <summary>
        /// The context used when data has no specific end point.
        /// </summary>
        IDataContext DefaultDataContext { get; }
    }

    /// <summary>
    /// Read-only view of a manager for diagnostic displays.
    /// </summary>
    public interface IDataProcessorManagerDiagnostics
    {
        IReadOnlyCollection<IEndPointAddress> KnownEndPoints { get; }
        DataDestinationManager SourceDataDestinations { get; }
        IDataContext DefaultDataContext { get; }
        IReadOnlyCollection<IDataProcessorDiagnostics> DataProcessors { get; }
    }
}
