using ZENVAREL.SerialEngine;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using System.Reflection;
using ZENVAREL.Factory;
using ZENVAREL.Install;
using NLog;

namespace ZENVAREL.Protocols
{
    using ServicesModel.Plugins;

    public class ProtocolManager
    {
        private readonly IServiceProvider m_Services;
        private readonly MessageDecoderFactory m_DecoderManager = new MessageDecoderFactory();
        private readonly PluggableProtocolManager m_PluggableProtocols = new PluggableProtocolManager();
        private readonly List<string> m_InstalledProtocols = new List<string>();
        private readonly DataDestinationManager m_GlobalDataHandlers = new DataDestinationManager();
        #region Construction / Destruction

        public ProtocolManager(IServiceProvider Services)
        {
            m_Services = Services ?? throw new ArgumentNullException(nameof(Services));

            // set up defaults.
            DeadSenderTimeout = 30;

            // register default decoders;
            RegisterDefaultDecoders();

            // register default encoders.
            RegisterDefaultEncoders();
        }

        #endregion

        #region Properties

        public long DeadSenderTimeout { get; set; }

        public IServiceProvider Services => m_Services;

        public DataDestinationManager GlobalDataHandlers => m_GlobalDataHandlers;


        #endregion

        #region Pluggable Protocols

        /// <summary>
        /// bInstallToNewSources decides whether the protocol appears in GetDefaultProtocols for new
        /// sources.
        /// </summary>
        public void RegisterPluggableProtocol(IPluggableProtocolInstaller Installer, bool bInstallToNewSources)
        {
            m_PluggableProtocols.RegisterPluggableProtocol(Installer, bInstallToNewSources);
        }

        public IReadOnlyList<string> GetDefaultProtocols(SerialSource ss)
        {
            return m_PluggableProtocols.GetDefaultProtocols(ss);
        }

        #endregion

        #region Decoder Management (Format -> Messages)

        /// <summary>
        /// Decoders added here are not installed by default; only those registered with true, such
        /// as the binary decoder, are.
        /// </summary>
        public void RegisterMessageDecoder<TDecoder>() where TDecoder : IMessageDecoder
        {
            m_DecoderManager.RegisterMessageDecoder<TDecoder>(false);
        }

        public void RemoveMessageDecoder(string strId)
        {
            m_DecoderManager.RemoveMessageDecoder(strId);
        }

        /// <summary>
        /// Gets all the currently registered decoders (so that the user can select them).
        /// </summary>
        /// <returns></returns>
        public IReadOnlyCollection<MessageDecoderInfo> GetRegisteredDecodersSnapshot()
        {
            return m_DecoderManager.GetRegisteredDecodersSnapshot();
        }
        #endregion

        #region Encoder Management (Messages -> Format)

        public void RegisterMessageEncodersIn(Assembly a)
        {
            // Encoders are created and registered under their attribute ids; ids already present
            // are skipped.
            foreach (var Found in new ImplementationSearchEngine<IMessageEncoder, MessageEncoderAttribute>(true, false).Search(a))
            {
                RegisterEncoder(Found.Implementer, Found.Attributes);
            }
        }

        public void UnregisterMessageEncodersIn(Assembly a)
        {
            foreach (var Found in new ImplementationSearchEngine<IMessageEncoder, MessageEncoderAttribute>(true, false).Search(a))
            {
                UnregisterEncoder(Found.Implementer, Found.Attributes);
            }
        }

        #endregion

        #region Installation

        /// <summary>
        /// Installs a pluggable protocol into the given endpoint.  This is how a pluggable protocol
        /// actually makes its way into the users application.
        /// </summary>
        /// <param name="strProtocolId">Reference to a protocol that has been registered with this instance
        /// through the member function RegisterPluggableProtocol</param>
        /// <param name="Source">The source this protocol should be installed in.</param>
        /// <param name="SourceDestinations">The destinations that source data should be piped into</param>
        /// <param name="SourceServices">The services provider this protocol should be installed in.</param>
        /// <param name="Processors">The units to install protocol-specific endpoint support in, as dictated by the protocol.</param>
        /// <returns>True for success.</returns>
        public bool InstallPluggableProtocols(string strProtocolId, SerialSource Source, DataDestinationManager SourceDestinations,
            IServiceProvider SourceServices, IEnumerable<IDataProcessorSetup> Processors)
        {
            // Installation is refused while the source is connected, so decoders and destinations
            // are never changed under live traffic.
            if (Source.IsConnected)
            {
                throw new ProtocolErrorException("Can't install protocols when source is connected");
            }

            var Installer = m_PluggableProtocols.GetInstaller(strProtocolId);
            if (!Installer.IsCompabible(Source))
            {
                throw new ProtocolErrorException("Protocol " + strProtocolId + " is not compatible with " + Source.SourceTypeId);
            }

            var Container = SourceServices.GetRequiredService<IServiceContainer>();

            // Global configuration for a protocol runs only once for the whole manager, however
            // many sources install it.
            EnsureProtocolManagerInstall(Installer);

            // Install the requested pluggable protocol in the source.
            Installer.InstallSourceDestinations(Source, SourceDestinations, Container);

            // For each data processor, install any message decoders it needs to be able to handle
            // this pluggable protocol.
            foreach (var Processor in Processors)
            {
                // Every processor gets its decoders before any endpoint destination is installed,
                // so no destination is wired to a processor that is missing a decoder.
                EnsureRequiredDecodersAreInstalled(Processor, Source, new[] { Installer });
            }
            foreach (var Processor in Processors)
            {
                Installer.InstallEndPointDestinations(Source, Processor.Context, Processor.DataDestinations);
            }

            return true;
        }

        private void EnsureRequiredDecodersAreInstalled(IDataProcessorSetup Processor, SerialSource Source, IEnumerable<IPluggableProtocolInstaller> Installers)
        {
            // The default decoders are always included, so a processor keeps the binary decoder
            // even when a protocol lists none.
            var RequiredDecoders = new HashSet<string>(m_DecoderManager.GetDefaultDecoderSnapshot());
            RequiredDecoders.UnionWith(Installers.SelectMany(x => x.GetRequiredMessageDecoders(Source)));

            foreach (var strDecoderName in RequiredDecoders)
            {
                Processor.EnsureDecoderIsInstalled(strDecoderName, m_DecoderManager);
            }
        }

        public void InitializeProtocols(IDataProcessorSetup dp, SerialSource ss, IInstalledProtocols ProtocolTracker)
        {
            var Protocols = ProtocolTracker.GetSnapshot();
            // Installers not compatible with this source are skipped here instead of throwing, as
            // InstallPluggableProtocols does.
            var Installers = m_PluggableProtocols.GetInstallers(Protocols)
                .Where(x => x.IsCompabible(ss));

            // Installers is a lazy query and is enumerated twice; each pass calls IsCompabible
            // again.
            EnsureRequiredDecodersAreInstalled(dp, ss, Installers);

            foreach (var Installer in Installers)
            {
                Installer.InstallEndPointDestinations(ss, dp.Context, dp.DataDestinations);
            }
        }

        #endregion

        #region Protocol Implementation

        private void RegisterDefaultDecoders()
        {
            // register decoders
            m_DecoderManager.RegisterMessageDecoder<BinaryMessageDecoder>(true);
        }

        private void RegisterDefaultEncoders()
        {
            RegisterMessageEncodersIn(Assembly.GetExecutingAssembly());
        }

        /// <summary>
        /// One instance is shared by every supported interface, and it is created even when none of
        /// them is registered.
        /// </summary>
        private void RegisterEncoder(Type EncoderType, MessageEncoderAttribute Metadata)
        {
            var ci = Activator.CreateInstance(EncoderType);
            foreach (var t in Metadata.SupportedInterfaces)
            {
                if(Metadata.RegisterAsGlobalDestination && !m_GlobalDataHandlers.ContainsAny(Metadata.Id, t))
                { 
                    m_GlobalDataHandlers.Register(Metadata.Id, t, ci);
                }
            }
        }

        private void UnregisterEncoder(Type EncoderType, MessageEncoderAttribute Metadata)
        {
            foreach (var t in Metadata.SupportedInterfaces)
            {
                if (Metadata.RegisterAsGlobalDestination)
                {
                    m_GlobalDataHandlers.Remove(Metadata.Id, t);
                }
            }
        }

        private void EnsureProtocolManagerInstall(IPluggableProtocolInstaller Installer)
        {
            // Checked and recorded under a lock, so concurrent installs of the same protocol run
            // the global configuration once.
            lock (m_InstalledProtocols)
            {
                if (!m_InstalledProtocols.Contains(Installer.Id))
                {
                    Installer.InstallGlobalConfiguration(this);
                    m_InstalledProtocols.Add(Installer.Id);
                }
            }
        }
        #endregion
    }
}
