using System.Collections.Generic;

namespace ZENVAREL.Protocols
{
    /// <summary>
    /// Provide the ability to get a list of installed protocols.
    /// </summary>
    public interface IInstalledProtocols
    {
        /// <summary>
        /// Get a static snap shot of the installed protocols.
        /// </summary>
        /// <returns></returns>
        IReadOnlyCollection<string> GetSnapshot ();
    }
}
