using ZENVAREL.Persistence;
using System;

namespace ZENVAREL.SerialEngine.Simulation
{
    /// <summary>
    /// Provide the ability to create a data stream of simulated data from a file.
    /// </summary>
    public interface IVirtualStream
    {
        /// <summary>
        /// Access the simulated port.
        /// </summary>
        /// <returns>Simulation port.</returns>
        ISerialPort GetPort ();

        /// <summary>
        /// Persist this object.
        /// </summary>
        /// <param name="sw">Destination for persistence.</param>
        void Save (IStoreWriter sw);
        /// <summary>
        /// Restore this object from storage.
        /// </summary>
        /// <param name="reader">Source.</param>
        void Load (IStoreReader reader);

        /// <summary>
        /// The instance ID of this object (used for collections).
        /// </summary>
        String InstanceId { get; }
        /// <summary>
        /// The display name for this object.
        /// </summary>
        String Name { get; }

        /// <summary>
        /// Raised with the new name when Name changes.
        /// </summary>
        event EventHandler<EventValueArgs<String>> NameChanged;
        /// <summary>
        /// Provide a type mask for supported engines.
        /// </summary>
        Int32 SupportedSource { get; }
    }
}
