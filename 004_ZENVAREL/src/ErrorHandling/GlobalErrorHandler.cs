using System;
using System.Windows.Forms;

namespace ZENVAREL.ErrorHandling
{
	/// <summary>
	/// Reports an error to the user when no IErrorReportingEngine is registered.
	/// </summary>
	public static class GlobalErrorHandler
	{
		public static void ReportError(Exception ex, bool bUserAction)
		{
			MessageBox.Show(ex.Message, Application.ProductName, MessageBoxButtons.OK,
				bUserAction ? MessageBoxIcon.Warning : MessageBoxIcon.Error);
		}
	}
}
