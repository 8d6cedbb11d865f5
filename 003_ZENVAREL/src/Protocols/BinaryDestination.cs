/*
 * A binary encoder, registered under EncoderId through its attribute, that passes bytes straight
 * to the context's endpoint with no framing. A message is sent as separate writes, one per block,
 * in the order its iterator yields them.
 */
namespace ZENVAREL.Protocols
{
    [MessageEncoderAttribute(typeof(IBinaryDestination),
        EncoderId,
        "MegunoLink binary encoder",
        bRegisterAsGlobalDestination: true)]
    public class BinaryDestination : MessageEncoder, IBinaryDestination
    {
        public const string EncoderId = "MLP.Enc.Binary";

        public BinaryDestination()
            : base(EncoderId)
        {

        }

        public void Send(IDataContext Context, byte[] abyData)
        {
            Context.EndPoint.Write(abyData);
        }

        public void Send(IDataContext Context, IMessage Msg)
        {
            foreach (byte[] abyData in Msg.GetBlockIterator())
            {
                Send(Context, abyData);
            }
        }
    }
}
