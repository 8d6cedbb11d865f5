/*
 * Extension methods that let a plugin catalog hand a protocol manager or a serial source factory
 * to each enabled plugin that implements the matching installer interface. The shared services are
 * passed along to each plugin.
 */
using System;
using ZENVAREL.Factory;
using ZENVAREL.ServicesModel.Plugins;

namespace ZENVAREL.Install
{
    public static class ProtocolInstallerExtensions
    {
        public static void InstallProtocols(this PluginCatalog Catalog, Protocols.ProtocolManager ProtocolManager,
            IServiceProvider OtherServices)
        {
            // Installers run in the order the catalog yields them. An exception from one installer
            // ends the loop, so the installers after it are not called.
            foreach (var Installer in Catalog.SelectEnabledPlugins<IProtocolInstaller>())
            {
                Installer.InstallProtocols(ProtocolManager, OtherServices);
            }
        }

        public static void InstallSources(this PluginCatalog Catalog, SerialEngine.SerialSourceFactory SourceFactory, IServiceProvider OtherServices)
        {
            foreach (var Installer in Catalog.SelectEnabledPlugins<ISourceInstaller>())
            {
                Installer.InstallSource(SourceFactory, OtherServices);
            }
        }
    }
}
