/*
 * Tests of the source-code model library, each building its own data and sharing no state. An old
 * project document is run through every embedded XSLT upgrade sheet in order, and the result is
 * compared with the start once CDATA is turned into plain text. An embedded member list is checked
 * for its shape. FiltredEnumConverter and MetaDataConverter are checked for what a property grid
 * offers: enum values, reset of wrapped values, and items of lists and iterator sequences. Deep
 * clones of namespaces, delegates and classes are checked member by member, with Body supplying
 * the accessor code.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Xsl;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.Project;
using MELMEREN.SourceCode.UserData;
using Xunit;

namespace MELMEREN.Tests
{
	// Project.LoadProject passes an older project file through one XSLT sheet per schema step,
	// read from the library's own resources by these names.
	public class SourceCodeModelTests
	{
		/// <summary>
		/// Order matters: each sheet reads the output of the one before it, so a step moved out of
		/// place would meet a schema it was not written for.
		/// </summary>
		private static readonly string[] UpgradeSteps =
		{
			"1.0to1.1", "1.1to2.0", "3.0to4.0", "4.0to4.1", "4.1to4.2", "4.2to4.3", "4.3to4.4",
			"4.4to4.5", "4.5to4.6", "4.6to4.7", "4.7to4.13", "4.13to4.14", "4.14to4.15"
		};

		/// <summary>
		/// The CDATA holds a '&lt;', which a sheet may write back either as CDATA or escaped;
		/// Canonical makes both forms compare equal. The Guid value "{0}" is never formatted, so it
		/// is plain text that must survive the chain unchanged.
		/// </summary>
		private const string OldProject =
			"<MELMERENProject SchemaVersion=\"4.5\"><Project id=\"1\" Language=\"C#\" Guid=\"{0}\">" +
			"<Properties><Property Name=\"AssemblyName\" Value=\"Demo\" /></Properties>" +
			"<ProjectItem id=\"2\"><RootNamespace id=\"3\"><![CDATA[x < y]]></RootNamespace></ProjectItem>" +
			"</Project></MELMERENProject>";

		/// <summary>
		/// The step name picks the embedded sheet, for example "4.5to4.6" gives
		/// MELMEREN.SourceCode.Data.Project.Transformations.4.5to4.6.xslt, and the output is
		/// returned as a string.
		/// </summary>
		private static string Transform(Assembly library, string step, string xml)
		{
			XslCompiledTransform sheet = new XslCompiledTransform();
			using (Stream stream = library.GetManifestResourceStream("MELMEREN.SourceCode.Data.Project.Transformations." + step + ".xslt"))
			{
				// An unknown step gives a null stream, and this assertion fails on it before
				// XmlReader.Create can throw.
				Assert.NotNull(stream);
				sheet.Load(XmlReader.Create(stream));
			}
			StringWriter output = new StringWriter();
			// The writer takes the sheet's own OutputSettings, so its xsl:output choices apply.
			// Disposing the writer flushes it into the StringWriter, which is why the string is
			// read only after the using block.
			using (XmlWriter writer = XmlWriter.Create(output, sheet.OutputSettings))
				sheet.Transform(XmlReader.Create(new StringReader(xml)), writer);
			return output.ToString();
		}

		// Elements, attributes and text; code text counts the same whether it is written as
		// CDATA or escaped.
		private static string Canonical(string xml)
		{
			XmlDocument document = new XmlDocument();
			document.LoadXml(xml);
			// In .NET's XPath, text() also matches CDATA sections, so the NodeType test is what
			// singles them out. For example, <![CDATA[x < y]]> becomes a text node "x < y" that
			// serializes as "x &lt; y", the same as an escaped original.
			foreach (XmlNode cdata in document.SelectNodes("//text()"))
				if (cdata.NodeType == XmlNodeType.CDATA)
					cdata.ParentNode.ReplaceChild(document.CreateTextNode(cdata.Value), cdata);
			// Only the root element's OuterXml is compared, so an XML declaration written by one
			// side and not the other makes no difference.
			return document.DocumentElement.OuterXml;
		}

		[Fact]
		public void EveryUpgradeStepIsEmbeddedAndKeepsTheProjectReadable()
		{
			// The type is used only to reach the library assembly that holds the resources.
			Assembly library = typeof(SuppressDirtyChangeEventArgs).Assembly;
			string xml = OldProject;
			foreach (string step in UpgradeSteps)
				xml = Transform(library, step, xml);

			// The chain ends with the same elements, attributes and code text it started with.
			Assert.Equal(Canonical(OldProject), Canonical(xml));
		}

		[Fact]
		public void EditorBrowsableListIsAWellFormedMemberList()
		{
			Assembly library = typeof(SuppressDirtyChangeEventArgs).Assembly;
			// The resource is read from the same library assembly as the upgrade sheets.
			using (Stream stream = library.GetManifestResourceStream("MELMEREN.SourceCode.EditorBrowsableExtension.EditorBrowsableExtensions.xml"))
			{
				Assert.NotNull(stream);
				XmlDocument document = new XmlDocument();
				document.Load(stream);
				// EditorBrowsableProvider reads memberinfo elements with a cref directly under the root.
				foreach (XmlNode node in document.DocumentElement.ChildNodes)
				{
					// Whitespace and comment nodes between members are skipped, so only elements
					// have to be memberinfo.
					if (node.NodeType != XmlNodeType.Element)
						continue;
					Assert.Equal("memberinfo", node.Name);
					Assert.NotNull(node.Attributes["cref"]);
				}
			}
		}

		// Older spellings of the model's enum values (MemberAccess.PublicInternal, OperatorSymbol.
		// Addition, ...) are kept as aliases; a property grid still offers each value once.
		[Fact]
		public void PropertyGridsOfferEachValueOnceWithoutTheOlderSpellings()
		{
			// Assert.Equal on arrays compares order too, so the five levels must come back in
			// exactly this order, with no alias added.
			MemberAccess[] levels = FiltredEnumConverter.GetValues(typeof(MemberAccess)).Cast<MemberAccess>().ToArray();
			Assert.Equal(new[] { MemberAccess.Private, MemberAccess.Protected, MemberAccess.Internal, MemberAccess.InternalProtected, MemberAccess.Public }, levels);

			OperatorSymbol[] operators = FiltredEnumConverter.GetValues(typeof(OperatorSymbol)).Cast<OperatorSymbol>().ToArray();
			// Because OperatorSymbol.Addition equals Plus, a list that kept both spellings would
			// hold a repeated value, and the Distinct count would then fall below 22.
			Assert.Equal(22, operators.Length);
			Assert.Equal(operators.Length, operators.Distinct().Count());
			Assert.Equal(OperatorSymbol.Plus, OperatorSymbol.Addition);
		}

		/// <summary>
		/// Each DefaultValue differs from the value its wrapper starts with (false against true,
		/// null against "Game"), so both properties start out resettable.
		/// </summary>
		private sealed class Settings
		{
			[System.ComponentModel.DefaultValue(false)]
			public BooleanValue Visible { get; } = new BooleanValue(null, true);
			[System.ComponentModel.DefaultValue((string)null)]
			public StringValue Title { get; } = new StringValue(null, "Game");
		}

		// A property grid offers Reset for a wrapped value while it differs from its default.
		[Fact]
		public void WrappedValueCanBeResetWhileItDiffersFromItsDefault()
		{
			Settings settings = new Settings();
			System.ComponentModel.PropertyDescriptorCollection properties = new MetaDataConverter().GetProperties(null, settings, null);
			System.ComponentModel.PropertyDescriptor visible = properties["Visible"];
			Assert.True(visible.CanResetValue(settings));
			// Reset writes the default false into the wrapped value. Visible then equals its
			// default, so CanResetValue turns false, while Title, which was left alone, stays
			// resettable.
			visible.ResetValue(settings);
			Assert.False(settings.Visible.Value);
			Assert.False(visible.CanResetValue(settings));
			Assert.True(properties["Title"].CanResetValue(settings));
		}

		private sealed class Shelf
		{
			/// <summary>
			/// An iterator property: the enumerator the C# compiler makes for it throws
			/// NotSupportedException on Reset.
			/// </summary>
			public System.Collections.Generic.IEnumerable<string> Letters { get { yield return "a"; yield return "b"; } }
		}

		/// <summary>
		/// A context carrying only the instance and its property descriptor; every other member
		/// returns null or does nothing.
		/// </summary>
		private sealed class GridContext : System.ComponentModel.ITypeDescriptorContext
		{
			public object Instance { get; set; }
			public System.ComponentModel.PropertyDescriptor PropertyDescriptor { get; set; }
			public System.ComponentModel.IContainer Container { get { return null; } }
			public bool OnComponentChanging() { return true; }
			public void OnComponentChanged() { }
			public object GetService(System.Type serviceType) { return null; }
		}

		// A property grid lists a list's null item under the list's element type, and expands a
		// sequence made by an iterator, whose enumerator cannot be reset.
		[Fact]
		public void NullListItemsAndIteratorSequencesAreListed()
		{
			MetaDataConverter converter = new MetaDataConverter();
			string[] names = { "a", null };
			System.ComponentModel.PropertyDescriptorCollection items = converter.GetProperties(null, names, null);
			// Item descriptors are named by bracketed index, so "[1]" is the null second element.
			Assert.Equal(typeof(string), items["[1]"].PropertyType);
			Assert.Null(items["[1]"].GetValue(names));
			// An ArrayList gives no element type beyond object, yet its null item still gets a
			// converter.
			Assert.NotNull(converter.GetProperties(null, new System.Collections.ArrayList { null }, null)["[0]"].Converter);

			Shelf shelf = new Shelf();
			GridContext context = new GridContext { Instance = shelf, PropertyDescriptor = System.ComponentModel.TypeDescriptor.GetProperties(shelf)["Letters"] };
			Assert.True(converter.GetPropertiesSupported(context));
			// Each item descriptor reads its value from the shelf that is passed in, yielding "a"
			// and then "b".
			items = converter.GetProperties(context, shelf.Letters, null);
			Assert.Equal(new object[] { "a", "b" }, items.Cast<System.ComponentModel.PropertyDescriptor>().Select(item => item.GetValue(shelf)));
		}

		// A file's namespace tree is copied whole: its raw code, and a namespace nested in it with
		// its own code.
		[Fact]
		public void ANamespaceIsDeepClonedWithItsCodeAndItsNestedNamespaces()
		{
			RootNamespace root = new RootNamespace(null);
			root.Members.Add(new DirectNamespaceContent(root, "class Box { }"));
			NestedNamespace shapes = new NestedNamespace(root, "Shapes");
			root.Members.Add(shapes);
			shapes.Members.Add(new DirectNamespaceContent(shapes, "class Ball { }"));

			// The clone must hold both members in their original order: the raw code first, then
			// the nested namespace.
			RootNamespace clone = RootNamespace.CreateDeepClone(root);
			Assert.Equal(2, clone.Members.Count);
			Assert.Equal("class Box { }", ((TextCode)((DirectNamespaceContent)clone.Members[0]).DirectCodeValue.Value).Text);
			NestedNamespace shapesClone = (NestedNamespace)clone.Members[1];
			// NotSame shows the nested namespace is a new object and not a reference shared with
			// the original.
			Assert.NotSame(shapes, shapesClone);
			Assert.Equal("Shapes", shapesClone.Name.Value);
			Assert.Equal("class Ball { }", ((TextCode)((DirectNamespaceContent)shapesClone.Members[0]).DirectCodeValue.Value).Text);
		}

		// A generic delegate's copy declares the same type parameters, with their constraints, so
		// the types that name them still have them to refer to.
		[Fact]
		public void AGenericDelegateIsDeepClonedWithItsTypeParameters()
		{
			// The return type names T only as text; the clone has to carry a T of its own for that
			// name to refer to.
			Delegate maker = new Delegate(null, "Maker", MemberAccess.Public, false, new TypeReference(null, "T"));
			// The final true is the constructor constraint, which the clone checks below as
			// ConstructorConstraint.
			GenericTypeParameter t = new GenericTypeParameter(maker, "T", MELMEREN.CodeCompletion.TypeConstraint.Reference, true);
			t.ClassConstraintType.StringValue.Value = "System.Exception";
			t.InterfaceConstraintTypes.Add(new TypeReference(null, "System.IDisposable"));
			maker.TypeParameters.Add(t);

			Delegate clone = Delegate.CreateDeepClone(maker);
			Assert.Equal("T", clone.ReturnType.StringValue.Value);
			Assert.Equal(1, clone.TypeParameters.Count);
			IGenericTypeParameter copy = clone.TypeParameters[0];
			Assert.NotSame(t, copy);
			// The copied parameter belongs to the clone, not to maker.
			Assert.Same(clone, copy.Owner);
			Assert.Equal("T", copy.Name.Value);
			Assert.Equal(MELMEREN.CodeCompletion.TypeConstraint.Reference, copy.TypeConstraint.Value);
			Assert.True(copy.ConstructorConstraint.Value);
			Assert.Equal("System.Exception", copy.ClassConstraintType.StringValue.Value);
			Assert.Equal("System.IDisposable", Assert.Single(copy.InterfaceConstraintTypes.Cast<ITypeReference>()).StringValue.Value);
		}

		// A generic class's copy keeps its type parameters and its generic method's, and its
		// property's and indexer's accessors: their bodies, in code of their own, and which of
		// them are declared.
		[Fact]
		public void AGenericClassIsDeepClonedWithItsTypeParametersAndItsAccessors()
		{
			Class box = new Class(null, "Box", ClassStereotype.Class, MemberAccess.Public, false, null, ClassInheritance.None);
			box.TypeParameters.Add(new GenericTypeParameter(box, "T", MELMEREN.CodeCompletion.TypeConstraint.None, false));
			// Make's return type U is declared on the method itself, so its type parameter is
			// cloned separately from the class's T.
			Method make = new Method(box, "Make", new TypeReference(null, "U"), MemberAccess.Public, MemberScope.None, CodeLinkage.None, false, null);
			make.TypeParameters.Add(new GenericTypeParameter(make, "U", MELMEREN.CodeCompletion.TypeConstraint.None, false));
			box.Members.Add(make);
			MELMEREN.SourceCode.UserData.Property size = new MELMEREN.SourceCode.UserData.Property(box, "Size", new TypeReference(null, "int"), MemberAccess.Public, MemberScope.None, CodeLinkage.None, false, Body("return 1;"), null);
			// The set accessor is marked undeclared, and the clone has to keep it undeclared
			// rather than emit an empty one.
			size.SetAccessor.IsDeclared.Value = false;
			box.Members.Add(size);
			Indexer item = new Indexer(box, new TypeReference(null, "T"), MemberAccess.Public, CodeLinkage.None, false, Body("return default(T);"), Body("Keep(value);"));
			box.Members.Add(item);

			Class clone = Class.CreateDeepClone(box);
			Assert.Equal("T", Assert.Single(clone.TypeParameters.Cast<IGenericTypeParameter>()).Name.Value);
			Assert.Equal("U", Assert.Single(((Method)clone.Members[0]).TypeParameters.Cast<IGenericTypeParameter>()).Name.Value);
			MELMEREN.SourceCode.UserData.Property sizeClone = (MELMEREN.SourceCode.UserData.Property)clone.Members[1];
			// The accessor code is a copy, so editing the clone's body leaves the original
			// untouched.
			Assert.NotSame(size.GetAccessor.Code.Value, sizeClone.GetAccessor.Code.Value);
			Assert.Equal("return 1;", ((TextCode)sizeClone.GetAccessor.Code.Value).Text);
			Assert.False(sizeClone.SetAccessor.IsDeclared.Value);
			Indexer itemClone = (Indexer)clone.Members[2];
			Assert.Equal("return default(T);", ((TextCode)itemClone.GetAccessor.Code.Value).Text);
			Assert.Equal("Keep(value);", ((TextCode)itemClone.SetAccessor.Code.Value).Text);
		}

		/// <summary>
		/// Body returns a TextCode with no owner and with a lock of its own made on each call, so
		/// no two bodies share a lock.
		/// </summary>
		private static TextCode Body(string text)
		{
			TextCode code = new TextCode(null, new MELMEREN.Threading.ReaderWriterLock());
			code.Text = text;
			return code;
		}
	}
}
