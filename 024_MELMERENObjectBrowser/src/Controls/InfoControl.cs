using MELMEREN.CodeCompletion;
using MELMEREN.CodeCompletion.XmlDoc;
using MELMEREN.Localization;
using MELMEREN.ObjectBrowser.Services;
using static MELMEREN.ObjectBrowser.Services.XSLT;
using MELMEREN.SourceCode.Languages;
using MELMEREN.SourceCode.ReflectedData;
using MELMEREN.Windows.Forms;
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Xsl;

namespace MELMEREN.ObjectBrowser.Controls
{
	/// <summary>
	/// Элемент управления, отвечающий за отображение подробных сведений
	/// о выбраном типе.
	/// </summary>
	public class InfoControl : MELMEREN.Windows.Forms.UserControl
	{
		/// <summary>
		/// Every internal link starts with this prefix. OnNavigating recognises it and DisplayInfo
		/// builds it, so both must change together.
		/// </summary>
		private const string UrlMELMERENPrefix = "about:black#sgphelp://";
		private System.ComponentModel.Container components;
		private BrowserControl browserControl;
		private readonly XslCompiledTransform xslMembers; 
		private readonly XslCompiledTransform xslOverview;
		private readonly XslCompiledTransform xslOverloads;

		private readonly ILanguage language;
		private readonly XsltArgumentList args;
		private ObjectBrowserForm form;
		private DisplayModes loadNextTimeMode;
		private ICodeCompletionObject loadNextTime;
		private ICodeCompletionObject loadedCodeObject;
		/// <summary>
		/// This is a counter rather than a flag, so nested FocusItem calls stay suppressed until
		/// the outermost one returns.
		/// </summary>
		private int suspendNavigate;
		private string htmlData;

		/// <summary>
		/// Событие "перехвата навигации по информации CC-объекта".
		/// </summary>
		/// <remarks>
		/// Производится при переходе по ссылке в информации об объекте.
		/// </remarks>
		public event NavigateEventHandler Navigate;	

		/// <summary>
		/// Вызывает событие <see cref="Navigate"/> с указанными аргументами.
		/// </summary>
		/// <param name="e">Аргументы события.</param>
		protected void FireNavigateEvent(NavigateEventArgs e)
		{
			if (Navigate != null)
			{
				Navigate(this, e);
			}
		}

		internal ObjectBrowserForm ObjectBrowser
		{
			get { return form; }
			set { form = value; }
		}

		private bool navigatePermission = true;

		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="InfoControl"/>.
		/// </summary>
		public InfoControl()
		{
			language = LanguageManager.CurrentLanguage;
			args = new XsltArgumentList();
			args.AddParam("TempResourcePath", 
				string.Empty, 
				ResourceManager.TempResourcePath);
			args.AddExtensionObject(
				"urn:MELMERENLocalizator", 
				new XslLocalizatorProvider());
			args.AddExtensionObject(
				"urn:MELMERENUtility",
				new XslUtilityProvider());
			XmlDocument commonXsl = ResourceManager.GetEmbeddedXmlFile(
				"MELMEREN.ObjectBrowser.Resources.common.xsl");
			xslOverview = ProcessCommonXSLT(
				ResourceManager.GetEmbeddedXmlFile(
				"MELMEREN.ObjectBrowser.Resources.overview.xsl"),
				commonXsl);
			xslMembers = ProcessCommonXSLT(
				ResourceManager.GetEmbeddedXmlFile(
				"MELMEREN.ObjectBrowser.Resources.members.xsl"),
				commonXsl);
			// Overloads mode selects this transform in DoSetPage, and it is never loaded.
			xslOverloads = null;

			InitializeComponent();

			// Both handlers must be attached after InitializeComponent, because browserControl is
			// created there.
			browserControl.DocumentCompleted += OnDocumentCompleted;
			browserControl.Navigating += OnNavigating;
		}

		/// <summary>
		/// Разрешает или запрещает загрузку документов в браузере.
		/// </summary>
		/// <value>
		/// <c>true</c>, если загрузка документов разрешена; в противном случае -
		/// <c>false</c>. По умолчанию используется значение <c>true</c>.
		/// </value>
		public bool NavigatePermission
		{
			get { return navigatePermission; }
			set { navigatePermission = value; }
		}

		private void OnNavigating(object sender, WebBrowserNavigatingEventArgs e)
		{
			string url = e.Url.ToString();
			// A link is handled only while no page is pending, so a click during loading is
			// ignored.
			if ((loadNextTime == null) && url.StartsWith(UrlMELMERENPrefix))
			{
				// "@@@" stands in for '#', which DisplayInfo replaces when composing the URL,
				// because '#' would be taken as a fragment separator.
				string objValue = url.Substring(UrlMELMERENPrefix.Length).Replace("@@@", "#");

				loadNextTimeMode = DisplayModes.Overview;
				// A trailing slash or backslash is stripped before the suffix test, so
				// ".../T:X@Members/" still yields Members mode.
				if (objValue.EndsWith("/") || objValue.EndsWith("\\"))
				{
					objValue = objValue.Substring(0, objValue.Length - 1);
				}
				if (objValue.EndsWith("@Members"))
				{
					loadNextTimeMode = DisplayModes.Members;
					// Eight is the length of "@Members".
					objValue = objValue.Substring(0, objValue.Length - 8);
				}

				// определение области поиска ссылки
				ICodeCompletionObject[] compilationUnits;
				// Links are resolved against the current assembly and the assemblies it
				// references. When nothing is loaded, every cached compilation unit is searched
				// instead.
				if (loadedCodeObject != null)
				{
					// текущая сборка и сборки, на которые она ссылается
					ICodeCompletionObject compilationUnit = 
						Utility.GetCompilationUnit(loadedCodeObject);
					ICountedEnumerable<ICodeCompletionReference> references = 
						compilationUnit.References;
					// The array is sized for every reference plus the current unit. References
					// missing from the cache leave slots unused, and those are trimmed below.
					compilationUnits = new ICodeCompletionObject[references.Count + 1];
					compilationUnits[0] = compilationUnit;
					int count = 1;
					foreach (ICodeCompletionReference reference in references)
					{
						ICodeCompletionObject refCompilationUnit = 
							RootNamespaceCache.GetRootNamespace(reference.AssemblyName);
						if (refCompilationUnit != null)
						{
							compilationUnits[count++] = refCompilationUnit;
						}
					}
					if (count < compilationUnits.Length)
					{
						ICodeCompletionObject[] found = new ICodeCompletionObject[count];
						Array.Copy(compilationUnits, 0, found, 0, count);
						compilationUnits = found;
					}
				}
				else
				{
					compilationUnits = RootNamespaceCache.CachedCompilationUnits;
				}

				// разрешение ссылки
				ICodeCompletionObjectResolution resolution = 
					new XmlCrefResolver(compilationUnits).Resolve(objValue);
				// Only a non-empty resolution whose classification is consistent is followed;
				// otherwise the link does nothing.
				ICodeCompletionObject target = 
					resolution.Count > 0 && resolution.IsClassificationConsistent ?
					resolution.Representant.Object : null;
				if (target != null)
				{
					ICodeCompletionObject targetCompilationUnit = 
						Utility.GetCompilationUnit(target);
					if (!ObjectBrowser.CompilationUnits.Contains(targetCompilationUnit))
					{
						ObjectBrowser.CompilationUnits.Add(targetCompilationUnit);
					}
					// Focusing the tree item triggers DisplayInfo through selection. The counter
					// makes that call return immediately, so it cannot reset loadNextTime.
					this.suspendNavigate++;
					try
					{
						ObjectBrowser.NavigatorControl.FocusItem(target);
					}
					finally
					{
						this.suspendNavigate--;
					}
					// для области имен отображаются её члены
					if (Utility.IsNamespace(
						target.Classification))
					{
						loadNextTimeMode = DisplayModes.Members;
					}
					loadNextTime = target;
					loadedCodeObject = target;
				}
			}
		}

		/// <summary>
		/// This builds a single stylesheet from the shared common.xsl children followed by the main
		/// file's children. ChildNodes[1] assumes each document starts with an XML declaration and
		/// then the root element.
		/// </summary>
		private XslCompiledTransform ProcessCommonXSLT(XmlDocument mainDoc, 
			XmlDocument xlsCommon)
		{
			if (mainDoc == null)
			{
				throw new ArgumentNullException("mainDoc");
			}
			if (xlsCommon == null)
			{
				throw new ArgumentNullException("xlsCommon");
			}
			XmlNode mainDocNode = mainDoc.ChildNodes[1];
			XmlNode xslCommonNode = xlsCommon.ChildNodes[1];
			// создание рабочей области
			MemoryStream mem = new MemoryStream();
			XmlWriter writer = new XmlTextWriter(mem, Encoding.UTF8);
			// начать запись документа
			writer.WriteStartDocument();
			// начало модифицируемого объекта
			writer.WriteStartElement("xsl:transform");
			// объявлние атрибутов
			writer.WriteAttributeString("version", "1.0");
			// These namespace declarations must match the extension URNs registered in the
			// constructor's argument list.
			writer.WriteAttributeString("xmlns:xsl", "http://www.w3.org/1999/XSL/Transform");
			writer.WriteAttributeString("xmlns:ms", "urn:schemas-microsoft-com:xslt");
			writer.WriteAttributeString("xmlns:MELMERENLocalizator", "urn:MELMERENLocalizator");
			writer.WriteAttributeString("xmlns:MELMERENUtility", "urn:MELMERENUtility");
			// добавление дочерних элементов в модифицируемый объект
			foreach (XmlNode node in xslCommonNode)
			{
				node.WriteTo(writer);
			}
			bool f = true;
			foreach (XmlNode node in mainDocNode)
			{
				// The first child of the main stylesheet is skipped.
				if (f) { f = false; continue; }
				node.WriteTo(writer);
			}
			// конец модифицируемого объекта
			writer.WriteEndElement();
			// конец записи документа
			writer.WriteEndDocument();
			// создание нового пустого документа
			XmlDocument xslFinalDoc = new XmlDocument();
			// сброс буфера записи данных в рабочую область
			writer.Flush();
			// сброс буфера данных
			mem.Flush();
			// переместить в начало рабочей области
			mem.Seek(0, 0);
			// загрузить в пустой документ данные из рабочей области
			xslFinalDoc.Load(mem);
			// The stream is read back only after the writer has been flushed and rewound; loading
			// earlier would get an incomplete document.
			XslCompiledTransform xslFinal = new XslCompiledTransform();
			xslFinal.Load(xslFinalDoc);
			// закрытие рабочей области и области записи данных
			writer.Close();
			mem.Close();
			return xslFinal;
		}

		/// <summary>
		/// Обновляет отображаемые сведения.
		/// </summary>
		public void RefreshPage()
		{
			// A mode of zero means nothing has been shown yet, and SdkReference pages are not
			// rebuilt here.
			if (loadNextTimeMode != 0 &&
				loadNextTimeMode != DisplayModes.SdkReference &&
				loadedCodeObject != null)
			{
				DisplayInfo(loadedCodeObject, loadNextTimeMode);
			}
		}

		/// <summary>
		/// Отображает сведения, соответствующие указанному результату
		/// разрешения ссылки.
		/// </summary>
		/// <param name="resolution">
		/// Результат разрешения ссылки на интересующий тип.
		/// </param>
		/// <param name="mode">Режим отображения информации.</param>
		/// <remarks>
		/// Если <paramref name="resolution"/> имеет значение <c>null</c> или
		/// классификационно не согласован, сведения не отображаются.
		/// </remarks>
		public void DisplayInfo(ICodeCompletionObjectResolution resolution, 
			DisplayModes mode)
		{
			if (resolution != null && resolution.IsClassificationConsistent)
			{
				DisplayInfo(resolution.Representant.Object, mode);
			}
		}

		/// <summary>
		/// Отображает сведения, соответствующие указанному CC-объекту.
		/// </summary>
		/// <param name="ccObject">
		/// CC-объект интересующего типа.
		/// </param>
		/// <param name="mode">Режим отображения информации.</param>
		public void DisplayInfo(ICodeCompletionObject ccObject, 
			DisplayModes mode)
		{
			// если запрещён автоматический переход по ссылке, то выход
			if (suspendNavigate > 0)
			{
				// This runs while OnNavigating focuses a tree item; state is left untouched so the
				// pending link load survives.
				return;
			}
			loadNextTime = null;
			loadedCodeObject = null;
			if (!navigatePermission)
			{
				// When navigation is disabled, the browser is sent to the plain page and no object
				// is recorded as loaded.
				browserControl.Navigate("about:black");
				return;
			}
			// A zero mode clears the current object without navigating.
			if (mode == 0)
			{
				return;
			}
			loadNextTime = ccObject;
			loadedCodeObject = ccObject;
			loadNextTimeMode = mode;
			// '#' is encoded as "@@@" here and decoded again in OnNavigating.
			string url = XmlCrefComposer.Instance.Compose(
				ccObject).Replace("#", "@@@");
			switch (mode)
			{
				case DisplayModes.Members:
					url += "@Members";
					break;
				case DisplayModes.Overview:
					break;
			}
			// запуск процесса перехода (требует дополнительной подготовки)
			browserControl.Navigate(UrlMELMERENPrefix + url);
		}

		private void DoSetPage()
		{
			// выставление курсора ожидания
			// это необходимо, так как процесс может занять продолжительное время
			Cursor = Cursors.WaitCursor;
			try
			{
				try
				{
					// объявление локальных переменных
					ICodeCompletionObject ccObject = loadNextTime;
					XslCompiledTransform xslTransform;
					if (ccObject == null)
					{
						// This throws into the catch below, so a missing target shows an exception
						// page instead of leaving the previous HTML.
						throw new ArgumentNullException("loadNextTime");
					}
					// The pending object is cleared before the transform, so a failure cannot make
					// every later DocumentCompleted retry it.
					loadNextTime = null;
					// выбор способа отображения информации подготовка XSLT
					switch (loadNextTimeMode)
					{
						case DisplayModes.Members:
							xslTransform = xslMembers;
							break;
						case DisplayModes.Overloads:
							xslTransform = xslOverloads;
							break;
						case DisplayModes.Overview:
							xslTransform = xslOverview;
							break;
						// An unknown mode falls back to Overview and records that choice, so
						// RefreshPage reuses it.
						default:
							xslTransform = xslOverview;
							loadNextTimeMode = DisplayModes.Overview;
							break;
					}
					// отображение информации
					htmlData = XSLT.TransformToString(
						new XmlInfoGenerator(language)
						.GetXmlInfo(ccObject,
						loadNextTimeMode,
						ObjectBrowser.NavigatorControl.TreeView.Settings),
						xslTransform,
						args);
				}
				catch (Exception ex)
				{
					Cursor = Cursors.Default;
					// The page shows the exception text, and the exception is also reported
					// through the thread-exception handler.
					htmlData = GenerateExceptionHtml(ex);
					// отправка исключения в обработчик
					Application.OnThreadException(ex);
				}
			}
			finally
			{
				// возвращение курсора обычного состояния
				Cursor = Cursors.Default;
			}
		}

		/// <summary>
		/// Метод, подготавливающий html-код исключения
		/// для последующего отображения его пользователю.
		/// </summary>
		/// <param name="exc">Отображаемое исключение.</param>
		/// <returns>html-код информации об исключении.</returns>
		protected string GenerateExceptionHtml(Exception exc)
		{
			// The message and stack trace are inserted without HTML escaping.
			return "<html><head><title>Exception: " + exc.Message + 
				"</title></head><body>" +
				"<pre style=\"font-family:Courier New;font-size:8pt;\">" + 
				exc.ToString() + "</pre></body></html>";
		}

		private void OnDocumentCompleted(object sender, ref string loadHtml)
		{
			if (loadNextTime != null)
			{
				DoSetPage();
			}
			// The HTML is rebuilt only when a load is pending; otherwise the last generated page
			// is returned again.
			loadHtml = htmlData;
		}

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.browserControl = new MELMEREN.ObjectBrowser.Controls.BrowserControl();
			this.SuspendLayout();
			// 
			// browserControl
			//
			this.browserControl.Dock = DockStyle.Fill;
			this.browserControl.Location = new System.Drawing.Point(0, 0);
			this.browserControl.Name = "browserControl";
			this.browserControl.Size = new System.Drawing.Size(248, 192);
			this.browserControl.TabIndex = 1;
			// 
			// InfoControl
			// 
			this.Controls.Add(this.browserControl);
			this.Name = "InfoControl";
			this.Size = new System.Drawing.Size(248, 192);
			this.ResumeLayout(false);
		}

		#endregion

		/// <summary>
		/// Метод вызывается при локализации окна управления
		/// </summary>
		/// <param name="e">Параметры связанных с событием данных.</param>
		protected internal override void OnLocalizationChanged(System.EventArgs e)
		{
			base.OnLocalizationChanged (e);
			this.Text = 
				LocalizationManager.GetString(
				"MELMEREN.ObjectBrowser.Controls.InfoControl.Text");
		}

		/// <summary>
		/// Очищает все используемые ресурсы.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
	}
}
