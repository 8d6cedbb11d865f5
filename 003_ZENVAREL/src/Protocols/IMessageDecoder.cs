using System;

namespace ZENVAREL.Protocols
{
    /// <summary>
    /// A common interface for source stream decoders.
    /// </summary>
    /// <remarks>
    /// <para>This represents an interface that must be implemented if a data source is to be decoded for support some other data stream.</para>
    /// <para>For example, this is required if your stream must support binary XBee communications.</para>
    /// </remarks>
    public interface IMessageDecoder : IDisposable
    {
        /// <summary>
        /// Process the next bytes from the data source.
        /// </summary>
        /// <param name="abyNewPacket">Newest data.</param>
        void ProcessPacket(Byte[] abyNewPacket);

        /// <summary>
        /// A string identifier for this Decoder.
        /// </summary>
        String Id { get; }
    }
}
