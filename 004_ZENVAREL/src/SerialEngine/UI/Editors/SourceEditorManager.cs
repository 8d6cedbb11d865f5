/*
 * Maps each concrete source type to a SourceEditorFactory, optionally seeded with the standard
 * source kinds. Callers use it to collect every factory's creatable-source supplier when offering
 * new sources. They also use it to get an advanced editor panel for an existing source, which is
 * found by the source's exact runtime type and built with this component's Site, the place the
 * editor delegates look for the source manager.
 */
using ZENVAREL.SerialEngine.UI.Properties;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace ZENVAREL.SerialEngine.UI.Editors
{
    public class SourceEditorManager : System.ComponentModel.Component, ISourceEditorManager
    {
        private readonly IPortManager m_PortManager;
        private System.ComponentModel.IContainer components;
        private readonly Dictionary<System.Type, SourceEditorFactory> m_EditorFactories =
            new Dictionary<System.Type, SourceEditorFactory>();

        /// <summary>
        /// With no port manager, the RS232 entry's discovery lists only its default creator.
        /// </summary>
        public SourceEditorManager(bool bAddStandardSources)
        {
            InitializeComponent();

            if (bAddStandardSources)
            {
                AddStandardSources();
            }
        }

        public SourceEditorManager(IPortManager PortManager, bool bAddStandardSources, IContainer container)
        {
            m_PortManager = PortManager;
            container.Add(this);
            InitializeComponent();

            if (bAddStandardSources)
            {
                AddStandardSources();
            }
        }

        private void AddStandardSources()
        {
            // RS232 is registered directly rather than through Add<TSource, TImplementation>, so
            // that its supplier is port discovery instead of a single generic creator.
            this.Add<SharedRS232Port>(
                new SourceEditorFactory(
                    Resources.RS232_Default, 
                    new RS232SourceDiscovery(m_PortManager),
                    SourceEditorFactory.GenericSourceManagerCreator<ccRS232, SharedRS232Port>));

            this.Add<SharedXbeePort, ccXBee>(Resources.XBee_Default);
            this.Add<SharedUDPPort, ccUDP>(Resources.UDP_Default);
            this.Add<SharedTCPServerPort, ccTCPServer>(Resources.TCPServer_Default);
            this.Add<SharedTCPClientPort, ccTCPClient>(Resources.TCPClient_Default);
            this.Add<SharedMergedSource, ccMergedSourcesEditor>(Resources.MergedSource_Default);
            this.Add<LoopbackSource, ccLoopback>(Resources.LoopbackDefault);
        }

        /// <summary>
        /// Each registration gets a creator that builds a TSource and a panel delegate needing a
        /// TImplementation constructible from (SerialSourceManager, TSource).
        /// </summary>
        public void Add<TSource, TImplementation>(string strLabel)
            where TSource : SerialSource
            where TImplementation : ISourceEditor
        {
            var creator = new GeneralSourceCreator<TSource>(strLabel);
            System.Func<System.ComponentModel.ISite, SerialSource, ISourceEditor> fnCreateAdvancedPanel
                = (site, ss) => SourceEditorFactory.GenericSourceManagerCreator<TImplementation, TSource>(site, ss);

            this.Add<TSource>(new SourceEditorFactory(strLabel, creator, fnCreateAdvancedPanel));
        }

        public void Add<TSource>(SourceEditorFactory Factory)
        {
            // The indexer overwrites, so registering the same TSource twice keeps only the last
            // factory; a later Add for SharedUDPPort, for example, replaces the standard UDP
            // entry.
            m_EditorFactories[typeof(TSource)] = Factory;
        }

        public IEnumerable<ICreatableSources> GetCreatableSources()
        {
            // ToList copies the suppliers, so the returned sequence stays fixed even if factories
            // are added later.
            return (from x in m_EditorFactories.Values select x.GetCreatableSourceSupplier()).ToList();
        }

        public ISourceEditor CreateAdvancedPanelFor(SerialSource Source)
        {
            if (Source == null)
            {
                throw new System.ArgumentNullException("Source");
            }

            // The lookup uses the exact runtime type, so a subclass of a registered source type
            // finds no factory and throws below.
            if( m_EditorFactories.TryGetValue(Source.GetType(), out var factory ))
            {
                return factory.CreateAdvancedPanel(Source, this.Site);
            }

            throw new SourceEditorFactoryException(Source, 
                string.Format("No source editor supports {0}", Source.GetType()));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
    }
}
