using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;

using MELMEREN.IDE.Controls;
using MELMEREN.Windows.Forms;
using MELMEREN.XUtility;

namespace MELMEREN.IDE.Services.Implementations
{
	/// <summary>
	/// Shows exceptions to the user and records them in the error log. Sending logs and feedback
	/// to the maker is not part of this edition, so a feedback request is reported as an
	/// unavailable function.
	/// </summary>
	public class ErrorReportingService : AbstractXService, IErrorReportingService
	{
		public void ShowException(Exception exception)
		{
			ShowException(exception, null, false);
		}

		public void ShowException(Exception exception, bool handled)
		{
			ShowException(exception, null, handled);
		}

		public void ShowException(Exception exception, string extraLog)
		{
			ShowException(exception, extraLog, false);
		}

		/// <summary>
		/// Records the exception and shows its full text, with the extra log under it, over the
		/// main form; an unhandled exception is shown as an error, a handled one as a warning.
		/// </summary>
		public void ShowException(Exception exception, string extraLog, bool handled)
		{
			if (exception == null) throw new ArgumentNullException("exception");
			ErrorReportingLogger.ReportNonfatalException(exception);
			string text = exception.ToString();
			if (extraLog != null && extraLog.Length > 0)
			{
				text += Environment.NewLine + Environment.NewLine + extraLog;
			}
			MessageBox.Show(ApplicationManager.ApplicationMainForm, text, ApplicationManager.ApplicationName, MessageBoxButtons.OK,
				handled ? MessageBoxIcon.Warning : MessageBoxIcon.Error);
		}

		public void ShowClassifiedException(Exception exception)
		{
			ShowClassifiedException(exception, null, false);
		}

		public void ShowClassifiedException(Exception exception, bool handled)
		{
			ShowClassifiedException(exception, null, handled);
		}

		public void ShowClassifiedException(Exception exception, string extraLog)
		{
			ShowClassifiedException(exception, extraLog, false);
		}

		/// <summary>
		/// Records the exception and shows the stock error text of its kind: a file whose content
		/// cannot be read is a bad file format, anything else a miscellaneous error. The dialog
		/// offers the full text through ShowException.
		/// </summary>
		public void ShowClassifiedException(Exception exception, string extraLog, bool handled)
		{
			if (exception == null) throw new ArgumentNullException("exception");
			ErrorReportingLogger.ReportNonfatalException(exception);
			HandledExceptionType type = exception is FormatException || exception is XmlException || exception is EndOfStreamException
				? HandledExceptionType.BadFileFormat
				: HandledExceptionType.MiscellaneousError;
			HandledExceptionForm.ShowHandledException(exception, type);
		}

		public void ShowFeedback()
		{
			ReportFeedbackUnavailable();
		}

		public void ShowFeedback(string subject, string typeMessage, char feedbackType, bool subjectEnabled, bool feedbackTypeEnabled)
		{
			ReportFeedbackUnavailable();
		}

		public void ShowFeedback(string subject, string message, char feedbackType, bool subjectEnabled, bool feedbackTypeEnabled, bool sendCurrentProject)
		{
			ReportFeedbackUnavailable();
		}

		private static void ReportFeedbackUnavailable()
		{
			IDemoUnavailableFunctionNotifierService notifier = (IDemoUnavailableFunctionNotifierService)XServiceManager.Services[typeof(IDemoUnavailableFunctionNotifierService)];
			if (notifier != null)
			{
				notifier.ReportUnavailableFunction();
			}
		}
	}
}
