using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ZENVAREL.Persistence;
using ZENVAREL.Project;
using ZENVAREL.Protocols;
using ZENVAREL.SerialEngine;
using ZENVAREL.SerialEngine.UI.Editors;
using ZENVAREL.Services;

namespace ZENVAREL.Shell
{
    /// <summary>
    /// The program's parts, joined: one service container behind AppServices and the components'
    /// sites, the port manager, the protocol manager and the source manager.
    /// </summary>
    public sealed class Composition : IDisposable, IProjectFile
    {
        private const string SourcesItemId = "sources";
        private readonly SitedComponents m_Components;

        public Composition()
        {
            AppServices.Services = Services;
            m_Components = new SitedComponents(Services);
            Services.AddService(typeof(IProjectFile), this);

            PortManager = PortManager.Create();
            m_Components.Add(PortManager);

            ProtocolManager = new ProtocolManager(Services);
            Services.AddService(typeof(ProtocolManager), ProtocolManager);

            SourceFactory = new SerialSourceFactory(ProtocolManager);
            SourceManager = new SerialSourceManager(SourceFactory, Services);
            Services.AddService(typeof(SerialSourceManager), SourceManager);
            m_Components.Add(SourceManager);

            // Sited in the same container, so editors find the source and protocol managers.
            SourceEditorManager = new SourceEditorManager(PortManager, true, m_Components);

            // The host's licence service is not here: its stand-in refuses.
            Services.AddService(typeof(ILogLevelManager), new UnlicensedLogLevelManager());

            // The network's mDNS browser is not here: its stand-in reads the services from a file.
            Services.AddService(typeof(IMDNSService), new FileMDNSService());

            // Only Windows has an arbiter; elsewhere Create gives none and the program goes on.
            ConnectionArbiter = ExternalConnectionArbiter.Create(SourceManager);
            if (ConnectionArbiter != null)
            {
                Services.AddService(typeof(IExternalConnectionArbiter), ConnectionArbiter);
                m_Components.Add(ConnectionArbiter, ExternalConnectionArbiter.ComponentName);
            }
        }

        public ServiceContainer Services { get; } = new ServiceContainer();

        /// <summary>
        /// The container that sites the program's components.
        /// </summary>
        public IContainer Components => m_Components;

        /// <summary>
        /// The open project file; null when the program runs without one.
        /// </summary>
        public string ProjectPath { get; set; }

        /// <summary>
        /// The project file's folder; the working folder when there is no project.
        /// </summary>
        public string ProjectFolder => ProjectPath == null ? Directory.GetCurrentDirectory() : Path.GetDirectoryName(Path.GetFullPath(ProjectPath));

        public PortManager PortManager { get; }

        public ProtocolManager ProtocolManager { get; }

        public SerialSourceFactory SourceFactory { get; }

        public SerialSourceManager SourceManager { get; }

        public SourceEditorManager SourceEditorManager { get; }

        public ExternalConnectionArbiter ConnectionArbiter { get; }

        private IApplicationComponentPersistor Persistor => SourceManager;

        /// <summary>
        /// Saves every source, the default source and the sources to connect at start-up.
        /// </summary>
        public void Save(ProjectStore Store)
        {
            var Sources = SourceManager.Sources.ToList();
            using (var Writer = new StoreWriter(Store.GetContainer(SourcesItemId), PersistentScope.Global | PersistentScope.User))
            {
                Writer.ProjectSettings.Set("ids", Sources.Select(x => x.Id));
                Writer.ProjectSettings.Set("default-source", SourceManager.DefaultSource?.Id ?? SerialSource.c_nInvalidSourceId);
                Writer.ProjectSettings.Set("auto-connect", SourceManager.AutoConnectSourceIds);
            }

            foreach (var Source in Sources)
            {
                using (var Writer = new StoreWriter(Store.GetContainer(Source.Id.ToString()), PersistentScope.Global | PersistentScope.User))
                {
                    Writer.ProjectSettings.Set("type-id", Source.SourceTypeId);
                    Source.Save(Writer);
                }
            }
        }

        /// <summary>
        /// Creates the saved sources with their ids and settings; a merged source finds its
        /// members because every source is added before any is loaded.
        /// </summary>
        public void Load(ProjectStore Store)
        {
            Persistor.DoLoadStarted();
            var Settings = new StoreReader(Store.GetContainer(SourcesItemId)).ProjectSettings;
            var Ids = new System.Collections.Generic.List<int>();
            Settings.TryGet("ids", ref Ids);

            var Loaded = Ids.Select(nId =>
            {
                var Reader = new StoreReader(Store.GetContainer(nId.ToString()));
                var Source = SourceFactory.CreateSource(Reader.ProjectSettings.GetOrDefault("type-id", (string)null), nId);
                SourceManager.AddSource(Source);
                return new { Source, Reader };
            }).ToList();
            Loaded.ForEach(x => x.Source.Load(x.Reader));

            if (SourceManager.TryGetSource(Settings.GetOrDefault("default-source", SerialSource.c_nInvalidSourceId), out var Default))
                SourceManager.DefaultSource = Default;
            var AutoConnect = new System.Collections.Generic.List<int>();
            Settings.TryGet("auto-connect", ref AutoConnect);
            SourceManager.AutoConnectSourceIds = AutoConnect;
            Persistor.DoLoadComplete();
        }

        /// <summary>
        /// Connects the sources listed for start-up; a failure is reported to the error
        /// destinations and the others still connect.
        /// </summary>
        public Task ConnectStartupSources()
        {
            return Task.WhenAll(SourceManager.AutoConnectSourceIds.Select(async nId =>
            {
                if (!SourceManager.TryGetSource(nId, out var Source))
                    return;
                try
                {
                    await Source.ConnectAsync();
                }
                catch (Exception ex)
                {
                    ProtocolManager.GlobalDataHandlers.NotifyException(ex);
                }
            }));
        }

        public void Dispose()
        {
            if (Persistor.QueryClose())
                Persistor.DoClose();
            m_Components.Dispose();
            if (AppServices.Services == Services)
                AppServices.Services = null;
        }

        /// <summary>
        /// Gives each component a site that answers from the program's services.
        /// </summary>
        private sealed class SitedComponents : Container
        {
            private readonly IServiceProvider m_Services;

            public SitedComponents(IServiceProvider Services)
            {
                m_Services = Services;
            }

            protected override object GetService(Type service)
            {
                return m_Services.GetService(service) ?? base.GetService(service);
            }
        }
    }
}
