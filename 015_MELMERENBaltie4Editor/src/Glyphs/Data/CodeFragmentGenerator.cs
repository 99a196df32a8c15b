/*
 * Turns icon commands, whole icon code or icon methods into a UTF-8 XML byte array that holds an
 * IconCodeFragment, and FromByteArray reads such bytes back. The glyph and single-command
 * overloads put their commands into a temporary IconCode and pass it to the IconCode overload,
 * which clones the commands into the fragment. Method arrays take a separate path that stores the
 * methods themselves. When no categories are given, they are computed by starting from three named
 * templates and dropping each template that some command does not support.
 * ProjectCategoriesConstraint gives another source of categories: a constraint XML file found next
 * to a project or in its parent directory.
 */
using System;
using System.Text;
using System.IO;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using MELMEREN.SourceCode.UserData;
using MELMEREN.SourceCode.Project;
using MELMEREN.Baltie4.IconCode;
using MELMEREN.XUtility;


namespace MELMEREN.Baltie4.Editor.Glyphs.Data {

	using IconCode = MELMEREN.Baltie4.IconCode.IconCode;


	public sealed class CodeFragmentGenerator {

		private CodeFragmentGenerator() {
		}

		public static byte[] GenerateCodeFragment(Glyph glyph) {
			if (glyph==null) throw new ArgumentNullException("glyph");
			return GenerateCodeFragment(glyph.IconCommand);
		}

		public static byte[] GenerateCodeFragment(
			Glyph[] glyphs, 
			IconCodeFragmentFlags flags) {

			if (glyphs==null) throw new ArgumentNullException("glyphs");
			IconCommand[] iconCommands = new IconCommand[glyphs.Length];
			for (int i=0; i<glyphs.Length; i++)
				iconCommands[i] = glyphs[i].IconCommand;
			return GenerateCodeFragment(iconCommands, flags);
		}

		public static byte[] GenerateCodeFragment(IconCommand iconCommand) {
			if (iconCommand==null) throw new ArgumentNullException("iconCommand");
			// A lone command is wrapped in a one-element array and saved with no flags.
			return GenerateCodeFragment(new IconCommand[] {iconCommand}, 
				IconCodeFragmentFlags.None);
		}

		public static byte[] GenerateCodeFragment(
			IconCommand[] iconCommands, 
			IconCodeFragmentFlags flags) {
			return GenerateCodeFragment(iconCommands, flags, null);
		}

		public static byte[] GenerateCodeFragment(
			IconCommand[] iconCommands, 
			IconCodeFragmentFlags flags, string[] cats) {

			if (iconCommands==null) throw new ArgumentNullException("iconCommands");
			// The temporary container has a null parent and only carries the commands to the
			// IconCode overload, which saves clones of them rather than these instances.
			IconCode iconCode = new IconCode(null);
			try {
				foreach (IconCommand cmd in iconCommands)
					iconCode.Icons.Add(cmd);
				return GenerateCodeFragment(iconCode, flags, cats);
			}
			finally {
				// Empties the temporary container once the bytes are built, and also when saving
				// throws.
				iconCode.Icons.Clear();
			}
		}

		public static byte[] GenerateCodeFragment(IconMethod[] methods) {
			return GenerateCodeFragment(methods, null);
		}

		/// <summary>
		/// Unlike the IconCode path, this path takes no flags parameter: the fragment is always
		/// marked KeepSameIndent and carries the methods instead of icon code.
		/// </summary>
		public static byte[] GenerateCodeFragment(IconMethod[] methods, string[] cats) {
			if (methods==null) throw new ArgumentNullException("methods");

			byte[] buffer = null;
			using (MemoryStream stream = new MemoryStream()) {	
				StreamWriter txtWriter = new StreamWriter(stream, Encoding.UTF8);
				// The empty NewLine, Formatting.None and zero indentation keep the writer from
				// adding line breaks or indentation. Because the StreamWriter uses Encoding.UTF8,
				// the bytes start with a UTF-8 byte order mark.
				txtWriter.NewLine = string.Empty;
				XmlTextWriter writer = new XmlTextWriter(txtWriter);
				writer.Formatting = Formatting.None;
				writer.Indentation = 0;

				string newSchemaLocation;
				// The schema version and location come from Project, so the fragment is stamped
				// like a saved project file.
				Version projectVersion = Project.GetSchemaVersion(out newSchemaLocation);
				XmlProjectSaver saver = new XmlProjectSaver(
					new XmlSerializationInfo(1L), 
					projectVersion, newSchemaLocation, null, writer);

				IconCodeFragment frag = new IconCodeFragment();
				frag.Flags = IconCodeFragmentFlags.KeepSameIndent;
				frag.Methods = new ArrayList(methods);
				// A non-empty category list from the caller wins. A null or empty array falls back
				// to the categories computed from the methods.
				if (cats!=null && cats.Length!=0) {
					frag.SupportedCategories = cats;
				}
				else {
					frag.SupportedCategories = GenerateCategories(methods);
				}

				XmlSourceCodeSaver.XmlSave(saver, "Project", frag, false);

				// Both writers buffer output, so they are flushed in this order before the stream
				// is copied. Otherwise the tail of the XML would be missing.
				writer.Flush();
				txtWriter.Flush();
				buffer = stream.ToArray();
				txtWriter.Close();
			}

			return buffer;
		}

		/// <summary>
		/// Reverses GenerateCodeFragment: the bytes are parsed as a project stream and the root
		/// object is cast to IconCodeFragment. Null bytes make the MemoryStream constructor throw.
		/// </summary>
		public static IconCodeFragment FromByteArray(byte[] bytes) {
			IconCodeFragment frag;
			using (Stream stream = new MemoryStream(bytes)) {
				XmlProjectLoader loader = 
					new XmlProjectLoader(new XmlSerializationInfo(1L), stream);
				XmlSourceCodeLoader slLoader = new XmlSourceCodeLoader();
				frag = (IconCodeFragment) slLoader.Load(loader, typeof(IconCodeFragment));
			}

			return frag;
		}

		public static byte[] GenerateCodeFragment(IconCode iconCode, IconCodeFragmentFlags flags) {
			return GenerateCodeFragment(iconCode, flags, null);
		}

		public static byte[] GenerateCodeFragment(IconCode iconCode, IconCodeFragmentFlags flags, string[] cats) {
			if (iconCode==null) throw new ArgumentNullException("iconCode");

			byte[] buffer = null;
			using (MemoryStream stream = new MemoryStream()) {	
				StreamWriter txtWriter = new StreamWriter(stream, Encoding.UTF8);
				txtWriter.NewLine = string.Empty;
				XmlTextWriter writer = new XmlTextWriter(txtWriter);
				writer.Formatting = Formatting.None;
				writer.Indentation = 0;

				string newSchemaLocation;
				Version projectVersion = Project.GetSchemaVersion(out newSchemaLocation);
				XmlProjectSaver saver = new XmlProjectSaver(
					new XmlSerializationInfo(1L), 
					projectVersion, newSchemaLocation, null, writer);

				IconCodeFragment frag = new IconCodeFragment();
				IconCode newIconCode = new IconCode(null);
				try {
					foreach (IconCommand cmd in iconCode.Icons) {
						// FakeUnionCommand entries are left out of the saved fragment. The
						// category computation below still sees them, because it reads the
						// original iconCode.
						if (cmd is FakeUnionCommand) continue;
						// Clones go into a new container, so the caller's commands are not
						// attached to the fragment.
						newIconCode.Icons.Add(cmd.Clone());
					}
					frag.IconCode = newIconCode;
					frag.Flags = flags;
					if (cats!=null && cats.Length!=0) {
						frag.SupportedCategories = cats;
					}
					else {
						frag.SupportedCategories = GenerateCategories(iconCode);
					}

					XmlSourceCodeSaver.XmlSave(saver, "Project", frag, false);
				}
				finally {
					writer.Flush();
					txtWriter.Flush();
					buffer = stream.ToArray();
					txtWriter.Close();
					newIconCode.Icons.Clear();
				}
			}

			return buffer;
		}


		/// <summary>
		/// Maps file names to allowed category lists, read from a constraint XML file. Lookups
		/// ignore case, using the invariant culture.
		/// </summary>
		public sealed class ProjectCategoriesConstraint {

			public const string ConstraintFileName = "categoriesconstraint.xml";
			private Hashtable hashtable = new Hashtable(StringComparer.InvariantCultureIgnoreCase);

			public string[] GetCategoriesFor(string fileName) {
				if (fileName==null) throw new ArgumentNullException("fileName");
				// Only the file name part is used as the key, so the directory is ignored. A name
				// with no entry returns null.
				return (string[]) hashtable[Path.GetFileName(fileName)];
			}

			/// <summary>
			/// For a project at C:\a\b\p.xml this checks C:\a\b\categoriesconstraint.xml, then
			/// C:\a\categoriesconstraint.xml. It returns null when neither exists.
			/// </summary>
			public static string[] FindForProject(string fileName) {
				if (fileName==null) throw new ArgumentNullException("fileName");

				string dir = Path.GetDirectoryName(fileName);
				string constraintFileName = null;
				if (!File.Exists(constraintFileName = Path.Combine(dir, ConstraintFileName))) {
					if (!File.Exists(constraintFileName = 
						Path.Combine(Directory.GetParent(dir).FullName, ConstraintFileName)))
						constraintFileName = null;
				}
				if (constraintFileName==null) return null;

				ProjectCategoriesConstraint constraint = LoadFrom(constraintFileName);
				if (constraint!=null)
					return constraint.GetCategoriesFor(fileName);
				return null;
			}

			public static ProjectCategoriesConstraint LoadFrom(string fileName) {
				if (fileName==null) throw new ArgumentNullException("fileName");

				XmlDocument doc = new XmlDocument();
				doc.Load(fileName);
				
				ProjectCategoriesConstraint entry = 
					new ProjectCategoriesConstraint();
				// Each child of the root element is one entry. Entries with a blank FileName or
				// blank text are skipped, and a repeated FileName overwrites the earlier one.
				foreach (XmlElement elmConstraint in doc.DocumentElement) {
					string attrFileName = 
						elmConstraint.GetAttribute("FileName");
					if (attrFileName==null || attrFileName.Trim().Length==0) continue;
					string cats = elmConstraint.InnerText;
					// Only the outer whitespace is trimmed before splitting, so "A; B" yields "A"
					// and " B".
					if (cats!=null && cats.Trim().Length>0)
						entry.hashtable[attrFileName] = cats.Trim().Split(';');
				}

				return entry;
			}
		}
	

		/// <summary>
		/// Both the header and the body of every non-null method narrow the same template array. A
		/// template survives only if every command in all methods supports it.
		/// </summary>
		public static string[] GenerateCategories(IconMethod[] methods) {
			if (methods==null) throw new ArgumentNullException("methods");

			Template[] s = CreateTemplates();

			foreach (IconMethod m in methods) {
				if (m!=null && m.IconMethodHeader!=null)
					Intersect(m.IconMethodHeader, s);
				if (m!=null && m.Code!=null && m.Code.Value is IconCode) {
					Intersect((IconCode) m.Code.Value, s);
				}
			}
			return CreateCategories(s);
		}

		/// <summary>
		/// The categories come out in template order, skipping templates removed by Intersect.
		/// </summary>
		public static string[] CreateCategories(Template[] s) {
			FastArray<string> fa = new FastArray<string>();
			foreach (Template m in s) {
				if (m!=null) {
					fa.Add(m.Category);
				}
			}
			return fa.ToArray();
		}

		/// <summary>
		/// Walks the command chain and nulls out each template the current command does not
		/// support. A nulled template stays null, and empty code leaves all templates in place.
		/// </summary>
		public static void Intersect(IconCode iconCode, Template[] s) {

			for (IconCommand cmd = iconCode.Icons.FirstCommand; cmd!=null; 
				cmd=cmd.FollowingCommand) {
				for (int i=0; i<s.Length; i++) {
					if (s[i]!=null && !cmd.IsCommandSupported(s[i])) {
						s[i] = null;
					}
				}
			}
		}

		/// <summary>
		/// A fresh array is built on every call because Intersect overwrites its entries. A name
		/// that yields null simply contributes no category.
		/// </summary>
		public static Template[] CreateTemplates() {
			Template[] s = new Template[] {
											  TemplateManager.TemplateFromName("Baltie 2D Application"),
											  TemplateManager.TemplateFromName("Baltie 3D Application"),
											  TemplateManager.TemplateFromName("Console Application")};
			return s;
		}

		public static string[] GenerateCategories(IconCode iconCode) {
			if (iconCode==null) throw new ArgumentNullException("iconCode");

			Template[] s = CreateTemplates();
			Intersect(iconCode, s);
			return CreateCategories(s);
		}

	}


	/// <summary>
	/// The serialization attributes map iconCode, the methods collection and the _flags and
	/// _categories fields to XML. A fragment can carry standalone icon code, methods, or both.
	/// </summary>
	[XMLElement(50, "iconCode", "IconCodeStandalone", Optional=true)] 
	[XMLCollection(100, "methods", "IconMethod", typeof(IconMethod))] 
	[XMLAttribute("_flags", "Flags", Default=0)]
	[XMLAttribute("_categories", "Categories")]
	public class IconCodeFragment : DataObject {
		private IconCode iconCode;
		ArrayList methods = new ArrayList();
		private Int32Value _flags;

		private string[] categories;
		/// <summary>
		/// _categories holds the ';'-joined form that is serialized. The categories array is kept
		/// in step with it by the SupportedCategories setter when saving and by Initialize after
		/// loading.
		/// </summary>
		private string _categories;

		protected IconCodeFragment(XmlLoaderInfo info) : base(info) {
		}

		public IconCodeFragment() : base((DataObject)null) {
			// Flags start at 0. The loader constructor does not create _flags itself.
			this._flags = new Int32Value(this, 0);
		}

		public IconCodeFragmentFlags Flags {
			get {
				return (IconCodeFragmentFlags) _flags.Value;
			}
			set {
				_flags.Value = (int) value;
			}
		}

		/// <summary>
		/// The list holds the standalone code first, then each method's header and body in method
		/// order, skipping nulls.
		/// </summary>
		public IconCode[] AvailableIconCodes {
			get {
				List<IconCode> list = new List<IconCode>();

				if (iconCode!=null) {
					list.Add(iconCode);
				}
				if (methods!=null) {
					for (int i=0; i<methods.Count; i++) {
						IconMethod m = (IconMethod) methods[i];
						if (m!=null) {
							if (m.IconMethodHeader!=null) {
								list.Add(m.IconMethodHeader);
							}
							if (m.Code!=null && m.Code.Value is IconCode) {
								list.Add((IconCode) m.Code.Value);
							}
						}
					}
				}

				return list.ToArray();
			}
		}

		/// <summary>
		/// After loading, the joined category string is split back into the array, and the loaded
		/// icon code is unlinked as a child object of the fragment.
		/// </summary>
		protected internal override void Initialize(XmlLoaderInfo info) {
			base.Initialize(info);

			if (_categories!=null) {
				categories = _categories.Split(';');
			}
			
			if (iconCode!=null) {
				UnlinkChildObject(iconCode);
			}
		}

		public IconCode IconCode {
			get {
				return iconCode;
			}
			set {
				iconCode = value;
			}
		}

		public ArrayList Methods {
			get {
				return methods;
			}
			set {
				methods = value;
			}
		}

		public IconMethod[] MethodsArray {
			get {
				if (methods==null) return null;
				// ArrayList.ToArray(Type) throws InvalidCastException if any element is not an
				// IconMethod.
				return (IconMethod[]) methods.ToArray(typeof(IconMethod));
			}
		}

		public string[] SupportedCategories {
			get {
				return categories;
			}
			set {
				categories = value;
				if (value==null) {
					_categories = null;
					return;
				}
				// For example, {"A","B"} is stored as "A;B", which Initialize splits back into two
				// entries.
				_categories = string.Join(";", value);
			}
		}
	}	
}
