using System;
using System.Collections.Generic;

namespace ZENVAREL.Protocols
{
    /// <summary>
    /// A message made of one or more binary blocks.
    /// </summary>
    public interface IMessage
    {
        /// <summary>
        /// Visit each block of the message in order.
        /// </summary>
        /// <returns>Enumerable of data blocks.</returns>
        IEnumerable<Byte[]> GetBlockIterator();

        /// <summary>
        /// Indicate if the message holds no data.
        /// </summary>
        Boolean IsEmpty { get; }
    }
}
