using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using ZENVAREL.Services;

namespace ZENVAREL.SerialEngine.UI
{
	/// <summary>
	/// Serial port picker. Lists the ports as ToolStripPortSelector does, rebuilt each time the
	/// list opens; a selected port that is missing stays listed, marked as such.
	/// </summary>
	public class ccPortCombo : UserControl
	{
		private readonly ComboBox m_cbPorts = new ComboBox { Dock = DockStyle.Fill, DropDownStyle = ComboBoxStyle.DropDownList };
		private bool m_bUpdating;

		public ccPortCombo()
		{
			Controls.Add(m_cbPorts);
			m_cbPorts.DropDown += (s, e) => UpdatePorts();
			m_cbPorts.SelectedIndexChanged += (s, e) =>
			{
				if (!m_bUpdating)
					SelectedPortChanged?.Invoke(this, new PortEventArgs(SelectedPort));
			};
			m_cbPorts.SelectionChangeCommitted += (s, e) => SelectionChangeCommitted?.Invoke(this, new PortEventArgs(SelectedPort));
			UpdatePorts();
		}

		/// <summary>
		/// Raised whenever the selection changes, by the user or by code.
		/// </summary>
		public event EventHandler<PortEventArgs> SelectedPortChanged;

		/// <summary>
		/// Raised only when the user picks a port.
		/// </summary>
		public event EventHandler<PortEventArgs> SelectionChangeCommitted;

		/// <summary>
		/// With no selection an empty port name is returned, never null.
		/// </summary>
		public RS232PortName SelectedPort
		{
			get
			{
				return (m_cbPorts.SelectedItem as PortItem)?.Name ?? new RS232PortName();
			}
			set
			{
				if (Equals(SelectedPort, value))
					return;

				for (var nItem = 0; nItem < m_cbPorts.Items.Count; nItem++)
				{
					var pi = (PortItem)m_cbPorts.Items[nItem];
					if (value == null && pi.Name.Type == RS232PortName.EPortType.None || pi.Name.Equals(value))
					{
						m_cbPorts.SelectedIndex = nItem;
						return;
					}
				}
				if (value != null)
					m_cbPorts.SelectedIndex = m_cbPorts.Items.Add(new PortItem(value, false));
			}
		}

		private void UpdatePorts()
		{
			var originalPort = SelectedPort;
			m_bUpdating = true;
			try
			{
				m_cbPorts.Items.Clear();
				AppServices.Require<IPortManager>(pm =>
				{
					m_cbPorts.Items.AddRange((from p in pm.GetSerialPortNames(true, true, false, null)
						select new PortItem(p.Name, p.Present)).ToArray());
				});
				SelectedPort = originalPort;
			}
			finally
			{
				m_bUpdating = false;
			}
		}
	}
}
