using System;
using System.Windows.Forms;

using MELMEREN.XUtility;

namespace MELMEREN.IDE.Services.Implementations
{
	/// <summary>
	/// Tells the application-wide helpers (ApplicationManager, message titles) which window is
	/// the IDE's main form, the IDE's name and where its help lies.
	/// </summary>
	public class IDEApplicationService : AbstractXService, IXApplicationService
	{
		private readonly Form mainForm;
		private readonly string name;
		private readonly Uri helpUrl;
		private readonly Uri helpIndexUrl;

		/// <summary>
		/// The help addresses may be null when the IDE has no help installed.
		/// </summary>
		public IDEApplicationService(Form mainForm, string name, Uri helpUrl, Uri helpIndexUrl)
		{
			if (mainForm == null) throw new ArgumentNullException("mainForm");
			if (name == null) throw new ArgumentNullException("name");
			this.mainForm = mainForm;
			this.name = name;
			this.helpUrl = helpUrl;
			this.helpIndexUrl = helpIndexUrl;
		}

		public Form ApplicationMainForm
		{
			get { return mainForm; }
		}

		public string ApplicationName
		{
			get { return name; }
		}

		public Uri ApplicationHelpUrl
		{
			get { return helpUrl; }
		}

		public Uri ApplicationHelpIndexUrl
		{
			get { return helpIndexUrl; }
		}
	}
}
