using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ZENVAREL.SerialEngine.UI.Editors
{
    /// <summary>
    /// Editor of a merged source: its members, chosen in frmSelectSources.
    /// </summary>
    public class ccMergedSourcesEditor : ccNamedSourceEditor
    {
        private readonly SharedMergedSource m_Source;
        private readonly Label lblSources = new Label { Location = new Point(3, Row2 + 3), Size = new Size(330, 20), Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right, AutoEllipsis = true, Name = "lblSources" };
        private readonly Button bttnSelect = new Button { Location = new Point(339, Row2 - 1), Size = new Size(92, 23), Anchor = AnchorStyles.Top | AnchorStyles.Right, Text = "Sources...", Name = "bttnSelect" };

        public ccMergedSourcesEditor(SerialSourceManager SourceManager, SharedMergedSource Source)
            : base(SourceManager, Source)
        {
            m_Source = Source;
            // The controls are added before UpdateState, so the base class's Remove state is set
            // on controls already placed.
            Controls.AddRange(new Control[] { lblSources, bttnSelect });
            lblSources.Text = Source.PortDisplayName;
            // This runs before the handlers are attached, so the first state comes from the source
            // as it is now.
            UpdateState(Source.IsConnected);

            bttnSelect.Click += bttnSelect_Click;
            Source.MergedSourcesChanged += Source_MergedSourcesChanged;
        }

        protected override void DisconnectEvents()
        {
            base.DisconnectEvents();
            // This removes the handler added in the constructor, so the source stops calling into
            // this editor.
            m_Source.MergedSourcesChanged -= Source_MergedSourcesChanged;
        }

        private void bttnSelect_Click(object sender, EventArgs e)
        {
            using (var f = new frmSelectSources(m_Source, m_SourceManager))
            {
                if (f.ShowDialog(this) == DialogResult.OK)
                {
                    // ToList copies the selection while the dialog still exists, before using
                    // disposes it.
                    m_Source.ChangeSources(f.SelectedSources.ToList());
                    RaiseSourceModified();
                }
            }
        }

        private void Source_MergedSourcesChanged(object sender, EventArgs e)
        {
            // MergedSourcesChanged may come on any thread, so the label is only set on the UI
            // thread.
            OnUIThread(() => lblSources.Text = m_Source.PortDisplayName);
        }
    }
}
