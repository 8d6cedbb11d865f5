namespace ZENVAREL.SerialEngine
{
    /// <summary>
    /// Steps of a TCP connection, in order.
    /// </summary>
    public enum TcpConnectionProgress
    {
        Disconnected,
        ResolvingHostName,
        HostNameResolved,
        Connecting,
        Connected
    }
}
