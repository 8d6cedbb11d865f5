/*
 * Shows one SerialSource as a name label and a connect toggle button. The constructor subscribes
 * to the source's display-name and connection-state events, so the label and the button follow the
 * source, and Dispose unsubscribes them. Clicks go to the base class's ConnectClicked with this
 * button and source.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace ZENVAREL.SerialEngine.UI.Editors
{
    public partial class ccGenericSourcePanel : ccSourcePanel
    {
        private SerialSource m_Source;

        public ccGenericSourcePanel(SerialSource Source)
        {
            InitializeComponent();

            // The check comes after InitializeComponent, so a null source still builds the child
            // controls before throwing.
            if (Source == null) throw new ArgumentNullException("Source");

            m_Source = Source;
            lblSourceName.Text = m_Source.DisplayName;
            // Sets the toggle once from the current state; later updates come only through the
            // event handlers.
            SetConnectionState();

            m_Source.ConnectionStateChanged += Source_ConnectionStateChanged;
            m_Source.DisplayNameChanged += Source_DisplayNameChanged;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                components?.Dispose();

                // Removing the handlers stops the source from holding, and calling into, a
                // disposed panel.
                m_Source.ConnectionStateChanged -= Source_ConnectionStateChanged;
                m_Source.DisplayNameChanged -= Source_DisplayNameChanged;
            }
            base.Dispose(disposing);
        }

        private void SetConnectionState()
        {
            SetConnectionState(chkConnect, m_Source.ConnectionState);
        }

        void Source_DisplayNameChanged(object sender, DisplayNameChangedEventArgs e)
        {
            lblSourceName.Text = m_Source.DisplayName;
        }

        void Source_ConnectionStateChanged(object sender, ConnectionStateChanged e)
        {
            SetConnectionState();
        }

        /// <summary>
        /// Uses async void because it is an event handler. An exception from ConnectClicked is
        /// raised on the UI synchronization context instead of returning to a caller.
        /// </summary>
        private async void chkConnect_Click(object sender, EventArgs e)
        {
            await ConnectClicked(chkConnect, m_Source);
        }
    }
}
