using System.Text;

namespace ZENVAREL.Protocols
{
    /// <summary>
    /// This class encodes data and sends it to the underlying source.
    /// It will base 64 encode it and pass it down the pipe.
    /// </summary>
    [MessageEncoder(typeof(IBase64Destination), EncoderId, "MegunoLink Base 64 binary encoder")]
    public class Base64Destination : MessageEncoder, IBase64Destination
    {
        public const string EncoderId = "MLP.Enc.Base64";

        public Base64Destination()
            : base(EncoderId)
        {
        }

        /// <summary>
        /// Non-ASCII characters become question marks before Base64 encoding, so only 7-bit text
        /// survives the round trip.
        /// </summary>
        public void Send(IDataContext Context, string strData)
        {
            Send(Context, Encoding.ASCII.GetBytes(strData));
        }

        public void Send(IDataContext Context, byte[] abyData)
        {
            Send(Context, abyData, 0, abyData.Length);
        }

        /// <summary>
        /// The encoded bytes go to every IBinaryDestination on the context; none being connected is
        /// not reported.
        /// </summary>
        public void Send(IDataContext Context, byte[] abyData, int nOffset, int nLength)
        {
            // Only the nOffset..nOffset+nLength slice is encoded, so callers can send part of a
            // larger buffer without copying.
            byte[] abyEncoded = SerialEngine.Base64Converter.EncodeMessage(abyData, nOffset, nLength);

            Context.DataDestinations.Invoke<IBinaryDestination>(x => x.Send(Context, abyEncoded));
        }
    }
}
