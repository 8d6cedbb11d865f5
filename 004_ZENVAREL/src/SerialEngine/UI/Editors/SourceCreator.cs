using ZENVAREL.Protocols;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace ZENVAREL.SerialEngine.UI.Editors
{
    /// <summary>
    /// Makes it possible to create a serial source
    /// For standard sources, it is the editor
    /// For other components (such as an input source), the creator is a special context menu item
    ///   that creates the source.
    /// </summary>
    public abstract class SourceCreator : ICreatableSources
    {
        /// <summary>
        /// A null label is rejected, but an empty one is accepted.
        /// </summary>
        public SourceCreator(string strLabel)
        {
            if (strLabel == null)
            {
                throw new ArgumentNullException("strLabel");
            }

            this.Label = strLabel;
        }

        public abstract SerialSource Create(SerialSourceManager ssm, System.ComponentModel.ISite Site);

        /// <summary>
        /// A standalone creator offers only itself, so it can be used wherever a list of creatable
        /// sources is expected. Each call returns a new list.
        /// </summary>
        List<SourceCreator> ICreatableSources.GetCreatableSourcesSnapshot()
        {
            return new List<SourceCreator>(new SourceCreator[] { this });
        }

        /// <summary>
        /// Shorten snippets for grabbing the source manager from the current site
        /// </summary>
        protected static SerialSourceManager GetSourceManager(ISite Site)
        {
            // Fails fast when there is no site, so callers get a clear error instead of a null
            // reference from GetService.
            if (Site == null)
            {
                throw new ArgumentNullException("Site");
            }

            var ssm = Site.GetService(typeof(SerialSourceManager)) as SerialSourceManager;
            // The site may not offer the service, or may return another type; both cases become a
            // SourceCreatorException.
            if (ssm == null)
            {
                throw new SourceCreatorException("Missing SerialSourceManager");
            }

            return ssm;
        }

        protected static ProtocolManager GetGlobalProtocolManager(ISite Site)
        {
            if (Site == null)
            {
                throw new ArgumentNullException("Site");
            }

            // Same lookup pattern as GetSourceManager, applied to the protocol manager.
            var pm = Site.GetService(typeof(ProtocolManager)) as ProtocolManager;
            if (pm == null)
            {
                throw new SourceCreatorException("Missing protocol manager");
            }

            return pm;
        }

        public string Label { get; private set; }
    }

    public class SourceCreatorException : Exception
    {
        public SourceCreatorException(string strMessage) : base(strMessage) { }
    }
}
