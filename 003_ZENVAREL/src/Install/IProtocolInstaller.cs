using ZENVAREL.Protocols;
using System;

namespace ZENVAREL.Install
{
    /// <summary>
    /// Install the appropriate message protocols and validation for each data source.
    /// </summary>
    public interface IProtocolInstaller
    {
        /// <summary>
        /// Associate messages and their appropriate decoders.
        /// </summary>
        /// <param name="ProtocolManager">Manager to update</param>
        /// <param name="Services">Set of services that the <see cref="ProtocolManager"/> can use.</param>
        /// <remarks>
        /// This is used to configure the protocols that can be installed when a connection is made.
        /// Some connections are limited in the protocols they support.
        /// </remarks>
        void InstallProtocols(ProtocolManager ProtocolManager, IServiceProvider Services);
    }
}
