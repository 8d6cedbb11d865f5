/*
 * A drop-down-only tool-strip combo box listing baud rates from application settings, shown with
 * digit grouping. Refilling keeps the earlier selection, or the nearest listed rate, through
 * SelectedBaudRate, which picks an exact match or else the closest value.
 */
using System.Windows.Forms;
using System.ComponentModel;
using System;

namespace ZENVAREL.SerialEngine.UI
{
	/// <summary>
	/// Selector for RS232 baud rates
	/// </summary>
	public class ToolStripBaudRateSelector : ToolStripComboBox
	{
		public ToolStripBaudRateSelector()
		{
			DropDownStyle = ComboBoxStyle.DropDownList;
			AddDefaultBaudRates();
		    ComboBox.FormatString = "#,###,##0";
		    ComboBox.FormattingEnabled = true;
        }

		/// <summary>
		/// Add the default supported baud rates.
		/// </summary>
		/// <remarks>Preserves the selected entry, if it is compatible or else selects the nearest alternative.</remarks>
		public void AddDefaultBaudRates()
		{
			// Preserve original rate
			var nOriginalRate = SelectedItem == null ? 9600 : (int) SelectedItem;

			Items.Clear();

		    var baudRates = Properties.Settings.Default.RS232BaudRates;
		    foreach (var strRate in baudRates)
		    {
		        Items.Add (int.Parse (strRate));
		    }

		    // Assigning through SelectedBaudRate rather than SelectedIndex lets a rate missing
		    // from the new list fall back to its nearest neighbour.
		    SelectedBaudRate = nOriginalRate;
		}

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override string Text
        {
            get
            {
                return base.Text;
            }

            set
            {
                base.Text = value;
            }
        }

        public int SelectedBaudRate
		{
			get
			{
				return (int)SelectedItem;
			}
			set
			{
				// With items 9600 and 19200 and a request for 14000, the deltas are 4400 and 5200,
				// so 9600 is chosen; on a tie the earlier item wins, since only a strictly smaller
				// delta replaces the best.
				var nBestDelta = Int32.MaxValue;
				var nBestIndex = 0;
				for(var nItem=0; nItem<Items.Count; nItem++)
				{
					var nThisRate = (int) Items[nItem];
					if (nThisRate == value)
					{
						SelectedIndex = nItem; // perfect match.
						return;
					}
					if (Math.Abs (nThisRate - value) < nBestDelta)
					{
					    nBestDelta = Math.Abs (nThisRate - value);
					    nBestIndex = nItem;
					}
				}

			    SelectedIndex = nBestIndex;
			}
		}
	}
}
