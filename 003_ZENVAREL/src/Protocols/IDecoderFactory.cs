using ZENVAREL.SerialEngine;
using System;

namespace ZENVAREL.Protocols
{
    /// <summary>
    /// Returns null when it does not know strDecoderId, so callers must check the result.
    /// </summary>
    public interface IDecoderFactory
    {
        /// <summary>
        /// Create a new message <see cref="IMessageDecoder"/> object based on the given parameters.
        /// </summary>
        /// <param name="strDecoderId">Decoder ID, must match <see cref="IMessageDecoder.Id"/></param>
        /// <param name="dc">End point associated.</param>
        /// <param name="Dispatcher">Dispatcher for decoded messages.</param>
        /// <returns>A newly created decoder, or null.</returns>
        IMessageDecoder CreateMessageDecoder(String strDecoderId, IDataContext dc, IMessageDispatcher Dispatcher);
    }
}
