/*
 * Base for encoders that hold an id; the constructor throws ArgumentNullException for a null or
 * empty id.
 */
using System;

namespace ZENVAREL.Protocols
{
    /// <summary>
    /// Base implementation for a message encoder
    /// </summary>
    public class MessageEncoder : IMessageEncoder
    {
        protected MessageEncoder(string strId)
        {
            if (string.IsNullOrEmpty(strId))
            {
                throw new ArgumentNullException(nameof(strId));
            }
            Id = strId;
        }

        public string Id { get; private set; }
    }
}
