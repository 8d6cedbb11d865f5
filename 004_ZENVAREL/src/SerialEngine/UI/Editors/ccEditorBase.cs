/*
 * Base user control for editors that work against a SerialSourceManager. It holds the manager and
 * gives subclasses a SourceModified event and a RemoveSource pass-through. On disposal it calls
 * the DisconnectEvents hook before releasing its components. Setting Site copies the site down to
 * every nested child control.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace ZENVAREL.SerialEngine.UI.Editors
{
    public partial class ccEditorBase : UserControl
    {
        protected readonly SerialSourceManager m_SourceManager;

        /// <summary>
        /// Leaves m_SourceManager null and skips InitializeComponent, so components stays null;
        /// Dispose's null-conditional call covers that case.
        /// </summary>
        public ccEditorBase()
        {
        }

        public ccEditorBase(SerialSourceManager SourceManager)
        {
            if (SourceManager == null) throw new ArgumentNullException("SourceManager");

            m_SourceManager = SourceManager;
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Runs before components and the base control are disposed, so overrides can still
                // unhook handlers from objects they reference.
                DisconnectEvents();
                components?.Dispose();
            }
            base.Dispose(disposing);
        }

        protected virtual void DisconnectEvents()
        {
        }

        public override ISite Site
        {
            get { return base.Site; }
            set
            {
                base.Site = value;

                // Ensure all the child controls have access to this host
                SetSite(Controls, value);
            }
        }

        /// <summary>
        /// Recurses depth-first, so descendants at any depth get the same site, not only direct
        /// children.
        /// </summary>
        void SetSite(Control.ControlCollection controls, ISite s)
        {
            foreach (Control c in controls)
            {
                c.Site = s;
                SetSite(c.Controls, s);
            }
        }

        public event EventHandler SourceModified;
        protected void RaiseSourceModified()
        {
            SourceModified?.Invoke(this, new EventArgs());
        }

        protected void RemoveSource(SerialSource Source)
        {
            m_SourceManager.RemoveSource(Source);
        }

        public Control UI { get { return this; } }
    }
}
