using System;

namespace ZENVAREL.SerialEngine
{
    /// <summary>This end point address identifies a SerialSource using a software connection. It will never resolve.</summary>
    public class ConnectorEndPoint : IEndPointAddress
    {
        private readonly SerialSource m_Source;

        public ConnectorEndPoint(SerialSource src)
        {
            // A null source is rejected so Equals can compare m_Source without a null check.
            m_Source = src ?? throw new ArgumentNullException(nameof(src));
        }

        #region IEquatable<IEndPointAddress> Members

        /// <summary>Checks for equality against another endpoint address object. Consider this internal and don't use.</summary>
        /// <param name="other">The other endpoint to compare against.</param>
        /// <returns>Equality status</returns>
        public bool Equals(IEndPointAddress other)
        {
            var epSrc = other as ConnectorEndPoint;
            return epSrc != null && m_Source == epSrc.m_Source;
        }

        #endregion
    }
}
