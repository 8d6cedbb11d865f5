using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZENVAREL.SerialEngine.UI.Editors
{
    /// <summary>
    /// What every source editor holds: the source's name, Remove and the connect button on the
    /// first row; a derived editor puts its own fields on the second row (Row2) and sets them
    /// from UpdateState. Source events may arrive on any thread; handlers run on the UI thread.
    /// </summary>
    public class ccNamedSourceEditor : ccEditorBase, ISourceEditor
    {
        protected const int Row2 = 35;
        private readonly SerialSource m_Source;
        protected readonly TextBox txtName = new TextBox { Location = new Point(3, 7), Size = new Size(280, 20), Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right, TabIndex = 0 };
        protected readonly ccConnectButton ccConnectButton1 = new ccConnectButton { Location = new Point(329, 5), Anchor = AnchorStyles.Top | AnchorStyles.Right };
        private readonly Button bttnRemove = new Button { Location = new Point(408, 5), Size = new Size(23, 23), Anchor = AnchorStyles.Top | AnchorStyles.Right, Image = Properties.Resources.Remove, Name = "bttnRemove" };

        protected ccNamedSourceEditor(SerialSourceManager SourceManager, SerialSource Source)
            : base(SourceManager)
        {
            m_Source = Source ?? throw new ArgumentNullException(nameof(Source));
            Size = new Size(435, 64);
            txtName.Text = Source.DisplayName;
            // The connect button takes its source from this editor when it is added.
            Controls.AddRange(new Control[] { txtName, ccConnectButton1, bttnRemove });

            txtName.TextChanged += txtName_TextChanged;
            bttnRemove.Click += (s, e) => RemoveSource(m_Source);
            Source.DisplayNameChanged += Source_DisplayNameChanged;
            Source.ConnectionStateChanged += Source_ConnectionStateChanged;
        }

        public SerialSource Source => m_Source;

        /// <summary>
        /// Port, removal and address settings change only while disconnected.
        /// </summary>
        protected virtual void UpdateState(bool bConnected)
        {
            bttnRemove.Enabled = !bConnected;
        }

        protected void OnUIThread(Action fnAction)
        {
            if (InvokeRequired)
                BeginInvoke(fnAction);
            else
                fnAction();
        }

        protected override void DisconnectEvents()
        {
            m_Source.DisplayNameChanged -= Source_DisplayNameChanged;
            m_Source.ConnectionStateChanged -= Source_ConnectionStateChanged;
        }

        private void txtName_TextChanged(object sender, EventArgs e)
        {
            m_Source.DisplayName = txtName.Text;
            RaiseSourceModified();
        }

        private void Source_DisplayNameChanged(object sender, DisplayNameChangedEventArgs e)
        {
            OnUIThread(() =>
            {
                if (!string.Equals(txtName.Text, m_Source.DisplayName, StringComparison.CurrentCulture))
                    txtName.Text = m_Source.DisplayName;
            });
        }

        private void Source_ConnectionStateChanged(object sender, ConnectionStateChanged e)
        {
            OnUIThread(() => UpdateState(m_Source.IsConnected));
        }
    }
}
