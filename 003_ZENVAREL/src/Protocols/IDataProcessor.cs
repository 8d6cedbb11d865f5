namespace ZENVAREL.Protocols
{
    /// <summary>
    /// An interface for incoming data (i.e. the logic that will process incoming data coming from an endpoint)
    /// </summary>
    public interface IDataProcessor : System.IDisposable
	{
		/// <summary>
		/// The end point that produces the data
		/// </summary>
		IDataEndPoint DataEndPoint { get; }

		/// <summary>
		/// Process incoming data
		/// </summary>
		/// <param name="abyData">Portion of data to process</param>
		void Process(byte[] abyData);
    }
}
