using System;
using System.Collections.Specialized;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Xsl;
using System.Linq;
using System.Windows.Forms;
using MELMEREN.CodeCompletion;
using MELMEREN.GAC;
using MELMEREN.IDE;
using MELMEREN.IDE.Controls;
using MELMEREN.IDE.Services;
using MELMEREN.ObjectBrowser;
using MELMEREN.ObjectBrowser.Controls;
using MELMEREN.ObjectBrowser.TreeItems;
using MELMEREN.SourceCode.Navigator;
using MELMEREN.Windows.Forms;
using MELMEREN.Windows.Forms.UICommandManagement;
using MELMEREN.XUtility;
using Xunit;

namespace MELMEREN.Tests
{
	// 021 finds framework assemblies for the references of a project and the object browser.
	// Under Mono there are no registry entries, so the lookup must come from Mono's framework
	// folder and GAC. The object browser (024), opened from the IDE's View menu, lists reflected
	// assemblies in its tree; its info pane's stylesheets turn the generator's XML into linked pages.
	public class ObjectBrowserTests
	{
		[Fact]
		public void FrameworkAssemblyIsFoundInMonosFolders()
		{
			AssemblyName name = AssemblyLocations.InstanceFramework.FindAssembly("System.Xml", 4);
			Assert.NotNull(name);
			Assert.Equal("System.Xml", name.Name);
			Assert.Equal(4, name.Version.Major);
			Assert.True(File.Exists(XAssemblyUtility.GetAssemblyPath(name)));
			Assert.NotNull(AssemblyLocations.InstanceFramework.FindAssembly("mscorlib"));
			Assert.Null(AssemblyLocations.InstanceFramework.FindAssembly("No.Such.Assembly.Anywhere"));
		}

		[Fact]
		public void LocationsAddedLastAreSearchedAfterThePresentOnes()
		{
			string root = Path.Combine(Path.GetTempPath(), "gac-order-" + Guid.NewGuid().ToString("N"));
			string first = Directory.CreateDirectory(Path.Combine(root, "first")).FullName;
			string last = Directory.CreateDirectory(Path.Combine(root, "last")).FullName;
			try
			{
				AssemblyLocations locations = AssemblyLocations.InstanceCompactFramework;
				locations.AddAssemblyLocation(new StringCollection { first }, PosType.First);
				locations.AddAssemblyLocation(new StringCollection { last, Path.Combine(root, "missing") }, PosType.Last);
				Assert.Equal(first, locations.Locations[0]);
				Assert.Equal(last, locations.Locations[locations.Locations.Count - 1]);
				Assert.False(locations.Locations.Contains(Path.Combine(root, "missing")));

				// An assembly in the folder added last is found there.
				File.Copy(typeof(AssemblyLocations).Assembly.Location, Path.Combine(last, "MELMEREN.dll"));
				AssemblyName found = locations.FindAssembly("MELMEREN");
				Assert.NotNull(found);
				Assert.Equal(Path.Combine(last, "MELMEREN.dll"), XAssemblyUtility.GetAssemblyPath(found));
			}
			finally
			{
				Directory.Delete(root, true);
			}
		}

		// Joins common.xsl with a page stylesheet the way InfoControl.ProcessCommonXSLT does:
		// common's children, then the page's children without the first one.
		private static XslCompiledTransform LoadPage(string page)
		{
			Assembly library = typeof(AssemblyLocations).Assembly;
			XmlDocument common = new XmlDocument();
			common.Load(library.GetManifestResourceStream("MELMEREN.ObjectBrowser.Resources.common.xsl"));
			XmlDocument main = new XmlDocument();
			main.Load(library.GetManifestResourceStream("MELMEREN.ObjectBrowser.Resources." + page));
			StringBuilder text = new StringBuilder();
			using (XmlWriter writer = XmlWriter.Create(text))
			{
				writer.WriteStartElement("xsl", "transform", "http://www.w3.org/1999/XSL/Transform");
				writer.WriteAttributeString("version", "1.0");
				foreach (XmlNode node in common.ChildNodes[1])
				{
					node.WriteTo(writer);
				}
				for (int i = 1; i < main.ChildNodes[1].ChildNodes.Count; i++)
				{
					main.ChildNodes[1].ChildNodes[i].WriteTo(writer);
				}
				writer.WriteEndElement();
			}
			XslCompiledTransform xslt = new XslCompiledTransform();
			xslt.Load(XmlReader.Create(new StringReader(text.ToString())));
			return xslt;
		}

		private const string GeneratedXml =
			"<?xml version=\"1.0\"?><MELMERENDoc SchemaVersion=\"1.0\">" +
			"<RootNamespace Cref=\"R:Lib\" Name=\"Lib\" Icon=\"0\">" +
			"<Namespace Cref=\"N:Lib.Shapes\" Name=\"Lib.Shapes\" FullName=\"Lib.Shapes\" Icon=\"1\" IsMain=\"true\">" +
			"<XmlDoc><summary>Shapes to draw.</summary></XmlDoc>" +
			"<Class Cref=\"T:Lib.Shapes.Circle\" Name=\"Circle\" FullName=\"Lib.Shapes.Circle\" Icon=\"2\"><XmlDoc><summary>A round shape, see <see cref=\"T:Lib.Shapes.Square\"/> and <see cref=\"M:Lib.Shapes.Square.#ctor\"/>.</summary></XmlDoc></Class>" +
			"<Class Cref=\"T:Lib.Shapes.Square\" Name=\"Square\" FullName=\"Lib.Shapes.Square\" Icon=\"2\"/>" +
			"</Namespace></RootNamespace></MELMERENDoc>";

		private static readonly string TempResourcePath = Path.Combine(Path.GetTempPath(), "ob");

		private static string Transform(string page)
		{
			XsltArgumentList args = new XsltArgumentList();
			args.AddParam("TempResourcePath", string.Empty, TempResourcePath);
			StringWriter html = new StringWriter();
			LoadPage(page).Transform(XmlReader.Create(new StringReader(GeneratedXml)), args, html);
			return html.ToString();
		}

		[Fact]
		public void MembersPageLinksEachMemberOfTheSelectedObject()
		{
			string html = Transform("members.xsl");
			Assert.Contains("<a href=\"about:black#sgphelp://T:Lib.Shapes.Circle\">Circle</a>", html);
			Assert.Contains("<a href=\"about:black#sgphelp://T:Lib.Shapes.Square\">Square</a>", html);
			Assert.Contains("A round shape, see <a href=\"about:black#sgphelp://T:Lib.Shapes.Square\">", html);
			Assert.Contains("<a href=\"about:black#sgphelp://M:Lib.Shapes.Square.@@@ctor\">Lib.Shapes.Square.#ctor</a>", html);
			Assert.Contains("src=\"file:///" + TempResourcePath + "/2.png\"", html);
			Assert.Contains("<a href=\"about:black#sgphelp://R:Lib\">Lib</a>", html);
			Assert.Contains(TempResourcePath + "/default.css", html);
		}

		[Fact]
		public void OverviewPageShowsSummaryAndLinksToTheMembers()
		{
			string html = Transform("overview.xsl");
			Assert.Contains("Shapes to draw.", html);
			Assert.Contains("<a href=\"about:black#sgphelp://N:Lib.Shapes@Members\">Lib.Shapes</a>", html);
			Assert.DoesNotContain("Circle", html);
			Assert.NotNull(typeof(AssemblyLocations).Assembly.GetManifestResourceStream("MELMEREN.ObjectBrowser.Resources.default.js"));
		}

		private sealed class Collector : ICodeCompletionResult
		{
			public readonly System.Collections.Generic.List<ICodeCompletionObject> Items = new System.Collections.Generic.List<ICodeCompletionObject>();
			public void Add(ICodeCompletionObject ccObject) { Items.Add(ccObject); }
		}

		// A navigator item's code object, its name and kind.
		private static ICodeCompletionObject ObjectOf(TreeItem item)
		{
			return ((TreeItemSourceCode)item).ResolutionRepresentant.Object;
		}

		// The children of an item, loaded as expanding it does.
		private static TreeItem[] ChildrenOf(TreeItem item)
		{
			item.Expanded = true;
			return item.Items.Cast<TreeItem>().ToArray();
		}

		private static TreeItem Child(TreeItem item, string caption)
		{
			return ChildrenOf(item).Single(child => child.Cells[0].ToReadableString() == caption);
		}

		// Compiles the source into a new library in the temporary folder and gives its path.
		private static string CompileLibrary(string prefix, string source)
		{
			string dll = Path.Combine(Path.GetTempPath(), prefix + Guid.NewGuid().ToString("N") + ".dll");
			System.CodeDom.Compiler.CompilerParameters parameters = new System.CodeDom.Compiler.CompilerParameters();
			parameters.OutputAssembly = dll;
			Assert.False(new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(parameters, source).Errors.HasErrors);
			return dll;
		}

		// Opens the browser with the IDE's View > Object Browser command, runs the check on it with
		// its tree and the mscorlib item, then closes it with the main window.
		private static void WithBrowserFromTheViewMenu(Action<StandardWorkspace, ObjectBrowserForm, TreeItem> check)
		{
			IdeStartTests.RegisterOnce();
			IUICommandContainerService commands = (IUICommandContainerService)XServiceManager.Services[typeof(IUICommandContainerService)];
			StandardWorkspace main = Program.CreateMainWindow();
			try
			{
				commands.UICommands["View.ObjectBrowser"].Execute();
				ObjectBrowserForm browser = main.OwnedForms.OfType<ObjectBrowserForm>().Single();

				// The framework's assemblies come in from a loader thread.
				TreeItem mscorlib = null;
				for (DateTime until = DateTime.Now.AddSeconds(60); mscorlib == null && DateTime.Now < until; System.Threading.Thread.Sleep(20))
				{
					Application.DoEvents();
					mscorlib = browser.NavigatorControl.TreeView.Items.Cast<TreeItem>().FirstOrDefault(item => item.Cells[0].ToReadableString() == "mscorlib");
				}
				Assert.NotNull(mscorlib);
				check(main, browser, mscorlib);
			}
			finally
			{
				MELMEREN.ObjectBrowser.ObjectBrowser.Instance.Close();
				XServiceManager.Services.RemoveService((IXService)XServiceManager.Services[typeof(IXApplicationService)]);
				XServiceManager.Services.RemoveService((IXService)XServiceManager.Services[typeof(IStatusBarService)]);
				main.Dispose();
			}
			Assert.Null(commands.DefaultActions["View.ObjectBrowser"]);
		}

		// View > Object Browser shows the browser as a window of the main one; it opens on the
		// framework's assemblies and lists, under each, its namespaces, their types and their members.
		[Fact]
		public void ViewObjectBrowserListsAnAssemblysNamespacesTypesAndMembers()
		{
			WithBrowserFromTheViewMenu((main, browser, mscorlib) =>
			{
				MenuItem view = main.MainMenu.MenuItems[2];
				Assert.Contains("Object Browser", view.MenuItems.Cast<MenuItem>().Select(m => m.Text.Replace("&", "")));
				Assert.True(browser.Visible);
				Assert.Same(main, browser.Owner);
				Assert.Equal(CodeCompletionClassification.UnnamedRootNamespace, ObjectOf(mscorlib).Classification);

				// Namespaces are listed flat, by their full names.
				TreeItem collections = Child(mscorlib, "System.Collections");
				Assert.Equal(CodeCompletionClassification.Namespace, ObjectOf(collections).Classification);
				TreeItem stack = Child(collections, "Stack");
				Assert.Equal(CodeCompletionClassification.Class, ObjectOf(stack).Classification);
				Assert.Same(ObjectOf(collections), ObjectOf(stack).Parent);

				TreeItem[] members = ChildrenOf(stack);
				TreeItem push = members.Single(item => item.Cells[0].ToReadableString() == "Push (object) : void");
				Assert.Equal(CodeCompletionClassification.Method, ObjectOf(push).Classification);
				Assert.True(push.ItemVisible);
				TreeItem count = members.Single(item => ObjectOf(item).Name == "Count");
				Assert.Equal(CodeCompletionClassification.Property, ObjectOf(count).Classification);
				Assert.Contains(members, item => ObjectOf(item).Classification == CodeCompletionClassification.Constructor);

				// An interface, which has no base type, lists the interfaces it extends under its bases.
				TreeItem bases = ChildrenOf(Child(collections, "IList")).OfType<TreeItemBasesAndInterfaces>().Single();
				Assert.Contains(ChildrenOf(bases), item => ObjectOf(item).Name == "ICollection");
			});
		}

		// The tree keeps every member but shows one only when its access and its kind are switched
		// on in the visibility settings: public and protected by default, private ones on request.
		[Fact]
		public void MembersShowByTheirAccessAndKindAsTheVisibilitySettingsSay()
		{
			WithBrowserFromTheViewMenu((main, browser, mscorlib) =>
			{
				NavigatorTree.NavigatorTreeSettings settings = browser.NavigatorControl.TreeView.Settings;
				TreeItem[] members = ChildrenOf(Child(Child(mscorlib, "System.Collections"), "Stack"));
				TreeItem push = members.Single(item => ObjectOf(item).Name == "Push");
				TreeItem size = members.Single(item => ObjectOf(item).Name == "_size");
				Assert.Equal(CodeCompletionClassification.Field, ObjectOf(size).Classification);
				Assert.Equal(CodeCompletionAdditionals.None, ObjectOf(size).Additionals & CodeCompletionAdditionals.VisibilityMask);
				Assert.Equal(0, (int)(settings.VisibilityFlags & ItemVisibilityFlags.Private));
				Assert.True(push.ItemVisible);
				Assert.False(size.ItemVisible);

				ItemVisibilityFlags defaults = settings.VisibilityFlags;
				settings.VisibilityFlags = defaults | ItemVisibilityFlags.Private;
				Assert.True(size.ItemVisible);
				Assert.True(push.ItemVisible);

				// Without methods among the kinds, a public method is hidden as well.
				settings.VisibilityFlags = defaults & ~ItemVisibilityFlags.Methods;
				Assert.False(push.ItemVisible);
				Assert.False(size.ItemVisible);
				Assert.True(members.Single(item => ObjectOf(item).Name == "Count").ItemVisible);
			});
		}

		// The search dialog's searcher walks the compilation units it is given and reports the
		// objects whose name, and the names of their parents, match the dotted subject, at any depth;
		// constructors are never reported. Here the unit is a small library added to the browser.
		[Fact]
		public void SearchReportsTheObjectsWhoseDottedNameMatches()
		{
			string dll = CompileLibrary("ob-search-",
				"namespace Lib.Shapes {\n" +
				"  public class Holder { public Holder() {} public void Child() {} public int ChildrenOf() { return 0; } public void Other() {} }\n" +
				"  public class GenericHolder<T> { public enum Kind { First, Second = 5 } }\n" +
				"}\n");
			WithBrowserFromTheViewMenu((main, browser, mscorlib) =>
			{
				ICodeCompletionObject lib = browser.CompilationUnits.Add(dll);
				Assert.Contains(lib, browser.CompilationUnits.ToArray());
				System.Collections.Generic.List<ICodeCompletionObject> found = new System.Collections.Generic.List<ICodeCompletionObject>();
				Searcher.Options anyCase = new Searcher.Options(MELMEREN.Documentation.MatchModes.Exact, false, found.Add);

				new Searcher(anyCase, lib).Search("holder.childrenof");
				ICodeCompletionObject childrenOf = Assert.Single(found);
				Assert.Equal(CodeCompletionClassification.Method, childrenOf.Classification);
				Assert.Equal("ChildrenOf", childrenOf.Name);
				Assert.Equal("Holder", childrenOf.Parent.Name);

				// The last name of a namespace can lead the subject.
				found.Clear();
				new Searcher(anyCase, lib).Search("Shapes.Holder");
				ICodeCompletionObject holder = Assert.Single(found);
				Assert.Equal(CodeCompletionClassification.Class, holder.Classification);

				// An empty last part matches every name under the class, but its constructor.
				found.Clear();
				new Searcher(new Searcher.Options(MELMEREN.Documentation.MatchModes.Substring, false, found.Add), lib).Search("Holder.");
				Assert.Contains(found, o => o.Name == "Other");
				Assert.DoesNotContain(found, o => o.Classification == CodeCompletionClassification.Constructor);
				Collector members = new Collector();
				holder.Container.ListNontypeMembers(null, members);
				Assert.Contains(members.Items, o => o.Classification == CodeCompletionClassification.Constructor);

				// The members of an enumeration nested in a generic type are read from its fields.
				found.Clear();
				new Searcher(anyCase, lib).Search("GenericHolder.Kind.Second");
				ICodeCompletionObject second = Assert.Single(found);
				Assert.Equal(CodeCompletionClassification.EnumMember, second.Classification);
				Assert.Equal(5, Convert.ToInt32(((MELMEREN.SourceCode.ReflectedData.EnumerationMember)second.UnderlyingObject).NativeValue));

				// A case-sensitive exact search still walks the namespaces and types of other names.
				found.Clear();
				new Searcher(new Searcher.Options(MELMEREN.Documentation.MatchModes.Exact, true, found.Add), lib).Search("GenericHolder.Kind.Second");
				Assert.Equal("Second", Assert.Single(found).Name);

				found.Clear();
				new Searcher(new Searcher.Options(MELMEREN.Documentation.MatchModes.StartsWith, true, found.Add), lib).Search("Holder.Child");
				Assert.Equal(new[] { "Child", "ChildrenOf" }, found.Select(o => o.Name).OrderBy(n => n).ToArray());
			});
		}

		// A constructor selected in the tree: its row shows the type's name and its parameters, and
		// its page is asked for by its cref with no error.
		[Fact]
		public void AConstructorSelectedShowsItsRowAndNoError()
		{
			WithBrowserFromTheViewMenu((main, browser, mscorlib) =>
			{
				TreeItem constructor = ChildrenOf(Child(Child(mscorlib, "System.Collections"), "Stack")).Single(item => item.Cells[0].ToReadableString() == "Stack (int)");
				Assert.Equal(CodeCompletionClassification.Constructor, ObjectOf(constructor).Classification);
				browser.NavigatorControl.TreeView.FocusedItem = constructor;
				Assert.Same(constructor, browser.NavigatorControl.TreeView.FocusedItem);
				Assert.Equal("M:System.Collections.Stack.#ctor(System.Int32)", MELMEREN.CodeCompletion.XmlDoc.XmlCrefComposer.Instance.Compose(ObjectOf(constructor)));
			});
		}

		// A library whose documentation file was put beside it after it was first read gets its
		// documentation when it is added to the browser again.
		[Fact]
		public void DocumentationPutBesideALibraryLaterIsFoundWhenItIsAddedAgain()
		{
			string dll = CompileLibrary("ob-docs-", "namespace Lib { public class Shape { } }");
			string xml = Path.ChangeExtension(dll, ".xml");
			try
			{
				MELMEREN.SourceCode.ReflectedData.RootNamespace root = MELMEREN.SourceCode.ReflectedData.RootNamespaceCache.GetRootNamespace(dll);
				Assert.Null(root.DocumentationManager.FindDocByCRef("T:Lib.Shape"));
				File.WriteAllText(xml, "<?xml version=\"1.0\"?>\n<doc><members>\n<member name=\"T:Lib.Shape\"><summary>A shape.</summary></member>\n</members></doc>\n");

				Assert.Same(root.CodeCompletionRoot, new CompilationUnitCollection().Add(dll));
				Assert.Contains("A shape.", root.DocumentationManager.FindDocByCRef("T:Lib.Shape"));
			}
			finally
			{
				File.Delete(xml);
			}
		}

		// The search dialog searches every assembly of the browser: a member name found in a small
		// library added to it and in the framework (String's IndexOf), with Mono alive after the
		// framework's abstract reflection classes (Type, MethodInfo) were read.
		[Fact]
		public void TheSearchDialogListsTheHitsOfAMemberNameInEveryAssembly()
		{
			string dll = CompileLibrary("ob-find-", "namespace Lib { public class Words { public int IndexOf(string word) { return 0; } } }");
			WithBrowserFromTheViewMenu((main, browser, mscorlib) =>
			{
				browser.CompilationUnits.Add(dll);
				SearchDialog search = browser.SearchDialog;
				search.Show();
				try
				{
					search.Controls.Find("cbFind", true).Single().Text = "IndexOf";
					((Button)search.Controls.Find("btnSearch", true).Single()).PerformClick();
					ListView results = browser.SearchResultsListControl.Controls.OfType<ListView>().Single();
					ListViewItem[] hits = results.Items.Cast<ListViewItem>().ToArray();
					Assert.Contains(hits, item => item.Text == "IndexOf" && item.SubItems[1].Text == "Lib.Words");
					Assert.Contains(hits, item => item.Text == "IndexOf" && item.SubItems[1].Text == "System.String");
				}
				finally
				{
					// Closing only hides the dialog, and Mono does not dispose it with its owner;
					// left open, it would cancel a later program's Application.Exit.
					search.Close();
					search.Dispose();
				}
			});
		}
	}
}
