using System;
using System.IO.Ports;
using System.Linq;
using System.Windows.Forms;

namespace ZENVAREL.SerialEngine.UI.Editors
{
	/// <summary>
	/// Edits a serial source's port configuration; OK applies it to the source.
	/// </summary>
	public class frmRS232Configuration : Form
	{
		private readonly SharedRS232Port m_Source;
		private readonly ComboBox cbBaudRate = new ComboBox();
		/// <summary>
		/// 5 to 8 is the range SerialPort.DataBits accepts.
		/// </summary>
		private readonly NumericUpDown numDataBits = new NumericUpDown { Minimum = 5, Maximum = 8 };
		private readonly ComboBox cbParity = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
		private readonly ComboBox cbStopBits = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
		private readonly ComboBox cbHandshake = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
		private readonly CheckBox chkDTR = new CheckBox { Text = "Enable DTR", AutoSize = true };
		private readonly CheckBox chkRTS = new CheckBox { Text = "Enable RTS", AutoSize = true };
		private readonly Button bttnOK = new Button { Text = "OK", DialogResult = DialogResult.OK };
		private readonly Button bttnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };

		public frmRS232Configuration(SharedRS232Port Source)
		{
			m_Source = Source ?? throw new ArgumentNullException(nameof(Source));
			Text = "Serial Port Configuration";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = MaximizeBox = ShowInTaskbar = false;
			AutoSize = true;
			AutoSizeMode = AutoSizeMode.GrowAndShrink;
			// Enter and Esc act as OK and Cancel. The buttons' DialogResult values close the form.
			AcceptButton = bttnOK;
			CancelButton = bttnCancel;

			var Layout = new TableLayoutPanel { ColumnCount = 2, AutoSize = true, Padding = new Padding(8) };
			Add(Layout, "Baud rate", cbBaudRate);
			Add(Layout, "Data bits", numDataBits);
			Add(Layout, "Parity", cbParity);
			Add(Layout, "Stop bits", cbStopBits);
			Add(Layout, "Handshaking", cbHandshake);
			Add(Layout, "", chkDTR);
			Add(Layout, "", chkRTS);
			Add(Layout, "", new FlowLayoutPanel { AutoSize = true, WrapContents = false, Controls = { bttnOK, bttnCancel } });
			Controls.Add(Layout);

			// The items are the setting strings, and the box stays editable, so a rate not in the
			// list can be typed.
			cbBaudRate.Items.AddRange(Properties.Settings.Default.RS232BaudRates.Cast<string>().ToArray());
			cbParity.Items.AddRange(Enum.GetValues(typeof(Parity)).Cast<object>().ToArray());
			// StopBits.None is left out because SerialPort refuses it.
			cbStopBits.Items.AddRange(Enum.GetValues(typeof(StopBits)).Cast<object>().Where(x => (StopBits)x != StopBits.None).ToArray());
			cbHandshake.Items.AddRange(Enum.GetValues(typeof(Handshake)).Cast<object>().ToArray());

			var Configuration = m_Source.Configuration;
			cbBaudRate.Text = Configuration.BaudRate.ToString();
			numDataBits.Value = Configuration.DataBits;
			// SelectedItem matches boxed enum values by Equals. A value not in the list leaves
			// nothing selected.
			cbParity.SelectedItem = Configuration.Parity;
			cbStopBits.SelectedItem = Configuration.StopBits;
			cbHandshake.SelectedItem = Configuration.Handshaking;
			// The boxes show "enabled" while the configuration stores "disabled", so both are
			// inverted here and in bttnOK_Click.
			chkDTR.Checked = !Configuration.DisableDTR;
			chkRTS.Checked = !Configuration.DisableRTS;

			bttnOK.Click += bttnOK_Click;
		}

		private static void Add(TableLayoutPanel Layout, string strLabel, Control c)
		{
			Layout.Controls.Add(new Label { Text = strLabel, AutoSize = true, Anchor = AnchorStyles.Left });
			Layout.Controls.Add(c);
		}

		/// <summary>
		/// A baud rate that is not a number keeps the dialog open.
		/// </summary>
		private void bttnOK_Click(object sender, EventArgs e)
		{
			if (!int.TryParse(cbBaudRate.Text, out var nBaudRate) || nBaudRate <= 0)
			{
				// DialogResult.None cancels the close that the OK button's DialogResult would
				// cause, so the user can correct the rate.
				DialogResult = DialogResult.None;
				cbBaudRate.Focus();
				return;
			}

			// The configuration is read, changed and assigned back, so the source's setter sees
			// every change whether the getter returns a copy or the live object.
			var Configuration = m_Source.Configuration;
			Configuration.BaudRate = nBaudRate;
			Configuration.DataBits = (int)numDataBits.Value;
			Configuration.Parity = (Parity)cbParity.SelectedItem;
			Configuration.StopBits = (StopBits)cbStopBits.SelectedItem;
			Configuration.Handshaking = (Handshake)cbHandshake.SelectedItem;
			Configuration.DisableDTR = !chkDTR.Checked;
			Configuration.DisableRTS = !chkRTS.Checked;
			m_Source.Configuration = Configuration;
		}
	}
}
