using System;

namespace ZENVAREL.SerialEngine
{
    /// <summary>
    /// Provide access to the current source and its connection changes.
    /// </summary>
    public interface ISerialSourceProvider
    {
        /// <summary>
        /// The current source.
        /// </summary>
        SerialSource Source { get; }

        /// <summary>
        /// Raised when the current source changes.
        /// </summary>
        event EventHandler<SerialSourceEventArgs> SourceChanged;

        /// <summary>
        /// Raised when the connection state of the source changes.
        /// </summary>
        event EventHandler<ConnectionStateChanged> ConnectionStateChanged;
    }
}
