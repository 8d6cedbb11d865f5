/*
 * Wraps one serial source as a data endpoint that can be written to, and can be marked read-only.
 * Two endpoints are equal when they wrap the same source instance, and the hash is that source's
 * Id.
 */
using ZENVAREL.Protocols;
using System;

namespace ZENVAREL.SerialEngine
{
    public class SingleChannelEndPoint : IDataEndPoint, IEquatable<IDataEndPoint>
	{
		private readonly SerialSource m_Port;
		private readonly bool m_bReadOnly;

		public SingleChannelEndPoint(SerialSource Port, bool bReadOnly = false)
		{
			m_Port = Port ?? throw new ArgumentNullException("Port");
			m_bReadOnly = bReadOnly;
		}

		#region IDataEndPoint Members

		/// <summary>
		/// Writable needs both write permission and a connected port.
		/// </summary>
		public bool Writeable => !m_bReadOnly && m_Port.IsConnected;

        /// <summary>
        /// Only the read-only flag is checked here; a closed port is left to the port's own Write.
        /// </summary>
        public void Write(byte[] abyData)
        {
            if (m_bReadOnly)
                throw new SerialConnectionException(DisplayName + " is readonly");

            m_Port.Write(abyData, 0, abyData.Length);
        }

        /// <summary>
        /// Any endpoint that is not a SingleChannelEndPoint becomes null here, and so compares
        /// unequal.
        /// </summary>
        public bool Equals(IDataEndPoint other)
		{
			return Equals(other as SingleChannelEndPoint);
		}

		public bool Equals(SingleChannelEndPoint other)
		{
			return other != null && other.m_Port == m_Port;
		}


		public int HashCode
		{
			get { return m_Port.Id; }
		}

		public string DisplayName
		{
			get { return m_Port.DisplayName; }
		}

		/// <summary>
		/// Builds a new ConnectorEndPoint for the port on each read.
		/// </summary>
		public IEndPointAddress Address => new ConnectorEndPoint(m_Port);

        #endregion
	}
}
