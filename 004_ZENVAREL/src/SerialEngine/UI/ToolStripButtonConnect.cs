/*
 * A toolbar button whose image shows connected or disconnected according to its checked state and
 * width. Changing Size or the check state re-runs UpdateIcon, so the image follows both.
 */
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using ZENVAREL.SerialEngine.UI.Properties;

namespace ZENVAREL.SerialEngine.UI
{
	public class ToolStripButtonConnect : ToolStripButton
	{
		public ToolStripButtonConnect()
		{
			DisplayStyle = ToolStripItemDisplayStyle.Image;
			ImageTransparentColor = Color.Magenta;
			Size = new Size (23, 22);
			Text = "Connect";
			ToolTipText = "Connect to Serial Port";
		    UpdateIcon();
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Image Image
        {
            get
            {
                return base.Image;
            }

            set
            {
                base.Image = value;
            }
        }

        public override Size Size
		{
			get
			{
				return base.Size;
			}

			set
			{
				base.Size = value;
				UpdateIcon();
			}
		}

		private void UpdateIcon()
		{
			// Widths of 64 or more pick the 32 resources, widths under 25 the plain ones, and 25
			// to 63 the 24 ones; the default width of 23 gives the plain pair.
			if (Size.Width >= 64)
			{
				Image = Checked ? Resources.Connected32 : Resources.Disconnected32;
			}
			else if (Size.Width < 25)
			{
				Image = Checked ? Resources.Connected : Resources.Disconnected;
			}
			else
			{
				Image = Checked ? Resources.Connected24 : Resources.Disconnected24;
			}
		}

		protected override void OnCheckStateChanged(System.EventArgs e)
		{
			UpdateIcon();
			base.OnCheckStateChanged(e);
		}
	}
}
