using System;
using System.ComponentModel;
using System.Windows.Forms;
using ZENVAREL.ErrorHandling;
using ZENVAREL.Protocols;
using ZENVAREL.Services;

namespace ZENVAREL.SerialEngine.UI
{
	/// <summary>
	/// The Windows form instance for the error form is created lazily.
	/// </summary>
	public class SerialErrorDestination : IErrorDestination
	{
		private readonly Form m_frmParent;
		private frmCommunicationError m_frmErrorWindow;

        /// <param name="frmParent">The form onto which the error dialog appears to be attached. Think owner and alignment reference.</param>
        public SerialErrorDestination(Form frmParent)
		{
            if (frmParent == null) { throw new ArgumentNullException("frmParent"); }
			m_frmParent = frmParent;
		}

		/// <summary>
		/// Raise an error with optional context.
		/// Create the error message form if necessary and display the error.
		/// </summary>
		public void RaiseError(IDataEndPoint Context, string strErrorMessage)
		{
			// Calls from a worker thread are marshalled to the parent's UI thread without waiting,
			// so the caller never blocks on the dialog.
			if (m_frmParent.InvokeRequired)
			{
				m_frmParent.BeginInvoke(new Action(() => ShowError(Context?.DisplayName, strErrorMessage)));
			}
			else
			{
				ShowError(Context?.DisplayName, strErrorMessage);
			}
		}

		/// <summary>
		/// Raise an error with no context.
		/// Create the error message form if necessary and display the error.
		/// </summary>
		public void RaiseError(string strErrorMessage)
		{
			if (m_frmParent.InvokeRequired)
			{
				m_frmParent.BeginInvoke(new Action(() => ShowError(null, strErrorMessage)));
			}
			else
			{
				ShowError(null, strErrorMessage);
			}
		}

        /// <summary>
        /// Raise an exception with optional context.
        /// The exception is passed to the error reporting engine.
        /// </summary>
        public void RaiseException(IDataEndPoint Context, Exception ex)
        {
            if (m_frmParent.InvokeRequired)
            {
                m_frmParent.BeginInvoke(new Action(() => ShowException(Context?.DisplayName, ex)));
            }
            else
            {
                ShowException(Context?.DisplayName, ex);
            }
        }

        /// <summary>
        /// Raise an exception with no context.
        /// The exception is passed to the error reporting engine.
        /// </summary>
        public void RaiseException(Exception ex)
        {
            if (m_frmParent.InvokeRequired)
            {
                m_frmParent.BeginInvoke(new Action(() => ShowException(null, ex)));
            }
            else
            {
                ShowException(null, ex);
            }
        }

        /// <summary>
        /// The context is not used here; the exception goes to the registered reporting engine, or
        /// to the global handler when no engine is registered.
        /// </summary>
        private void ShowException(string strContext, Exception ex)
        {
            var reportingEngine = AppServices.GetService<IErrorReportingEngine>();
            if (reportingEngine != null)
            {
                reportingEngine.Report(ex, false);
            }
            else
            {
                GlobalErrorHandler.ReportError(ex, false);
            }
        }

        /// <summary>
        /// Runs on the UI thread only. One error window is created on first use and reused, so
        /// later errors are appended to the same window instead of opening new ones.
        /// </summary>
        private void ShowError(string strContext, string strErrorMessage)
		{
			if (m_frmErrorWindow == null)
				m_frmErrorWindow = new frmCommunicationError();
			m_frmErrorWindow.AddError(strContext, strErrorMessage);
			// Showing with the parent as owner keeps the window above it; calling Show again on an
			// open window is harmless, and Activate brings it forward.
			m_frmErrorWindow.Show(m_frmParent);
			m_frmErrorWindow.Activate();
		}
	}
}
