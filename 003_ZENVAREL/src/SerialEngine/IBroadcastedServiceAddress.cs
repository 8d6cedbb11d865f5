namespace ZENVAREL.SerialEngine
{
    /// <summary>
    /// An address named by a service that advertises itself on the network.
    /// </summary>
    public interface IBroadcastedServiceAddress
    {
    }
}
