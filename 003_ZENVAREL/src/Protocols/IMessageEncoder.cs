namespace ZENVAREL.Protocols
{
    /// <summary>
    /// Encoders are found by Id, the same way decoders are.
    /// </summary>
    public interface IMessageEncoder
    {
        /// <summary>
        /// A string identifier for this encoder.
        /// </summary>
        string Id { get; }

    }

}
