using System;
using ZENVAREL.Protocols;

namespace ZENVAREL.SerialEngine.Protocols
{
    /// <summary>
    /// A simple dead end store.
    /// </summary>
    /// <remarks>
    /// <para>This data destination throws away all data.</para>
    /// </remarks>
    public class DeadEnd : ZENVAREL.Protocols.IDataEndPoint
    {
        #region IDataEndPoint Members

        /// <summary>
        /// Always FALSE for DeadEnd.
        /// </summary>
        public bool Writeable => false;

        /// <summary>
        /// "Dead End".
        /// </summary>
        public String DisplayName => "Dead End";

        /// <summary>
        /// Null because a dead end has no address; callers must allow for a null address.
        /// </summary>
        public IEndPointAddress Address {
            get { return null; }
        }

        #endregion
        #region IEquatable<IDataEndPoint> Members

        /// <summary>
        /// Every DeadEnd equals every other DeadEnd, so any two instances are treated as the same
        /// end point.
        /// </summary>
        public Boolean Equals(ZENVAREL.Protocols.IDataEndPoint other)
        {
            return other is DeadEnd;
        }

        #endregion

        #region IDataEndPoint Members

        /// <summary>
        /// Do nothing with this data.
        /// </summary>
        /// <param name="abyData"></param>
        public void Write(Byte[] abyData)
        {
        }

        #endregion
    }
}
