using ZENVAREL.Protocols.DataInterface;
using System;
using System.Linq;

namespace ZENVAREL.Protocols
{
    #region Destinations for binary data.
    /// <summary>
    /// Provide the ability to send a binary protocol from application.
    /// </summary>
    public interface IBinaryDestination
    {
        /// <summary>
        /// The IMessage overload lets an implementation send the blocks itself; the transmit queue
        /// uses the byte overload.
        /// </summary>
        void Send(IDataContext Context, Byte[] abyData);
        void Send(IDataContext Context, IMessage Msg);
    }

    /// <summary>
    /// Provide the ability to send ASCII protocol from application.
    /// </summary>
    public interface IASCIIDestination : IMessageEncoder
    {
        /// <summary>
        /// Char and String overloads of the same ASCII send.
        /// </summary>
        void Send(IDataContext Context, Char[] achData);
        void Send(IDataContext Context, String strData);
    }
    #endregion

    #region Application level coder/decoders
    /// <summary>
    /// Provide the ability to send Base64 protocol from application.
    /// </summary>
    public interface IBase64Destination: IMessageEncoder
    {
        void Send(IDataContext Context, Byte[] abyData);
        /// <summary>
        /// Sends abyData from nOffset for nLength bytes, encoded as Base64.
        /// </summary>
        void Send(IDataContext Context, Byte[] abyData, Int32 nOffset, Int32 nLength);
        void Send(IDataContext Context, String strData);
    }
    #endregion
}
