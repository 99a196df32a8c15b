using System;

using MELMEREN.XUtility;

namespace MELMEREN.IDE.Services
{
	/// <summary>
	/// This interface describes the error reporting service that shows an error dialog when an exception
	/// is thrown and send log when the user wants to. The other functionalities included in this interface are
	/// that it makes the current project silent / normal and fatal / non-fatal.
	/// </summary>
	public interface IErrorReportingService : IXService
	{
		/// <summary>
		/// Shows an error message from the given exception object. It announces that it has not been handled.
		/// </summary>
		/// <param name="exception">The exception object that the error message is drawn from</param>
		void ShowException( Exception exception );

		/// <summary>
		/// Shows an error message from the given exception object. 
		/// </summary>
		/// <param name="exception">The exception object that the error message is drawn from</param>
		/// <param name="handled">Whether the exception is handled or not</param>
		void ShowException( Exception exception, bool handled );

		/// <summary>
		/// Shows an error message from the given exception object. It announces that it has not been handled.
		/// </summary>
		/// <param name="exception">The exception object that the error message is drawn from</param>
		/// <param name="extraLog">Extra log</param>
		void ShowException( Exception exception, string extraLog );

		/// <summary>
		/// Shows an error message from the given exception message. 
		/// </summary>
		/// <param name="exception">The exception object that the error message is drawn from</param>
		/// <param name="extraLog">Extra log</param>
		/// <param name="handled">Whether the exception is handled or not</param>
		void ShowException( Exception exception, string extraLog, bool handled );

		/// <summary>
		/// Show according to the classification the exception. It announces that hte exception has not been handled.
		/// </summary>
		/// <param name="exception">The exception.</param>
		void ShowClassifiedException( Exception exception );

		/// <summary>
		/// Show according to the classification the exception
		/// </summary>
		/// <param name="exception">The exception.</param>
		/// <param name="handled">Specify whether the exception, the exception has been handled or not.</param>
		void ShowClassifiedException( Exception exception, bool handled );

		/// <summary>
		/// Show according to the classification the exception. It announces that hte exception has not been handled.
		/// </summary>
		/// <param name="exception">The exception.</param>
		/// <param name="extraLog">Extra Log</param>
		void ShowClassifiedException( Exception exception, string extraLog );

		/// <summary>
		/// Show according to the classification the exception.
		/// </summary>
		/// <param name="exception">The exception.</param>
		/// <param name="extraLog">Extra Log</param>
		/// <param name="handled">Specify whether the exception, the exception has been handled or not.</param>
		void ShowClassifiedException( Exception exception, string extraLog, bool handled );

		/// <summary>
		/// Shows the feedback.
		/// </summary>
		void ShowFeedback( );

		/// <summary>
		/// Shows the feedback.
		/// </summary>
		void ShowFeedback( string subject, string typeMessage, char feedbackType, bool subjectEnabled, bool feedbackTypeEnabled );

		/// <summary>
		/// Shows the feedback.
		/// </summary>
		void ShowFeedback( string subject, string message, char feedbackType, bool subjectEnabled, bool feedbackTypeEnabled, bool sendCurrentProject );
	}
}
