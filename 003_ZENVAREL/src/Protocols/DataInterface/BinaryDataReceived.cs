using System;

namespace ZENVAREL.Protocols.DataInterface
{
    /// <summary>
    /// An interface to any components the receive binary data from the serial port.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This is the primary Transient Data Receiver class when managing serial port 
    /// connections.  This class is used when a collection of data receivers is setup using
    /// the RegisterDataReceiver (for binary) interface of the serial port.
    ///</para>
    /// </remarks>
    public interface IBinaryDataReceived
    {
        /// <summary>
        /// This method is invoked when binary data is received.
        /// </summary>
        /// <param name="Context">End point that sent the data.</param>
        /// <param name="NewPacket">Updated data sent.</param>
        void ProcessData(IDataContext Context, Byte[] NewPacket);
    }

    /// <summary>
    /// Raised after a send, with the exact bytes that were written.
    /// </summary>
    public interface IBinaryDataSent
    {
        /// <summary>
        /// Invoked when data is successfully sent.
        /// </summary>
        /// <param name="SentData">Data block that was sent.</param>
        void ProcessData(Byte[] SentData);
    }
}
