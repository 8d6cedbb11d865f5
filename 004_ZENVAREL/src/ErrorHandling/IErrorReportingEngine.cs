using System;

namespace ZENVAREL.ErrorHandling
{
	/// <summary>
	/// The program's error reporter; when registered it replaces GlobalErrorHandler.
	/// </summary>
	public interface IErrorReportingEngine
	{
		/// <summary>
		/// bUserAction is true for an error of something the user asked for, false for one
		/// from background communication.
		/// </summary>
		void Report(Exception ex, bool bUserAction);
	}
}
