/*
 * Dialog for choosing which sources a merged source combines: it lists the manager's sources in
 * SortedSources order, pre-checks those already included, and returns the checked ones through
 * SelectedSources.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace ZENVAREL.SerialEngine.UI.Editors
{
    public partial class frmSelectSources : Form
    {
        public frmSelectSources(SharedMergedSource Sources, SerialSourceManager Manager)
        {
            InitializeComponent();

            foreach ( SerialSource source in Manager.SortedSources )
            {
                // Leaves out the merged source being edited and every other merged source, so only
                // non-merged sources can be picked.
                if ( source != Sources )
                {
                    if ( source is SharedMergedSource ) continue;

                    // A source that the merge already includes starts out checked.
                    var IsChecked = Sources.Includes(source);
                    clbSources.Items.Add(source, IsChecked);
                }
            }
        }

        public IEnumerable<SerialSource> SelectedSources
        {
            get
            {
                // The iterator reads CheckedItems only when enumerated, so the result reflects the
                // check marks at that moment.
                foreach ( SerialSource source in clbSources.CheckedItems )
                    yield return source;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if ( disposing && (components != null) )
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

    }
}
