using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

using MELMEREN.HelpCompiler;
using MELMEREN.XUtility;

namespace MELMEREN.Windows.Forms
{
	/// <summary>
	/// Application-wide facts for forms and controls: the main form, the application name and
	/// icon, and the help. They come from the IXApplicationService registered with
	/// XServiceManager; without one there is no main form and the name is the product name.
	/// </summary>
	public sealed class ApplicationManager
	{
		private static HelpIndex helpIndex;
		private static Uri helpIndexUrl;

		// we do not want you to instantiate this class :)
		private ApplicationManager()
		{
		}

		private static IXApplicationService ApplicationService
		{
			get { return XServiceManager.Services[typeof(IXApplicationService)] as IXApplicationService; }
		}

		/// <summary>
		/// The main form of the application, or null.
		/// </summary>
		public static Form ApplicationMainForm
		{
			get
			{
				IXApplicationService service = ApplicationService;
				return service == null ? null : service.ApplicationMainForm;
			}
		}

		/// <summary>
		/// The name shown in message box titles.
		/// </summary>
		public static string ApplicationName
		{
			get
			{
				IXApplicationService service = ApplicationService;
				return service != null && service.ApplicationName != null ? service.ApplicationName : Application.ProductName;
			}
		}

		/// <summary>
		/// The icon of the main form, which other forms of the application take over; null
		/// without a main form.
		/// </summary>
		public static Icon ApplicationIcon
		{
			get
			{
				Form mainForm = ApplicationMainForm;
				return mainForm == null ? null : mainForm.Icon;
			}
		}

		/// <summary>
		/// Opens the contents of the application help over the main form.
		/// </summary>
		public static void ShowHelp()
		{
			ShowHelp(null, ApplicationMainForm);
		}

		/// <summary>
		/// Opens the help topic of a keyword over the main form.
		/// </summary>
		public static void ShowHelp(string helpKeyword)
		{
			ShowHelp(helpKeyword, ApplicationMainForm);
		}

		/// <summary>
		/// Opens the help topic that the help index gives for a keyword; a null or empty keyword,
		/// or one the index does not know, opens the contents. Does nothing when the application
		/// has no help. Failures are reported as nonfatal and show no help.
		/// </summary>
		public static void ShowHelp(string helpKeyword, Control parent)
		{
			try
			{
				IXApplicationService service = ApplicationService;
				Uri helpUrl = service == null ? null : service.ApplicationHelpUrl;
				if (helpUrl == null)
				{
					return;
				}
				string helpFile = helpUrl.IsFile ? helpUrl.LocalPath : helpUrl.ToString();

				HelpIndex.Key key = null;
				if (helpKeyword != null && helpKeyword.Length != 0)
				{
					HelpIndex index = GetHelpIndex(service.ApplicationHelpIndexUrl);
					key = index == null ? null : index[helpKeyword];
				}

				if (key != null)
				{
					Help.ShowHelp(parent, helpFile, HelpNavigator.Topic, key.TopicUrl);
				}
				else
				{
					Help.ShowHelp(parent, helpFile);
				}
			}
			catch (XThreadAbortException)
			{
				throw;
			}
			catch (ThreadAbortException)
			{
				throw;
			}
			catch (ThreadInterruptedException)
			{
				throw;
			}
			catch (Exception e)
			{
				ErrorReportingLogger.ReportNonfatalException(e);
			}
		}

		/// <summary>
		/// The help index read from url, kept until the service names another one; null when there
		/// is none.
		/// </summary>
		private static HelpIndex GetHelpIndex(Uri url)
		{
			lock (typeof(ApplicationManager))
			{
				if (url == null)
				{
					return null;
				}
				if (helpIndex == null || !url.Equals(helpIndexUrl))
				{
					XmlTextReader reader = new XmlTextReader(url.ToString());
					reader.XmlResolver = null;
					try
					{
						helpIndex = HelpIndex.LoadFromFile(reader);
						helpIndexUrl = url;
					}
					finally
					{
						reader.Close();
					}
				}
				return helpIndex;
			}
		}
	}
}
