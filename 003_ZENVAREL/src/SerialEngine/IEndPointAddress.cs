namespace ZENVAREL.SerialEngine
{
    /// <summary>
    /// An address a data end point can be reached at: a serial connector, an IP, DNS or mDNS
    /// address, an XBee address.
    /// </summary>
    public interface IEndPointAddress
    {
    }
}
