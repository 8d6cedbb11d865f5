/*
 * A drop-down-only tool-strip combo box listing serial port names from the IPortManager service,
 * refreshed at construction and each time the list opens. Each refresh saves the selected port and
 * restores it through SelectedPort, which selects a matching item or adds the port if none
 * matches.
 */
using System.Windows.Forms;
using System.ComponentModel;
using System;
using System.Linq;
using ZENVAREL.Services;

namespace ZENVAREL.SerialEngine.UI
{
	/// <summary>
	/// Selector for RS232 ports
	/// </summary>
	public class ToolStripPortSelector : ToolStripComboBox
	{
		public ToolStripPortSelector()
		{
			DropDownStyle = ComboBoxStyle.DropDownList;
			DropDownWidth = 170;
			DropDown += ToolStripPortSelector_DropDown;
			UpdatePorts();
		}

		private void ToolStripPortSelector_DropDown(object sender, EventArgs e)
		{
			UpdatePorts();
		}

		private void UpdatePorts()
		{
			// Preserve original port
			var originalPort = SelectedPort;

			Items.Clear();

            AppServices.Require<IPortManager>(pm =>
			{
			    Items.AddRange (((from p in pm.GetSerialPortNames (true, true, false, null)
			            select p.Name).ToArray()));
			});

		    SelectedPort = originalPort;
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

        public RS232PortName SelectedPort
		{
			get
			{
				var rs232PortName = SelectedItem as RS232PortName;
			    // With nothing selected, or a selected item that is not an RS232PortName, the
			    // getter returns a new default RS232PortName instead of null.
			    return rs232PortName ?? new RS232PortName();
			}
			set
			{
			    if (!Equals (SelectedPort, value))
				{
					for (var nItem=0; nItem<Items.Count; nItem++)
					{
						var pi = (RS232PortName)Items[nItem];
					    // A null value matches the first item whose Type is None; otherwise items
					    // are compared with Equals, and an unmatched value is appended and
					    // selected.
					    if (value == null && pi.Type == RS232PortName.EPortType.None ||
					        pi.Equals (value))
					    {
					        SelectedIndex = nItem; // perfect match.
					        return;
					    }
					}
				    SelectedIndex = Items.Add (value);
				}
			}
		}
	}
}
