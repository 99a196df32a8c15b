/*
 * Keeps a process-wide registry of project templates, held both in a list in load order and in a
 * hashtable keyed by template name. The static constructor fills it through ReloadTemplates, then
 * initializes IconCode and selects the Baltie 3D Conjure template as current. ReloadTemplates
 * reads the embedded template configs first and then any Template.config in subfolders of the
 * user's Templates settings folder. LoadTemplate keeps the list and hashtable in step and rejects
 * a repeated name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

using MELMEREN.CodeCompletion;
using MELMEREN.IDE;
using MELMEREN.SourceCode;
using MELMEREN.XUtility;
using MELMEREN.Localization;

namespace MELMEREN.Baltie4.IconCode
{
	public class TemplateManager
	{
		/// <summary>
		/// Template name strings; Baltie3DConjureApplicationTemplate is looked up by name in the
		/// static constructor.
		/// </summary>
		public const string HTMLPage = "HTML Page"; 
		public const string CSharp2DApplication = "C# 2D Application"; 
		public const string CSharp3DApplication = "C# 3D Application";
		public const string CSharpConsoleApplication = "C# Console Application";
		public const string CSharpWindowsApplication = "C# Windows Application";
		public const string CSharpEmptyApplication = "C# Empty Application";
		public const string CSharpSmartDeviceApplication = "C# Smart Device Application";

		public const string Application2DTemplate = "2D Application";
		public const string ApplicationWindowsTemplate = "Windows Application";
		public const string Application3DTemplate = "3D Application";
		public const string Baltie2DApplicationTemplate = "Baltie 2D Application";
		public const string Baltie3DApplicationTemplate = "Baltie 3D Application";
		public const string Baltie3DConjureApplicationTemplate = "Baltie 3D Conjure Application";
		public const string Baltie2DConjureApplicationTemplate = "Baltie 2D Conjure Application";
		public const string ConsoleApplicationTemplate = "Console Application"; 
		public const string TextEditorTemplate = "TextEditor";

		/// <summary>
		/// Category names in invariant form; the Localized properties below fetch display text for
		/// four of them.
		/// </summary>
		public const string CategoryCSharp = "C#";
		public const string CategoryHTML = "HTML";
		public const string Category3D = "3D";
		public const string Category2D = "2D";
		public const string CategoryTextEditor = "TextEditor";
		public const string CategoryConsole = "Console";
		public const string CategoryWindows = "Windows";

		/// <summary>
		/// Each read calls LocalizationManager again; nothing is cached here.
		/// </summary>
		public static string Category3DLocalized { get { return LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.TemplateManager.3D"); } }
		public static string Category2DLocalized { get { return LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.TemplateManager.2D"); } }
		public static string CategoryConsoleLocalized { get { return LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.TemplateManager.Console"); } }
		public static string CategoryWindowsLocalized { get { return LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.TemplateManager.Windows"); } }

		/// <summary>
		/// Both collections stay null until the first ReloadTemplates, which the static constructor
		/// runs.
		/// </summary>
		private static List<Template> templates = null;
		private static Hashtable templateNames = null;
		private static Template currentTemplate = null;

		public static Template CurrentTemplate
		{
			get
			{
				return currentTemplate;
			}
			set
			{
				if (currentTemplate != value)
				{
					currentTemplate = value;
				}
			}
		}

		public static bool ExistTemplateFromName(string name)
		{
			if (name == null) throw new ArgumentNullException("name");
			// The hashtable uses the default comparer, so names match exactly and
			// case-sensitively.
			return templateNames.Contains(name);
		}

		public static Template TemplateFromName(string name)
		{
			if (name == null) throw new ArgumentNullException("name");
			// Hashtable returns null for an unknown name, so an unknown name gives null rather
			// than an exception.
			return (Template)templateNames[name];
		}

		public static Template[] Templates
		{
			// Returns a new array on each read, so callers cannot change the registry through it.
			get { return templates.ToArray(); }
		}

		private static void LoadTemplate(Stream inStream, bool fromResource)
		{
			Template newTemplate = Template.LoadTemplate(inStream);
			// The name goes into the hashtable before the list, so a duplicate throws and reaches
			// neither; the throw also stops ReloadTemplates, leaving later templates unloaded.
			if (!templateNames.Contains(newTemplate.Name))
			{
				templateNames.Add(newTemplate.Name, newTemplate);
			}
			else
			{
				throw new ApplicationException("Error: Template '" + newTemplate.Name + "' already exists! ");
			}
			templates.Add(newTemplate);
		}

		public static void ReloadTemplates()
		{
			// clear the lists
			if (templates != null)
			{
				// Later calls reuse the existing collections; the first call creates both with
				// room for 32 entries.
				templateNames.Clear();
				templates.Clear();
			}
			else
			{
				templateNames = new Hashtable(32);
				templates = new List<Template>(32);
			}
			
			// Embedded templates load first in this fixed order, which becomes their order in
			// Templates; user templates follow.
			using (new TimeDiagnostics("TemplateManager: Loading templates ... "))
			{
				LoadTemplate(Assembly.GetExecutingAssembly().GetManifestResourceStream("MELMEREN.Baltie4.IconCode.Templates.App2D.Template.config"), true);
				LoadTemplate(Assembly.GetExecutingAssembly().GetManifestResourceStream("MELMEREN.Baltie4.IconCode.Templates.App3D.Template.config"), true);
				LoadTemplate(Assembly.GetExecutingAssembly().GetManifestResourceStream("MELMEREN.Baltie4.IconCode.Templates.AppWindows.Template.config"), true);
				LoadTemplate(Assembly.GetExecutingAssembly().GetManifestResourceStream("MELMEREN.Baltie4.IconCode.Templates.Baltie2D.Template.config"), true);
				LoadTemplate(Assembly.GetExecutingAssembly().GetManifestResourceStream("MELMEREN.Baltie4.IconCode.Templates.Baltie3D.Template.config"), true);
				LoadTemplate(Assembly.GetExecutingAssembly().GetManifestResourceStream("MELMEREN.Baltie4.IconCode.Templates.Baltie3D.Conjure.Template.config"), true);
				LoadTemplate(Assembly.GetExecutingAssembly().GetManifestResourceStream("MELMEREN.Baltie4.IconCode.Templates.Baltie2D.Conjure.Template.config"), true);
				LoadTemplate(Assembly.GetExecutingAssembly().GetManifestResourceStream("MELMEREN.Baltie4.IconCode.Templates.Console.Template.config"), true);
				LoadTemplate(Assembly.GetExecutingAssembly().GetManifestResourceStream("MELMEREN.Baltie4.IconCode.Templates.HTMLPage.Template.config"), true);

				LoadTemplate(Assembly.GetExecutingAssembly().GetManifestResourceStream("MELMEREN.Baltie4.IconCode.Templates.AppCSharp.SmartDevice.Template.config"), true);
				LoadTemplate(Assembly.GetExecutingAssembly().GetManifestResourceStream("MELMEREN.Baltie4.IconCode.Templates.AppCSharp.Console.Template.config"), true);
				LoadTemplate(Assembly.GetExecutingAssembly().GetManifestResourceStream("MELMEREN.Baltie4.IconCode.Templates.AppCSharp.Windows.Template.config"), true);
				LoadTemplate(Assembly.GetExecutingAssembly().GetManifestResourceStream("MELMEREN.Baltie4.IconCode.Templates.AppCSharp.App2D.Template.config"), true);
				LoadTemplate(Assembly.GetExecutingAssembly().GetManifestResourceStream("MELMEREN.Baltie4.IconCode.Templates.AppCSharp.App3D.Template.config"), true);
				LoadTemplate(Assembly.GetExecutingAssembly().GetManifestResourceStream("MELMEREN.Baltie4.IconCode.Templates.AppCSharp.Empty.Template.config"), true);

				LoadTemplate(Assembly.GetExecutingAssembly().GetManifestResourceStream("MELMEREN.Baltie4.IconCode.Templates.TextEditor.Template.config"), true);
			}

			// User templates come from a Templates folder under the user settings path; each
			// subfolder holding a Template.config adds one template, and others are skipped.
			string templatesPath = Path.Combine(XFilePathUtility.GetUserSettingsPath(), "Templates");

			if (Directory.Exists(templatesPath))
			{
				string[] userSettingTemplateDirs = Directory.GetDirectories(templatesPath);

				if (userSettingTemplateDirs != null)
				{
					foreach (string templateDir in userSettingTemplateDirs)
					{
						string configFile = Path.Combine(Path.Combine(templatesPath, templateDir), "Template.config");

						if (File.Exists(configFile))
						{
							// The file stream is closed after loading, even if LoadTemplate
							// throws.
							using (Stream fileStream = new FileStream(configFile, FileMode.Open, FileAccess.Read))
							{
								LoadTemplate(fileStream, false);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Runs on first use of the class: templates load before IconCode.Initialize, then the
		/// current template is picked by name and stays null if no loaded template has that name.
		/// </summary>
		static TemplateManager()
		{
			ReloadTemplates();
			IconCode.Initialize();

			CurrentTemplate = TemplateFromName(Baltie3DConjureApplicationTemplate);
		}
	}
}
