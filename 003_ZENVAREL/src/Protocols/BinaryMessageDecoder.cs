/*
 * Passes each raw packet unchanged, together with the endpoint context, to the IBinaryDataReceived
 * handlers through the base class dispatcher.
 */
namespace ZENVAREL.Protocols
{
    [MessageDecoder(DecoderId, "Binary message decoder")]
    public class BinaryMessageDecoder : MessageDecoder
    {
        public const string DecoderId = "MLP.Binary";

        public BinaryMessageDecoder(IDataContext EndPointContext, IMessageDispatcher Dispatcher)
            : base(DecoderId, EndPointContext, Dispatcher)
        {
        }

        public override void ProcessPacket(byte[] NewPacket)
        {
            Dispatch<DataInterface.IBinaryDataReceived>((x, Context) => x.ProcessData(Context, NewPacket));
        }
    }
}
