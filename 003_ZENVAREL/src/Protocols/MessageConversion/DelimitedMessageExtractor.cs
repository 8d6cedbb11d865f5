using System;
using System.Linq;

namespace ZENVAREL.Protocols.MessageConversion
{
	/// <summary>
	/// This class takes an incoming stream of bytes and breaks it into
	/// messages.  These messages are delimited by the specified begin
	/// and end bytes.
	/// <para>
	/// This class stores some state and will only behave 
	/// reasonably if you constantly supply the byte stream to it
	/// in order.
	/// </para>
	/// </summary>
    public class DelimitedMessageExtractor 
	{
		/// <summary>
		/// Requests below 100 bytes are raised to 100 in the constructor.
		/// </summary>
		private const int DefaultMaximumMessageSize = 1024;
        private readonly byte[] m_aStartBytes;
		private readonly byte[] m_aEndBytes;
        private readonly byte[] m_aMessageBuffer;
	    private readonly bool m_bIgnoreEmptyMessages;
        private readonly bool m_bIncludeDelimitersInMessage;
	    private bool m_bMatchedStart;
	    private int m_nNextByte;
	    private bool m_bOverflow;

	    public DelimitedMessageExtractor(bool bIncludeDelimitersInMessage, int nMaxMessageSize = DefaultMaximumMessageSize)
            : this(bIncludeDelimitersInMessage, new byte[] { 0x7B }, new byte[] { 0x7D }, nMaxMessageSize)
	    {
	    }

        public DelimitedMessageExtractor(bool bIncludeDelimitersInMessage, byte[] aStartBytes, byte[] aEndBytes, int nMaxMessageSize = DefaultMaximumMessageSize)
		{
		    m_aStartBytes = aStartBytes ?? throw new ArgumentNullException(nameof(aStartBytes));
		    m_aEndBytes = aEndBytes ?? throw new ArgumentNullException(nameof(aEndBytes));

		    // never set too low of a maximum message size.
		    m_aMessageBuffer = new byte[Math.Max(100, nMaxMessageSize)];
			m_bIgnoreEmptyMessages = true;
			m_bIncludeDelimitersInMessage = bIncludeDelimitersInMessage;

			Reset();
		}

		public event Action<byte[]> DispatchPacket;

		/// <summary>
		/// Adds a byte[] to the buffer.  When an incoming byte matches
		/// one of the end bytes after a start byte has been seen, the message
		/// is dispatched.
		/// </summary>
        /// <param name="SourceData">The bytes to add to the extractor</param>
        public void ProcessPacket(byte[] SourceData)
		{
			ProcessPacket(SourceData, x => DispatchPacket?.Invoke(x));
		}


		/// <summary>
		/// Adds a byte[] to the buffer.  When an incoming byte matches
		/// one of the end bytes after a start byte has been seen, the message
		/// is passed to Dispatch.
		/// </summary>
		/// <param name="SourceData">The bytes to add to the extractor</param>
		/// <param name="Dispatch">Called with each complete message</param>
		public void ProcessPacket(byte[] SourceData, Action<byte[]> Dispatch)
		{
            foreach (var bInput in SourceData)
			{
                // A start byte always starts a new message, even in the middle of one, so the
                // partial message is dropped; start bytes can never appear inside a message.
                if (m_aStartBytes.Contains(bInput))
				{
					// reset the end of the buffer.
					m_nNextByte = 0;
					m_bMatchedStart = true;
					m_bOverflow = false;

					if (m_bIncludeDelimitersInMessage)
					{
						// append to buffer and move end over 1
						m_aMessageBuffer[m_nNextByte++] = bInput;
					}
				}
				else if (m_bMatchedStart == true)
				{
					// match end
					if (m_aEndBytes.Contains(bInput))
					{
                        // Empty messages are skipped. With delimiters, "{" alone gives m_nNextByte
                        // 1, so more than 1 byte is needed; without them, more than 0.
                        if(!m_bOverflow && 
                                (
                                    !m_bIgnoreEmptyMessages ||
                                    (m_nNextByte > 1 && m_bIncludeDelimitersInMessage) ||
                                    (m_nNextByte > 0 && !m_bIncludeDelimitersInMessage)
                                )
                            )
                        {
                            if (m_bIncludeDelimitersInMessage && !m_bOverflow)
                            {
                                m_aMessageBuffer[m_nNextByte++] = bInput;
                            }

                            // The result is copied out, so the dispatched array stays valid after
                            // the buffer is reused.
                            var data = m_aMessageBuffer.Take(m_nNextByte).ToArray();
                            Dispatch(data);
                        }
                        // After an end byte, bytes up to the next start byte are ignored.
                        Reset();
					}
					else if (!m_bOverflow)
					{
                        m_aMessageBuffer[m_nNextByte++] = bInput;
					}
				}

                // Once the buffer is full, the rest of the message is dropped, and so is its end
                // byte, which would write past the buffer, so the whole message is discarded.
                m_bOverflow = m_aMessageBuffer.Length <= m_nNextByte;
			}
		}

        protected void Reset()
		{
			m_bOverflow = false;
			m_bMatchedStart = false;
			m_nNextByte = 0;
		}
	}
}
