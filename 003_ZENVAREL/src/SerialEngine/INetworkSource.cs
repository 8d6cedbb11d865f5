using ZENVAREL.Protocols;

namespace ZENVAREL.SerialEngine
{
    /// <summary>
    /// A generic support interface for any network source supported by "SerialEngine".
    /// </summary>
    public interface INetworkSource
    {
        /// <summary>
        /// Determine if the data source supports a broadcast end point and provide it if necessary.
        /// </summary>
        IEndPointAddress CreateBroadcastEndPoint();
        /// <summary>
        /// Get the end point being used by an instance.
        /// </summary>
        /// <returns></returns>
        IDataContext GetContext(IEndPointAddress Destination);

        /// <summary>
        /// Whether the source currently has a live connection.
        /// </summary>
        bool IsConnected { get; }
    }
}
