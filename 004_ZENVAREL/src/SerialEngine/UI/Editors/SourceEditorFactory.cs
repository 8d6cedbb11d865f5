/*
 * Pairs a display name with a supplier of creatable sources and an optional delegate that builds
 * an advanced editor panel for an existing source. HasAdvancedPanel reports whether that delegate
 * was given, and CreateAdvancedPanel refuses to run without it. GenericSourceManagerCreator is a
 * ready-made delegate body: it gets the source manager from the site, casts the source to the
 * expected type, and calls a constructor taking both by reflection.
 */
using System;

namespace ZENVAREL.SerialEngine.UI.Editors
{
    public class SourceEditorFactory
    {
        private readonly Func<System.ComponentModel.ISite, SerialSource, ISourceEditor> m_fnCreateAdvancedPanel;
        private readonly ICreatableSources m_CreatableSourcesSupplier;

        public SourceEditorFactory(string strName,
            ICreatableSources CreatableSourcesSupplier,
            Func<System.ComponentModel.ISite, SerialSource, ISourceEditor> fnCreateAdvancedPanel)
        {
            // An empty name is rejected too, even though the exception thrown is the null-argument
            // one.
            if (string.IsNullOrEmpty(strName))
            {
                throw new ArgumentNullException("strName");
            }
            this.ShortName = strName;
            m_CreatableSourcesSupplier = CreatableSourcesSupplier ?? throw new ArgumentNullException("CreatableSourcesSupplier");
            // May be null, which makes HasAdvancedPanel false.
            m_fnCreateAdvancedPanel = fnCreateAdvancedPanel;
        }

        public string ShortName { get; private set; }

        public ICreatableSources GetCreatableSourceSupplier()
        {
            return m_CreatableSourcesSupplier;
        }

        public bool HasAdvancedPanel
        {
            get
            {
                return m_fnCreateAdvancedPanel != null;
            }
        }

        public ISourceEditor CreateAdvancedPanel(SerialSource GenericSource, System.ComponentModel.ISite Site)
        {
            if (!HasAdvancedPanel)
            {
                throw new SourceEditorFactoryException(GenericSource,
                    string.Format("Unable to create an advanced panel for {0}", GenericSource));
            }
            return m_fnCreateAdvancedPanel(Site, GenericSource);
        }

        public static TImplementation GenericSourceManagerCreator<TImplementation, TSource>(
            System.ComponentModel.ISite Site, SerialSource GenericSource)
            where TImplementation : ISourceEditor
            where TSource : class
        {
            if (Site == null)
            {
                throw new ArgumentNullException("Site");
            }
            var ssm = Site.GetService(typeof(SerialSourceManager)) as SerialSourceManager;
            if (ssm == null)
            {
                throw new SourceEditorFactoryException(GenericSource, "No source manager available");
            }

            // The class constraint on TSource is what allows this as-cast. A source of any other
            // type yields null and leads to the exception below.
            var source = GenericSource as TSource;
            if (source == null)
            {
                throw new SourceEditorFactoryException(GenericSource,
                    string.Format("Unable to create a {0} source editor for {1}", typeof(TImplementation), GenericSource));
            }
            // Reflection picks a constructor of TImplementation that accepts (SerialSourceManager,
            // TSource). If none matches, Activator throws MissingMethodException instead of a
            // factory exception.
            return (TImplementation)Activator.CreateInstance(typeof(TImplementation), ssm, source);
        }
    }

    internal class SourceEditorFactoryException : Exception
    {
        /// <summary>
        /// Exposed through the SerialSource property so that handlers can tell which source the
        /// failure concerned.
        /// </summary>
        private readonly SerialSource m_Source;

        public SourceEditorFactoryException(SerialSource Source, string message) : base(message)
        {
            m_Source = Source;
        }

        public SerialSource SerialSource
        {
            get
            {
                return m_Source;
            }
        }
    }
}
