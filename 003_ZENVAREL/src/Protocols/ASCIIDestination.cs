/*
 * Turns characters or strings into ASCII bytes and passes them to every binary destination that
 * the context's destination chain can find.
 */
using System.Text;

namespace ZENVAREL.Protocols
{
    /// <summary>
    /// This class encodes data in ASCII and sends it downstream.
    /// </summary>
    [MessageEncoder(typeof(IASCIIDestination), EncoderId, "MegunoLink ASCII encoder")]
    public class ASCIIDestination : MessageEncoder, IASCIIDestination
    {
        public const string EncoderId = "MLP.Enc.ASCII";

        public ASCIIDestination()
            : base(EncoderId)
        {
        }

        public void Send(IDataContext Context, char[] achData)
        {
            // Encoding.ASCII replaces any character outside 0–127 with '?', so non-ASCII text
            // arrives altered.
            byte[] abyData = Encoding.ASCII.GetBytes(achData);
            
            // The result of Invoke is ignored, so when no binary destination is registered nothing
            // is sent and no error is raised.
            Context.DataDestinations.Invoke<IBinaryDestination>(x => x.Send(Context, abyData));
        }

        public void Send(IDataContext Context, string strData)
        {
            byte[] abyData = Encoding.ASCII.GetBytes(strData);

            Context.DataDestinations.Invoke<IBinaryDestination>(x => x.Send(Context, abyData));
        }
    }
}
