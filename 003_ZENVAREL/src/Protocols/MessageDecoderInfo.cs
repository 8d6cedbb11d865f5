namespace ZENVAREL.Protocols
{
    /// <summary>
    /// Descriptor of a Message decoder that is installed on the source
    /// </summary>
    public class MessageDecoderInfo
    {
        /// <summary>
        /// Pairs a decoder id with whether it is installed on new sources without asking.
        /// </summary>
        public MessageDecoderInfo(string strDecoderId, bool bInstallByDefault)
        {
            DecoderId = strDecoderId;
            InstallByDefault = bInstallByDefault;
        }

        public string DecoderId { get; }

        public bool InstallByDefault { get; }
    }
}
