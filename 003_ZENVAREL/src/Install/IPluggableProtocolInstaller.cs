using ZENVAREL.Protocols;
using ZENVAREL.SerialEngine;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;

namespace ZENVAREL.Install
{
    /// <summary>
    /// Plugs a protocol such as XBee into sources. Each Install method has a matching Uninstall
    /// method, and they should be called in reverse order: global, then source, then end point to
    /// set up, and back again to clean up.
    /// </summary>
    public interface IPluggableProtocolInstaller
    {
        /// <summary>
        /// Example: "XBee"
        /// </summary>
        String Id { get; }

        /// <summary>
        /// Is the given <see cref="SerialSource"/> compatible with this protocol installer.
        /// </summary>
        /// <param name="ss">Source to test.</param>
        /// <returns>True if compatible.</returns>
        Boolean IsCompabible(SerialSource ss);
        /// <summary>
        /// Install any global configurations into a given <see cref="ProtocolManager"/>.
        /// </summary>
        /// <param name="pm">Protocol manager to change.</param>
        void InstallGlobalConfiguration(ProtocolManager pm);
        /// <summary>
        /// Get the list of decoders that needs to be configured when this protocol is installed.
        /// </summary>
        /// <param name="ss">Source under test.</param>
        /// <returns>Enumerable of decoder IDs.</returns>
        IEnumerable<String> GetRequiredMessageDecoders(SerialSource ss);
        /// <summary>
        /// Add any global destinations that this source intends to use so that they 
        /// are available for use.
        /// </summary>
        /// <param name="ss"></param>
        /// <param name="Destinations">Source's <see cref="DataDestinationManager"/></param>
        /// <param name="SourceServices">Source's <see cref="IServiceContainer"/>.</param>
        void InstallSourceDestinations(SerialSource ss, DataDestinationManager Destinations, IServiceContainer SourceServices);
        /// <summary>
        /// Prepare an <see cref="IDataContext"/> for a given source.
        /// </summary>
        /// <param name="ss">The source the context belongs to.</param>
        /// <param name="dc">The data context under test.</param>
        /// <param name="Destinations">The data sources destination manager to hook into.</param>
        void InstallEndPointDestinations(SerialSource ss, IDataContext dc, DataDestinationManager Destinations);
        /// <summary>
        /// Clean up an end point's destinations.
        /// </summary>
        /// <param name="ss">The source the context belongs to.</param>
        /// <param name="dc">The data context under test.</param>
        /// <param name="Destinations">The data sources destination manager to hook into.</param>
        void UninstallEndPointDestinations(SerialSource ss, IDataContext dc, DataDestinationManager Destinations);
        /// <summary>
        /// Clean up a source's destinations.
        /// </summary>
        /// <param name="ss">The source the context belongs to.</param>
        /// <param name="Destinations">The data sources destination manager to hook into.</param>
        /// <param name="SourceServices">Source's <see cref="IServiceContainer"/>.</param>
        void UninstallSourceDestinations(SerialSource ss, DataDestinationManager Destinations, IServiceContainer SourceServices);
        /// <summary>
        /// Clean up a <see cref="ProtocolManager"/>.
        /// </summary>
        /// <param name="pm">Protocol manager to change.</param>
        void UninstallGlobalConfiguration(ProtocolManager pm);
    }
}
