/*
 * Edits one loopback source as a single row. The name box is bound both ways to the source's
 * DisplayName, and the remove button asks the source manager to drop the source. The constructor
 * first syncs the row from the source and then subscribes to its name and connection events.
 * Dispose in the designer part calls DisconnectEvents, so the source stops holding the row. Name
 * edits from either side raise SourceModified for the owner.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

using ZENVAREL;
using ZENVAREL.SerialEngine;
using ZENVAREL.SerialEngine.UI.Editors;

namespace ZENVAREL.SerialEngine.UI.Editors
{
    public partial class ccLoopback : UserControl, ISourceEditor
    {
        #region Constructor
        public ccLoopback(SerialSourceManager SourceManager, LoopbackSource Source)
        {
            // Both fields are set before InitializeComponent and the text assignment below,
            // because txtName_TextChanged writes through m_Source as soon as the text changes.
            this.m_SourceManager = SourceManager ?? throw new ArgumentNullException(nameof(SourceManager));
            this.m_Source = Source ?? throw new ArgumentNullException(nameof(Source));

            this.InitializeComponent();

            // This fires txtName_TextChanged, which writes the same name back to the source.
            // Nothing can have subscribed to SourceModified from outside yet.
            this.txtName.Text = Source.DisplayName;
            this.UpdateState(Source.IsConnected);
            this.ConnectEvents(m_Source);
        }
        #endregion

        #region Event Subscriptions
        private void ConnectEvents(LoopbackSource Source)
        {
            Source.DisplayNameChanged += this.Source_DisplayNameChanged;
            Source.ConnectionStateChanged += this.Source_ConnectionStateChanged;
        }

        private void DisconnectEvents()
        {
            this.m_Source.ConnectionStateChanged -= this.Source_ConnectionStateChanged;
            this.m_Source.DisplayNameChanged -= this.Source_DisplayNameChanged;
        }
        #endregion 

        #region Events
        public event EventHandler SourceModified;

        private void RaiseSourceModified()
        {
            this.SourceModified?.Invoke(this, new EventArgs());
        }
        #endregion

        #region Event Handlers

        private void Source_DisplayNameChanged(object sender, SerialSourceEventArgs e)
        {
            // The comparison stops a round trip. When the row itself set the name, the box already
            // matches, so nothing is reassigned or raised.
            if (!string.Equals(this.txtName.Text, this.m_Source.DisplayName, StringComparison.CurrentCulture))
            {
                this.txtName.Text = this.m_Source.DisplayName;
                RaiseSourceModified();
            }
        }

        private void Source_ConnectionStateChanged(object sender, ConnectionStateChanged e)
        {
            UpdateState(this.m_Source.IsConnected);
        }

        private void bttnRemove_Click(object sender, EventArgs e)
        {
            this.m_SourceManager.RemoveSource(m_Source);
        }

        private void txtName_TextChanged(object sender, EventArgs e)
        {
            this.m_Source.DisplayName = this.txtName.Text;
            RaiseSourceModified();
        }
        #endregion

        #region Properties

        public SerialSource Source
        {
            get { return m_Source; }
        }
        #endregion 

        #region Methods
        private void UpdateState(bool bConnected)
        {
            // A connected source cannot be removed from the row. The button is enabled again once
            // the state event reports it disconnected.
            this.bttnRemove.Enabled = !bConnected;
        }
        #endregion

        #region UI and Fields
        private readonly SerialSourceManager m_SourceManager;
        private readonly LoopbackSource m_Source;

        public System.Windows.Forms.Control UI
        { 
            get { return this; }
        }
        #endregion
    }
}
