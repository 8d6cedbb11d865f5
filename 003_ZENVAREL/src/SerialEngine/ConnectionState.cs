/*
 * Connection states of a source; SomeConnected is another name for PartlyConnected.
 */
namespace ZENVAREL.SerialEngine
{
    public enum ConnectionState
    {
        Disconnected,
        Connected,
        PartlyConnected,
        SomeConnected = PartlyConnected,
        Connecting
    }
}
