/*
 * Tests the C# code-completion model at three depths. Parse runs the shipped C# grammar over a
 * string with CodeCompletionCSharpParser and returns the code tree, and List collects what one of
 * the tree's listing calls reports through a Collector. Middle tests build a project in memory,
 * wait for a TextCode's updater to parse, and then ask the editor connection what lies before the
 * caret. The IDE tests open a temporary file in the main window, pump the message loop until the
 * editor has parsed, drive member lists, keystrokes and the parameter tip, and in finally remove
 * the application and status-bar services, dispose the window and delete the file.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using MELMEREN.CodeCompletion;
using MELMEREN.CodeCompletion.TextEditor;
using MELMEREN.CSharpParser;
using MELMEREN.CSharpParser.CodeCompletion;
using MELMEREN.CSharpParser.TextEditor;
using MELMEREN.Parser;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.Languages;
using MELMEREN.SourceCode.Project;
using MELMEREN.SourceCode.UserData;
using Xunit;

namespace MELMEREN.Tests
{
	// The C# parser (019, driven by the shipped grammar table) builds the code-completion model
	// (017) of a text: types, members, parameters and locals, and type strings become type literals.
	public class CodeCompletionTests
	{
		/// <summary>
		/// Turns the callback-style ICodeCompletionResult into a list that keeps the order of
		/// reporting; tests index into that list, so the order matters.
		/// </summary>
		private sealed class Collector : ICodeCompletionResult
		{
			public readonly List<ICodeCompletionObject> Items = new List<ICodeCompletionObject>();
			public void Add(ICodeCompletionObject ccObject) { Items.Add(ccObject); }
		}

		/// <summary>
		/// The expected member order count, Count, Join, Dispose follows this text, and Join's body
		/// is a block holding a single local.
		/// </summary>
		private const string Source =
			"using System;\n" +
			"namespace Demo\n" +
			"{\n" +
			"\tpublic class Sample : Base, IDisposable\n" +
			"\t{\n" +
			"\t\tprivate int count;\n" +
			"\t\tpublic int Count { get { return count; } }\n" +
			"\t\tpublic string Join(string left, ref int right)\n" +
			"\t\t{\n" +
			"\t\t\tint local = right;\n" +
			"\t\t\treturn left;\n" +
			"\t\t}\n" +
			"\t\tpublic void Dispose() { }\n" +
			"\t}\n" +
			"}\n";

		/// <summary>
		/// Passing null to ResetResult gives a fresh result, and ResultCodeTree is read afterwards.
		/// Asserting ok makes a syntax failure fail here rather than as a null tree later.
		/// </summary>
		private static ExtensionCodeNode Parse(string text)
		{
			CodeCompletionCSharpParser parser = new CodeCompletionCSharpParser();
			parser.ResetResult(null, null, null);
			bool ok = CSharpParser.CSharpParser.Launcher.Default.ParseFile(parser, new CSharpTokenizer(new ScannerReader(new StringReader(text))));
			Assert.True(ok);
			return parser.ResultCodeTree;
		}

		/// <summary>
		/// Runs one listing call against a new Collector and returns the items in the order they
		/// were reported.
		/// </summary>
		private static List<ICodeCompletionObject> List(System.Action<Collector> list)
		{
			Collector collector = new Collector();
			list(collector);
			return collector.Items;
		}

		[Fact]
		public void ParsedClassListsItsMembersWithTheirKindsAndTypes()
		{
			ExtensionCodeNode root = Parse(Source);
			// Single also asserts that the text yields exactly one namespace.
			ICodeCompletionObject ns = List(c => root.ListNamespaces(null, c)).Single();
			Assert.Equal("Demo", ns.Name);
			ICodeCompletionObject sample = List(c => ns.Container.ListTypes("Sample", c)).Single();
			Assert.Equal(CodeCompletionClassification.Class, sample.Classification);
			// Base is declared nowhere in the text, so the base type formats as the name as
			// written.
			Assert.Equal("Base", sample.BaseTypes.BaseType.Format());
			Assert.Equal(new[] { "IDisposable" }, sample.BaseTypes.Interfaces.Select(t => t.Format()).ToArray());

			List<ICodeCompletionObject> members = List(c => sample.Container.ListNontypeMembers(null, c));
			Assert.Equal(new[] { "count", "Count", "Join", "Dispose" }, members.Select(m => m.Name).ToArray());
			Assert.Equal(CodeCompletionClassification.Field, members[0].Classification);
			// The private field's visibility bits read as zero.
			Assert.Equal(0, (int)(members[0].Additionals & CodeCompletionAdditionals.VisibilityMask));

			ICodeCompletionObject count = members[1];
			Assert.Equal(CodeCompletionClassification.Property, count.Classification);
			// The property has only a getter: HasGetter is set and HasSetter is clear.
			Assert.NotEqual(0, (int)(count.Additionals & CodeCompletionAdditionals.HasGetter));
			Assert.Equal(0, (int)(count.Additionals & CodeCompletionAdditionals.HasSetter));

			ICodeCompletionObject join = members[2];
			Assert.Equal(CodeCompletionClassification.Method, join.Classification);
			Assert.Equal("string", join.Type.Format());
			Assert.Same(sample, join.Parent);
			Assert.Equal(2, join.FormalParameters.Count);
			ICodeCompletionObject right = join.FormalParameters[1];
			Assert.Equal("right", right.Name);
			// A ref parameter is marked as both in and out.
			Assert.Equal(CodeCompletionAdditionals.ParameterIn | CodeCompletionAdditionals.ParameterOut, right.Additionals);
			// the parameters are the variables the method body sees
			Assert.Equal(new[] { "left", "right" }, List(c => join.Container.ListVariables(null, c)).Select(v => v.Name).ToArray());
		}

		[Fact]
		public void LocalIsFoundInTheBlockAtItsPositionAndSeenFromItsDeclarationOn()
		{
			ExtensionCodeNode root = Parse(Source);
			// line 10 (0-based 9) holds "int local = right;"
			CodeNode node = root.Find(new TextCoordinates(10, 4));
			// The node found at the coordinates leads to the nearest completion object, which is
			// Join's body block; its Parent is the method.
			ICodeCompletionObject block = node.NearestCCObject;
			Assert.Equal(CodeCompletionClassification.Block, block.Classification);
			Assert.Equal("Join", block.Parent.Name);
			// The block lists only its own local. The parameters belong to the method's container,
			// as the previous test shows.
			ICodeCompletionObject local = List(c => block.Container.ListVariables(null, c)).Single();
			Assert.Equal("local", local.Name);
			Assert.Equal(CodeCompletionClassification.LocalVariable, local.Classification);
			Assert.Equal("int", local.Type.Format());
		}

		// The CodeDom parser drops a local's declaration when the name is already declared, so a
		// local must leave its scope at the end of its block or method body.
		[Fact]
		public void CodeDomKeepsALocalOfTheSameNameInTwoMethodsAndTwoSiblingBlocks()
		{
			// A declares i; B declares i in two sibling blocks and then k twice at its own level.
			const string text =
				"class C\n" +
				"{\n" +
				"\tvoid A() { int i = 0; }\n" +
				"\tvoid B() { { int i = 1; } { int i = 2; } int k = 3; int k = 4; }\n" +
				"}\n";
			// The CodeDom parser resolves names through the code-completion tree of the same text,
			// so the text is parsed twice: first by Parse for the context, then by the CodeDom
			// parser.
			CodeDomCSharpParser parser = new CodeDomCSharpParser(new CodeNodeResolutionContextProvider(Parse(text)));
			Assert.True(CSharpParser.CSharpParser.Launcher.Default.ParseFile(parser, new CSharpTokenizer(new ScannerReader(new StringReader(text)))));
			System.CodeDom.CodeTypeMemberCollection members = parser.ResultCompilationUnit.Namespaces[0].Types[0].Members;
			// Reads each statement of method m as a variable declaration with a primitive initial
			// value and gives "name=value". A statement of any other shape fails the cast and the
			// test. The expected lists show B's inner-block declarations among B's statements, in
			// text order.
			System.Func<int, string[]> declared = m => ((System.CodeDom.CodeMemberMethod)members[m]).Statements.Cast<System.CodeDom.CodeStatement>()
				.Select(s => ((System.CodeDom.CodeVariableDeclarationStatement)s).Name + "=" + ((System.CodeDom.CodePrimitiveExpression)((System.CodeDom.CodeVariableDeclarationStatement)s).InitExpression).Value).ToArray();
			Assert.Equal(new[] { "i=0" }, declared(0));
			// k declared twice in one scope keeps only its first declaration
			Assert.Equal(new[] { "i=1", "i=2", "k=3" }, declared(1));
		}

		[Fact]
		public void CrefOfAParsedMethodNamesItsTypeAndParameterTypes()
		{
			const string text =
				"namespace Demo.Inner\n" +
				"{\n" +
				"\tclass Node\n" +
				"\t{\n" +
				"\t\tpublic Node Link(Node other, Node[,] grid, ref Node last) { return other; }\n" +
				"\t\tpublic Node(Node parent) { }\n" +
				"\t}\n" +
				"}\n";
			// Unlike Parse, this passes its own RootCodeNode to ResetResult and lists namespaces
			// from that root.
			CodeCompletionCSharpParser parser = new CodeCompletionCSharpParser();
			RootCodeNode root = new RootCodeNode();
			parser.ResetResult(null, null, root);
			Assert.True(CSharpParser.CSharpParser.Launcher.Default.ParseFile(parser, new CSharpTokenizer(new ScannerReader(new StringReader(text)))));
			ICodeCompletionObject ns = List(c => root.ListNamespaces(null, c)).Single();
			// "Demo.Inner" comes out as namespace Demo holding namespace Inner.
			ICodeCompletionObject inner = List(c => ns.Container.ListNamespaces(null, c)).Single();
			ICodeCompletionObject node = List(c => inner.Container.ListTypes("Node", c)).Single();
			List<ICodeCompletionObject> members = List(c => node.Container.ListNontypeMembers(null, c));

			MELMEREN.CodeCompletion.XmlDoc.XmlCrefComposer composer = MELMEREN.CodeCompletion.XmlDoc.XmlCrefComposer.Instance;
			Assert.Equal("T:Demo.Inner.Node", composer.Compose(node));
			// The cref qualifies each type with its namespaces, writes a two-dimensional array as
			// [0:,0:] and a ref parameter with a trailing @, and names a constructor #ctor.
			Assert.Equal("M:Demo.Inner.Node.Link(Demo.Inner.Node,Demo.Inner.Node[0:,0:],Demo.Inner.Node@)", composer.Compose(members[0]));
			Assert.Equal("M:Demo.Inner.Node.#ctor(Demo.Inner.Node)", composer.Compose(members[1]));
		}

		[Fact]
		public void TypeStringBecomesATypeLiteralAndFormatsBack()
		{
			ITypeLiteral literal = TypeLiteralBuilder.Parse("System.Collections.Generic.Dictionary<string, int[,]>");
			Assert.Equal(TypeLiteralCategory.Name, literal.Category);
			// The name is a chain of four parts. Tail taken three times walks from System through
			// Collections and Generic to Dictionary, whose part holds the identifier and the type
			// arguments.
			SimpleName last = literal.Name.Tail.Tail.Tail.Name;
			Assert.Equal("Dictionary", last.Identifier);
			Assert.Equal(2, last.TypeArguments.Count);
			// The keyword string maps to the shared builtin instance, not to a new literal.
			Assert.Same(DefaultTypeLiteralBuiltin.String, last.TypeArguments[0]);
			Assert.Equal(TypeLiteralCategory.Array, last.TypeArguments[1].Category);
			Assert.Equal(2, last.TypeArguments[1].ArrayDimensions);
			// Formatting back drops the space after the comma.
			Assert.Equal("System.Collections.Generic.Dictionary<string,int[,]>", literal.Format());

			// A malformed string gives the shared error literal instead of throwing.
			Assert.Same(DefaultTypeLiteralError.Instance, TypeLiteralBuilder.Parse("int["));
		}

		[Fact]
		public void JaggedArrayFieldIsParsedWithItsType()
		{
			ExtensionCodeNode root = Parse("class Grid\n{\n\tint[][] cells;\n}\n");
			ICodeCompletionObject grid = List(c => root.ListTypes("Grid", c)).Single();
			// A jagged array keeps its two separate ranks: int[][], not int[,].
			Assert.Equal("int[][]", List(c => grid.Container.ListNontypeMembers("cells", c)).Single().Type.Format());
		}

		[Fact]
		public void RegionsAndConditionalsKeepExactlyTheMembersCompiled()
		{
			// The line after #endregion stays; nested or later true branches of a skipped or taken
			// #if do not come in.
			ExtensionCodeNode root = Parse(
				"class Box\n{\n" +
				"#region Fields\n\tint a;\n#endregion\n\tint b;\n" +
				"#if false\n#if true\n\tint hidden;\n#endif\n#else\n\tint c;\n#endif\n" +
				"#if true\n\tint d;\n#elif true\n\tint e;\n#endif\n" +
				"}\n");
			ICodeCompletionObject box = List(c => root.ListTypes("Box", c)).Single();
			// Region markers hide nothing. #if false skips its nested #if true (hidden) and takes
			// #else (c), and #if true takes d and skips #elif (e).
			Assert.Equal(new[] { "a", "b", "c", "d" }, List(c => box.Container.ListNontypeMembers(null, c)).Select(m => m.Name).ToArray());
		}
	
		[Fact]
		public void CompletionAfterAStringLocalOfAMethodOffersStringsInstanceMembers()
		{
			// A method of a project's class, its text edited as the IDE's C# editor does it: the
			// text's updater parses it, the connection finds the caret's spot, and the members of
			// the value before the dot come from the reflected mscorlib.
			Project project = new Project(null, "Demo.proj");
			// The Main method's body is the TextCode, hung under a class in a root namespace of a
			// project item, so the updater has a method to parse the text into.
			RootNamespace root = new RootNamespace(null);
			project.ProjectItems.Add(new ProjectItem(project, root));
			Class program = Class.CreateClass(root);
			root.Members.Add(program);
			TextCode code = new TextCode(null, new MELMEREN.Threading.ReaderWriterLock());
			program.Members.Add(new MELMEREN.SourceCode.UserData.Method(program, "Main", LanguageManager.CSharpLanguage.BuiltinTypes.voidT,
				MemberAccess.Public, MemberScope.Static, CodeLinkage.None, false, code));
			ManualResetEvent updated = new ManualResetEvent(false);
			// The updater is suspended while the handler is attached and the text is set, then
			// resumed. The wait allows ten seconds and fails if no Updated event comes.
			code.Updater.Suspend();
			code.Updater.Updated += (sender, e) => updated.Set();
			code.Text = "string someString = \"text\";\nsomeString.";
			code.Updater.Resume();
			Assert.True(updated.WaitOne(10000));

			TextEditorCSharpCCConnectionUpdater connection = new TextEditorCSharpCCConnectionUpdater(code.Updater);
			TextCoordinates caret = new TextCoordinates(1, 11);
			CCActivePoint point;
			TextCoordinates start, contextCoords;
			TypeExpression before;
			string prefix;
			// Reports the kind of completion spot and the expression before the dot.
			// MemberAccessInstance means a value, not a type, comes before it.
			connection.GetTextInfoMembers(caret, out point, out start, out before, out prefix);
			Assert.Equal(CCActivePoint.MemberAccessInstance, point);
			// The resolution context pairs the code context at the caret with a fixed location in
			// the parent text at the coordinates that call reports.
			ResolutionContext context = new ResolutionContext(connection.GetContext(caret, out contextCoords),
				new FixedTextLocation(connection.ParentTextLocation, contextCoords));
			ICodeCompletionNameResolution value = before.Resolve(context);
			// someString must resolve to exactly one thing before its members are listed.
			Assert.Equal(1, value.Count);

			string[] names = new Resolver(context).MemberAccess(value.Representant, true).Select(m => m.Representant.Representant.Object.Name).ToArray();
			Assert.Contains("Length", names);
			Assert.Contains("Substring", names);
			Assert.DoesNotContain("Empty", names); // static: not reached through a value
		}

		[Fact]
		public void CompletionOnAVariableOfTheProjectsOwnClassOffersItsInstanceMembers()
		{
			// The pupil's own class Program (user data, not reflected): its instance field and
			// method are reached through a value of it, its static Main is not.
			Project project = new Project(null, "Own.proj");
			RootNamespace root = new RootNamespace(null);
			project.ProjectItems.Add(new ProjectItem(project, root));
			Class program = Class.CreateClass(root);
			// Named so that the body's "Program own = new Program();" refers to this class.
			program.Name.Value = "Program";
			root.Members.Add(program);
			program.Members.Add(new Field(program, "score", LanguageManager.CSharpLanguage.BuiltinTypes.intT,
				FieldModifier.None, MemberAccess.Public, MemberScope.Instance, false));
			// Jump has its own empty body text; only Main's text is edited.
			program.Members.Add(new MELMEREN.SourceCode.UserData.Method(program, "Jump", LanguageManager.CSharpLanguage.BuiltinTypes.voidT,
				MemberAccess.Public, MemberScope.Instance, CodeLinkage.None, false, new TextCode(null, new MELMEREN.Threading.ReaderWriterLock())));
			TextCode code = new TextCode(null, new MELMEREN.Threading.ReaderWriterLock());
			program.Members.Add(new MELMEREN.SourceCode.UserData.Method(program, "Main", LanguageManager.CSharpLanguage.BuiltinTypes.voidT,
				MemberAccess.Public, MemberScope.Static, CodeLinkage.None, false, code));
			ManualResetEvent updated = new ManualResetEvent(false);
			code.Updater.Suspend();
			code.Updater.Updated += (sender, e) => updated.Set();
			code.Text = "Program own = new Program();\nown.";
			code.Updater.Resume();
			Assert.True(updated.WaitOne(10000));

			TextEditorCSharpCCConnectionUpdater connection = new TextEditorCSharpCCConnectionUpdater(code.Updater);
			TextCoordinates caret = new TextCoordinates(1, 4);
			CCActivePoint point;
			TextCoordinates start, contextCoords;
			TypeExpression before;
			string prefix;
			connection.GetTextInfoMembers(caret, out point, out start, out before, out prefix);
			ResolutionContext context = new ResolutionContext(connection.GetContext(caret, out contextCoords),
				new FixedTextLocation(connection.ParentTextLocation, contextCoords));
			ICodeCompletionNameResolution value = before.Resolve(context);
			Assert.Equal(1, value.Count);

			string[] names = new Resolver(context).MemberAccess(value.Representant, true).Select(m => m.Representant.Representant.Object.Name).ToArray();
			Assert.Contains("score", names);
			Assert.Contains("Jump", names);
			// Main is static, so it is not offered through a value.
			Assert.DoesNotContain("Main", names);
		}

		[Fact]
		public void AFileOpenedInTheIdeCompletesMembersOfAStringAndOfItsOwnClass()
		{
			// File > Open C# file...: the editor's member list after "s." and "own.", a pick from
			// it by typing its start (its description beside it), and Ctrl+Space completing the
			// prefix "Subs".
			IdeStartTests.RegisterOnce();
			// A GUID makes the temporary file name unique for each run.
			string path = Path.Combine(Path.GetTempPath(), "Completed" + System.Guid.NewGuid().ToString("N") + ".cs");
			File.WriteAllText(path,
				"using System;\nnamespace Demo\n{\n\tpublic class Program\n\t{\n\t\tpublic int score;\n\t\tpublic void Jump() { }\n" +
				"\t\tpublic static void Main()\n\t\t{\n\t\t\tstring s = \"\";\n\t\t\ts.;\n\t\t\tProgram own = new Program();\n\t\t\town.;\n\t\t\ts.Subs;\n\t\t}\n\t}\n}\n");
			MELMEREN.IDE.Controls.StandardWorkspace main = MELMEREN.IDE.Program.CreateMainWindow();
			try
			{
				// Reading Handle creates the window's handle, which the editor needs before a
				// document is opened.
				Assert.NotEqual(System.IntPtr.Zero, main.Handle);
				MELMEREN.IDE.TextEditor.TextCodeEditor control = OpenParsed(main, path);

				// The description tooltip is checked below, so its windows must exist.
				RenewToolTipWindows();
				MELMEREN.Windows.Forms.Editor.ListWindow list = ShowMemberList(control, new TextCoordinates(10, 5), false);
				string[] names = list.Items.Cast<MELMEREN.Windows.Forms.Editor.IListWindowItem>().Select(i => i.Text).ToArray();
				Assert.Contains("Length", names);
				Assert.Contains("Substring", names);
				Assert.DoesNotContain("Empty", names);
				// Typing "Su" after the dot selects the one member it starts.
				System.Reflection.MethodInfo onKeyPress = typeof(System.Windows.Forms.Control).GetMethod("OnKeyPress", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
				// OnKeyPress is protected, so it is called through reflection, as if each key were
				// typed into the editor.
				foreach (char typed in "Su")
					onKeyPress.Invoke(control, new object[] { new System.Windows.Forms.KeyPressEventArgs(typed) });
				Assert.Equal("Substring", list.Items[list.SelectedIndex].Text);
				// Its description shows in the library's tooltip, which draws the marks of its text.
				System.Func<System.Windows.Forms.Form> description = () => System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().FirstOrDefault(f => f.Visible && f.GetType().DeclaringType == typeof(MELMEREN.Windows.Forms.ToolTip));
				// The description window is a visible form of a type nested in ToolTip.
				Pump(() => description() != null);
				// Markers are removed so the text can be compared plainly; StartsWith leaves room
				// for whatever follows the signature.
				Assert.StartsWith("string String.Substring (int startIndex)", MELMEREN.Windows.Forms.MarkupStringParser.RemoveMarkers(description().Text));
				// Return commits the selection, which closes the description and writes the member
				// after the dot.
				list.KeyboardController.ProcessDown(control, System.Windows.Forms.Keys.Return, false);
				Assert.Null(description());
				Assert.Equal("\t\t\ts.Substring;", control.Document.Text.Lines[10].Contents);

				names = ShowMemberList(control, new TextCoordinates(12, 7), false).Items.Cast<MELMEREN.Windows.Forms.Editor.IListWindowItem>().Select(i => i.Text).ToArray();
				Assert.Contains("score", names);
				Assert.Contains("Jump", names);
				Assert.DoesNotContain("Main", names);
				list.Cancel();

				control.Controller.ProcessMovement(new TextCoordinates(13, 9), false, false);
				control.ShowMemberList(true);
				Pump(() => control.Document.Text.Lines[13].Contents.EndsWith("Substring;"));
				Assert.Equal("\t\t\ts.Substring;", control.Document.Text.Lines[13].Contents);
			}
			finally
			{
				// Removes the two services the main window registered.
				MELMEREN.XUtility.XServiceManager.Services.RemoveService((MELMEREN.XUtility.IXService)MELMEREN.XUtility.XServiceManager.Services[typeof(MELMEREN.XUtility.IXApplicationService)]);
				MELMEREN.XUtility.XServiceManager.Services.RemoveService((MELMEREN.XUtility.IXService)MELMEREN.XUtility.XServiceManager.Services[typeof(MELMEREN.IDE.Services.IStatusBarService)]);
				main.Dispose();
				File.Delete(path);
			}
		}

		[Fact]
		public void ParameterInfoInACallOfAFileOpenedInTheIdeShowsItsOverloadsAndClosesOutsideIt()
		{
			// File > Open C# file..., Ctrl+Shift+Space inside "sizes.Add(": the editor's call finder
			// parses the file to the caret (on a thread of its own first, in and out of the call, so
			// a parse that never ends fails the test), the tip shows List<int>.Add and typing in the
			// call keeps it; leaving the call closes it. A constructor call shows the constructors.
			IdeStartTests.RegisterOnce();
			string path = Path.Combine(Path.GetTempPath(), "Called" + System.Guid.NewGuid().ToString("N") + ".cs");
			// On the class's single line, column 102 is just inside "sizes.Add(", column 110 lies
			// between the method's closing brace and the class's, and column 63 is inside "new
			// List<int>(".
			File.WriteAllText(path, "using System.Collections.Generic;\nclass ShapeCounter { string s; List<int> sizes = new List<int>(); void AddShape(int size) { sizes.Add(size); } }\n");
			MELMEREN.IDE.Controls.StandardWorkspace main = MELMEREN.IDE.Program.CreateMainWindow();
			try
			{
				Assert.NotEqual(System.IntPtr.Zero, main.Handle);
				MELMEREN.IDE.TextEditor.TextCodeEditor control = OpenParsed(main, path);

				TextCoordinates inCall = new TextCoordinates(1, 102), outside = new TextCoordinates(1, 110);
				ICCConnection connection = control.CCConnectionProvider.GetConnection(inCall);
				CCActivePoint[] points = new CCActivePoint[2];
				// The thread writes both results into points, and they are read only after Join.
				// IsBackground keeps a parse that never ends from holding the process open, and
				// the 20-second Join turns such a parse into a failure.
				Thread finder = new Thread(() =>
				{
					TextCoordinates start, end, parStart, parEnd;
					TypeExpression called;
					int index;
					connection.GetTextInfoParameters(inCall, out points[0], out start, out end, out called, out index, out parStart, out parEnd);
					connection.GetTextInfoParameters(outside, out points[1], out start, out end, out called, out index, out parStart, out parEnd);
				});
				finder.IsBackground = true;
				finder.Start();
				Assert.True(finder.Join(20000), "the call finder's parse does not end");
				// Inside the call the spot is a method's parameter list; past it there is none.
				Assert.Equal(new[] { CCActivePoint.ParameterListMethod, CCActivePoint.None }, points);

				control.Controller.ProcessMovement(inCall, false, false);
				control.ShowParameterList();
				System.Func<MELMEREN.Windows.Forms.Editor.ParameterListWindow> tip = () => System.Windows.Forms.Application.OpenForms.OfType<MELMEREN.Windows.Forms.Editor.ParameterListWindow>().FirstOrDefault(w => w.Visible);
				// Each overload's text is built with AppendText and read without markers.
				System.Func<string[]> overloads = () => tip().Items.Cast<MELMEREN.Windows.Forms.Editor.IParameterListWindowItem>().Select(item =>
				{
					System.Text.StringBuilder header = new System.Text.StringBuilder();
					item.AppendText(header, 0);
					return MELMEREN.Windows.Forms.MarkupStringParser.RemoveMarkers(header.ToString());
				}).ToArray();
				Pump(() => tip() != null);
				Assert.Equal(new[] { "void List<int>.Add (int item)" }, overloads());
				System.Reflection.MethodInfo onKeyPress = typeof(System.Windows.Forms.Control).GetMethod("OnKeyPress", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
				// Typing an argument character inside the call leaves the tip open.
				onKeyPress.Invoke(control, new object[] { new System.Windows.Forms.KeyPressEventArgs('0') });
				Assert.NotNull(tip());
				control.Controller.ProcessMovement(outside, false, false);
				Pump(() => tip() == null);
				Assert.Null(tip());

				// In "new List<int>(" the tip lists the constructors.
				control.Controller.ProcessMovement(new TextCoordinates(1, 63), false, false);
				control.ShowParameterList();
				Pump(() => tip() != null);
				// Contains is used because the tip lists every constructor of List<int>.
				Assert.Contains("List<int>.List (int capacity)", overloads());
			}
			finally
			{
				MELMEREN.XUtility.XServiceManager.Services.RemoveService((MELMEREN.XUtility.IXService)MELMEREN.XUtility.XServiceManager.Services[typeof(MELMEREN.XUtility.IXApplicationService)]);
				MELMEREN.XUtility.XServiceManager.Services.RemoveService((MELMEREN.XUtility.IXService)MELMEREN.XUtility.XServiceManager.Services[typeof(MELMEREN.IDE.Services.IStatusBarService)]);
				main.Dispose();
				File.Delete(path);
			}
		}

		[Fact]
		public void CtrlSpaceOnABareNameInAMethodOffersTheClassesMembersAndAfterNewTypesOnly()
		{
			// File > Open C# file...: in a method body "nu" lists the class's fields and methods
			// beside the types and Ctrl+Space completes it; after "new Li" only types are listed.
			IdeStartTests.RegisterOnce();
			string path = Path.Combine(Path.GetTempPath(), "Named" + System.Guid.NewGuid().ToString("N") + ".cs");
			File.WriteAllText(path, "using System.Collections.Generic;\nclass Shapes { List<int> numbers = new List<int>(); string name = \"x\"; void Run() { nu } }\n");
			MELMEREN.IDE.Controls.StandardWorkspace main = MELMEREN.IDE.Program.CreateMainWindow();
			try
			{
				Assert.NotEqual(System.IntPtr.Zero, main.Handle);
				MELMEREN.IDE.TextEditor.TextCodeEditor control = OpenParsed(main, path);

				RenewToolTipWindows();
				// Column 86 is just after "nu" in the method body.
				MELMEREN.Windows.Forms.Editor.ListWindow list = ShowMemberList(control, new TextCoordinates(1, 86), false);
				string[] names = list.Items.Cast<MELMEREN.Windows.Forms.Editor.IListWindowItem>().Select(i => i.Text).ToArray();
				Assert.Contains("numbers", names);
				Assert.Contains("name", names);
				Assert.Contains("Run", names);
				Assert.Contains("List", names);
				list.Cancel();
				// The list is cancelled first, then completeWord replaces "nu" in place with
				// numbers.
				control.Controller.ProcessMovement(new TextCoordinates(1, 86), false, false);
				control.ShowMemberList(true);
				Pump(() => control.Document.Text.Lines[1].Contents.EndsWith("{ numbers } }"));
				Assert.EndsWith("void Run() { numbers } }", control.Document.Text.Lines[1].Contents);

				// Column 41 is after "new Li", where only types are offered.
				names = ShowMemberList(control, new TextCoordinates(1, 41), false).Items.Cast<MELMEREN.Windows.Forms.Editor.IListWindowItem>().Select(i => i.Text).ToArray();
				Assert.Contains("List", names);
				Assert.DoesNotContain("numbers", names);
			}
			finally
			{
				MELMEREN.XUtility.XServiceManager.Services.RemoveService((MELMEREN.XUtility.IXService)MELMEREN.XUtility.XServiceManager.Services[typeof(MELMEREN.XUtility.IXApplicationService)]);
				MELMEREN.XUtility.XServiceManager.Services.RemoveService((MELMEREN.XUtility.IXService)MELMEREN.XUtility.XServiceManager.Services[typeof(MELMEREN.IDE.Services.IStatusBarService)]);
				main.Dispose();
				File.Delete(path);
			}
		}

		// An earlier test's program that ended with Application.Exit closed, under Mono, every form
		// of the process, the library tooltip's windows too (made once a process); they are made again.
		internal static void RenewToolTipWindows()
		{
			// Reads the private static window field; if that form is disposed, invoking the type
			// initializer again runs ToolTip's static construction once more and makes new
			// windows.
			System.Reflection.FieldInfo window = typeof(MELMEREN.Windows.Forms.ToolTip).GetField("toolTipWindow", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
			if (((System.Windows.Forms.Form)window.GetValue(null)).IsDisposed)
				typeof(MELMEREN.Windows.Forms.ToolTip).TypeInitializer.Invoke(null, null);
		}

		// File > Open C# file...: the file's editor once its first parse is done.
		private static MELMEREN.IDE.TextEditor.TextCodeEditor OpenParsed(MELMEREN.IDE.Controls.StandardWorkspace main, string path)
		{
			// The handler is attached after OpenDocument returns, and the first
			// SyntaxErrorsChanged is taken as the end of the first parse.
			MELMEREN.IDE.TextEditor.SourceFileDocumentEditor editor = main.OpenDocument(path);
			bool parsed = false;
			editor.SyntaxErrorsChanged += delegate { parsed = true; };
			// Pump gives up silently after its limit, so a parse that never reports fails at the
			// later asserts, not here.
			Pump(() => parsed);
			return editor.TextCodeEditor;
		}

		private static void Pump(System.Func<bool> done)
		{
			// At most 400 rounds of 25 ms, about ten seconds. DoEvents handles this thread's
			// window messages so that parse results and windows can arrive; the method returns
			// silently when time runs out.
			for (int i = 0; i < 400 && !done(); i++)
			{
				System.Windows.Forms.Application.DoEvents();
				Thread.Sleep(25);
			}
		}

		private static MELMEREN.Windows.Forms.Editor.ListWindow ShowMemberList(MELMEREN.IDE.TextEditor.TextCodeEditor control, TextCoordinates caret, bool completeWord)
		{
			// Moves the caret, opens the list, and returns the visible ListWindow once it shows,
			// or null if none appears in time.
			control.Controller.ProcessMovement(caret, false, false);
			control.ShowMemberList(completeWord);
			System.Func<MELMEREN.Windows.Forms.Editor.ListWindow> list = () => System.Windows.Forms.Application.OpenForms.OfType<MELMEREN.Windows.Forms.Editor.ListWindow>().FirstOrDefault(w => w.Visible);
			Pump(() => list() != null);
			return list();
		}

		// C# and Visual Basic keep their own keywords and types, whichever of them was asked first.
		[Fact]
		public void CSharpAndVisualBasicKeywordsResolveEachInTheirOwnLanguage()
		{
			var csharp = LanguageManager.CSharpLanguage.BuiltinTypes;
			var basic = LanguageManager.VisualBasicLanguage.BuiltinTypes;
			Assert.NotNull(csharp.ResolveTypeName("int"));
			Assert.NotNull(basic.ResolveTypeName("Integer"));
			// The same system type gives each language its own keyword.
			Assert.Equal("int", csharp.GetBuiltinTypeFromSystemType(typeof(int)).Value.Keyword);
			Assert.Equal("Integer", basic.GetBuiltinTypeFromSystemType(typeof(int)).Value.Keyword);
			Assert.Equal("void", csharp.voidT.Value.Keyword);
		}
	}
}
