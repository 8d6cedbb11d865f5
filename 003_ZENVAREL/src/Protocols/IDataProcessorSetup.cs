using ZENVAREL.SerialEngine;
using System;

namespace ZENVAREL.Protocols
{
    /// <summary>
    /// Manage the decoders for a particular endpoint.
    /// </summary>
    public interface IDataProcessorSetup
    {
        /// <summary>
        /// The end point this setup manages decoders for.
        /// </summary>
        IEndPointAddress Address { get; }
        DataContext Context { get; }
        DataDestinationManager DataDestinations { get; }

        /// <summary>
        /// Ensure that a given decoder is installed.
        /// </summary>
        /// <param name="strDecoderId">ID of decoder to install.</param>
        /// <param name="pf">Decoder factory.</param>
        void EnsureDecoderIsInstalled(String strDecoderId, IDecoderFactory pf);
        /// <summary>
        /// Remove the decoder with the given ID from the stream.
        /// </summary>
        /// <param name="strEncoderId">String ID of decoder to remove.</param>
        void RemoveDecoder(String strEncoderId);
    }
}
