using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZENVAREL.SerialEngine.UI
{
	/// <summary>
	/// Collects communication errors with their context. Closing hides the window, so it can be
	/// shown again with the errors it holds.
	/// </summary>
	public class frmCommunicationError : Form
	{
		private readonly ListBox lstErrors = new ListBox { Dock = DockStyle.Fill, HorizontalScrollbar = true, IntegralHeight = false };
		private readonly Button bttnClear = new Button { Text = "Clear", Dock = DockStyle.Bottom };

		public frmCommunicationError()
		{
			Text = "Communication Errors";
			ClientSize = new Size(420, 200);
			ShowInTaskbar = false;
			Controls.Add(lstErrors);
			Controls.Add(bttnClear);
			bttnClear.Click += (s, e) => lstErrors.Items.Clear();
		}

		/// <summary>
		/// strContext names where the error came from; null when it is not known.
		/// </summary>
		public void AddError(string strContext, string strErrorMessage)
		{
			lstErrors.Items.Add(string.Format("{0:T}  {1}{2}", DateTime.Now,
				string.IsNullOrEmpty(strContext) ? "" : strContext + ": ", strErrorMessage));
			lstErrors.TopIndex = lstErrors.Items.Count - 1;
		}

		/// <summary>
		/// The error destination shows the window for every error; .NET refuses Show on a visible form.
		/// </summary>
		public new void Show(IWin32Window Owner)
		{
			if (!Visible)
				base.Show(Owner);
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			if (e.CloseReason == CloseReason.UserClosing)
			{
				e.Cancel = true;
				Hide();
			}
			base.OnFormClosing(e);
		}
	}
}
