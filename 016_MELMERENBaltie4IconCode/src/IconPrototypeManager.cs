/*
 * Static registry of icon prototypes, loaded once from an embedded XML resource when the class is
 * first used. The static constructor reads the resource and registers every FakeUnion element and
 * then every IconPrototype element. Each is keyed by name in a hashtable, with a parallel list
 * keeping load order, and each name is registered as a name override for FakeUnionPrototypeCommand
 * or PrototypeCommand. Lookups by name return null for a null or unknown name. IconPrototype also
 * parses its dynamic help strategies on first request and caches them.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Xml;
using System.Reflection;
using System.Drawing;
using System.Windows.Forms;

namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// Die IconPrototypeManager klasse besitzt, in statischer weise, alle <see cref="IconPrototype" />.
	/// </summary>
	[Serializable]
	public class IconPrototypeManager
	{
		/// <summary>
		/// Name-keyed lookup for IconPrototype. The capacity of 512 only presizes the table and is
		/// not a limit.
		/// </summary>
		private static Hashtable table = new Hashtable(512);
		/// <summary>
		/// Holds the same prototypes as table, in the order they were added; GetEnumerator walks
		/// this list.
		/// </summary>
		private static List<IconPrototype> list = new List<IconPrototype>(512);
		/// <summary>
		/// Name table for FakeUnionPrototype, kept in step with fakeList by AddFakeUnionPrototype.
		/// </summary>
		private static Hashtable fakeTable = new Hashtable(32);
		private static List<FakeUnionPrototype> fakeList = new List<FakeUnionPrototype>(32);
		/// <summary>
		/// Set from the MaxImageIndex attribute of the Prototypes element during loading. It stays
		/// 0 if the attribute is missing, and TryParse also leaves it at 0 for an unparseable
		/// value.
		/// </summary>
		public static int MaxImageIndex = 0;

		/// <summary>
		/// Enthält die Anzahlder  <see cref="IconPrototype" />.
		/// </summary>
		public static int Count { get { return table.Count; } }

		/// <summary>
		/// Runs once before the first use of any static member. Any exception thrown while loading
		/// surfaces to callers as a TypeInitializationException.
		/// </summary>
		static IconPrototypeManager()
		{
			LoadIconPrototype(Assembly.GetExecutingAssembly().GetManifestResourceStream("MELMEREN.Baltie4.IconCode.Templates.IconPrototypes.xml"));
		}

		public static IconPrototypeManager.IconPrototype GetIconPrototype(string name)
		{
			if (name == null) return null;

			// Hashtable returns null for an unknown key, so a missing prototype yields null
			// instead of throwing.
			return (IconPrototype)(table[name]);
		}

		public static FakeUnionPrototype GetFakeUnionPrototype(string name)
		{
			if (name == null) return null;

			return (FakeUnionPrototype)(fakeTable[name]);
		}

		public static void AddFakeUnionPrototype(FakeUnionPrototype prototype)
		{
			if (prototype == null) throw new ArgumentNullException("prototype");
			// A nameless prototype cannot be keyed. A duplicate name makes Hashtable.Add throw
			// ArgumentException before the list is touched, so the table and the list stay in
			// step.
			if (prototype.PrototypeName == null) throw new ArgumentOutOfRangeException("prototype");

			fakeTable.Add(prototype.PrototypeName, prototype);
			fakeList.Add(prototype);

			IconCode.IconCommandNameOverrideProvider.AddNameOverride(typeof(FakeUnionPrototypeCommand), prototype.PrototypeName);
		}
		/// <summary>
		/// Diese methode fügt ein neuen <see cref="IconPrototype" /> hinzu.
		/// </summary>
		/// <param name="prototype">Das <see cref="IconPrototype" /> hinzufügen.</param>
		/// <remarks>Diese methode sollte nicht aufgerufen werden.</remarks>
		public static void AddIconPrototype(IconPrototype prototype)
		{
			if (prototype == null) throw new ArgumentNullException("prototype");
			if (prototype.PrototypeName == null) throw new ArgumentOutOfRangeException("prototype");

			table.Add(prototype.PrototypeName, prototype);
			list.Add(prototype);

			IconCode.IconCommandNameOverrideProvider.AddNameOverride(typeof(PrototypeCommand), prototype.PrototypeName);
		}

		/// <summary>
		/// Reads the stream twice. The first pass loads a DOM only to get MaxImageIndex. The second
		/// pass, after rewinding, uses a forward-only reader that expects all FakeUnion elements
		/// first and the IconPrototype elements after them.
		/// </summary>
		private static void LoadIconPrototype(Stream inStream)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(new XmlTextReader(inStream));

			XmlNodeList prototypes = doc.GetElementsByTagName("Prototypes");
			if (prototypes != null && prototypes.Count > 0)
			{
				if (prototypes[0].Attributes["MaxImageIndex"] != null)
				{
					Int32.TryParse(prototypes[0].Attributes["MaxImageIndex"].Value, out MaxImageIndex);
				}
			}
			// Rewinds so that the second reader starts at the beginning of the document; only
			// seekable streams can be rewound.
			if (inStream.CanSeek)
			{
				inStream.Seek(0, SeekOrigin.Begin);
			}
			XmlTextReader r = new XmlTextReader(inStream);
			r.WhitespaceHandling = WhitespaceHandling.None;
			// ReadStartElement consumes the root's start tag and leaves the reader on the root's
			// first child. The extra Read steps into that child, where the FakeUnion elements are
			// expected.
			r.ReadStartElement();
			r.Read();

			// Stops at the first element that is not a FakeUnion.
			while ((r.NodeType == XmlNodeType.Element) && (r.Name == "FakeUnion"))
			{
				int cnt = r.AttributeCount;
				FakeUnionPrototype prototype = new FakeUnionPrototype();
				for (int i = 0; i < cnt; ++i)
				{
					// Attributes are visited by position: the first through MoveToFirstAttribute
					// and each later one through MoveToNextAttribute.
					if (i == 0)
						r.MoveToFirstAttribute();
					else
						r.MoveToNextAttribute();
					string value = r.Value;

					string name = r.Name;
					switch (name)
					{
						case "PrototypeName":
							prototype.PrototypeName = value;
							continue;
						case "BackColor":
							// ColorTranslator.FromHtml accepts forms such as "#FF8000" or a known
							// color name such as "Red".
							prototype.BackColor = ColorTranslator.FromHtml(value);
							continue;
						case "ToolTip":
							prototype.ToolTip = value;
							continue;
						case "CommandNames":
							prototype.Commands = value;
							continue;
						case "ImageIndex":
							// XmlConvert.ToInt32 throws on a non-integer, which ends loading.
							prototype.ImageIndex = XmlConvert.ToInt32(value);
							continue;
						default:
							// An unknown attribute is reported through
							// Application.OnThreadException instead of being thrown, and the loop
							// moves on to the next attribute.
							Application.OnThreadException(new NotImplementedException(name));
							break;
					}
				}
				AddFakeUnionPrototype(prototype);
				// Advances past end tags to the next element, which is either the next FakeUnion
				// or the element that ends this loop.
				while (r.Read())
				{
					if (r.NodeType == XmlNodeType.Element)
					{
						break;
					}
				}
			}
			// Consumes the start tag of the element that follows the FakeUnions and leaves the
			// reader on its first child, where the IconPrototype elements are expected.
			r.ReadStartElement();

			while ((r.NodeType == XmlNodeType.Element) && (r.Name == "IconPrototype"))
			{
				int cnt = r.AttributeCount;
				IconPrototype prototype = new IconPrototype();
				for (int i = 0; i < cnt; ++i)
				{
					if (i == 0)
						r.MoveToFirstAttribute();
					else
						r.MoveToNextAttribute();
					string value = r.Value;

					string name = r.Name;
					switch (name)
					{
						case "AppendedCommandsAfterInsertedFromTable":
							prototype.AppendedCommandsAfterInsertedFromTable = value;
							continue;
						case "ToolTip":
							prototype.ToolTip = value;
							continue;
						case "PrototypeName":
							prototype.PrototypeName = value;
							continue;
						case "MethodCall":
							prototype.MethodCall = value;
							continue;
						case "ConstraintTemplateCategory":
							// Splits a semicolon list, so "2D;3D" becomes {"2D", "3D"}. An empty
							// attribute gives one empty entry, which the switch below reports as
							// unsupported.
							prototype.ConstraintTemplateCategory = value.Split(';');
							if (prototype.ConstraintTemplateCategory.Length == 0)
							{
								throw new NotSupportedException(value);
							}
							for (int j = 0; j < prototype.ConstraintTemplateCategory.Length; j++)
							{
								// Each known category is written back unchanged. Any other entry,
								// such as a lower-case "3d", stays in the array but is reported
								// through OnThreadException together with the whole attribute
								// value.
								switch (prototype.ConstraintTemplateCategory[j])
								{
									case "2D":
										prototype.ConstraintTemplateCategory[j] = "2D";
										break;
									case "3D":
										prototype.ConstraintTemplateCategory[j] = "3D";
										break;
									case "Console":
										prototype.ConstraintTemplateCategory[j] = "Console";
										break;
									case "HTML":
										prototype.ConstraintTemplateCategory[j] = "HTML";
										break;
									case "Windows":
										prototype.ConstraintTemplateCategory[j] = "Windows";
										break;
									default:
										Application.OnThreadException(new NotSupportedException(value));
										break;
								}
							}
							continue;
						case "InsertDefaultOverload":
							// XmlConvert.ToBoolean accepts only "true", "false", "1" and "0".
							prototype.InsertDefaultOverload = XmlConvert.ToBoolean(value);
							continue;
						case "MethodCall0":
							prototype.MethodCall0 = value;
							continue;
						case "MethodCall1":
							prototype.MethodCall1 = value;
							continue;
						case "MethodCall2":
							prototype.MethodCall2 = value;
							continue;
						case "MethodCall3":
							prototype.MethodCall3 = value;
							continue;
						case "MethodCall4":
							prototype.MethodCall4 = value;
							continue;
						case "MethodCall5":
							prototype.MethodCall5 = value;
							continue;
						case "MethodCall6":
							prototype.MethodCall6 = value;
							continue;
						case "MethodCall7":
							prototype.MethodCall7 = value;
							continue;
						case "MethodCall8":
							prototype.MethodCall8 = value;
							continue;
						case "MethodCall9":
							prototype.MethodCall9 = value;
							continue;
						case "BackColor":
							prototype.BackColor = ColorTranslator.FromHtml(value);
							continue;
						case "InverseMethodCall":
							prototype.InverseMethodCall = value;
							continue;
						case "InverseMethodCall0":
							prototype.InverseMethodCall0 = value;
							continue;
						case "InverseMethodCall1":
							prototype.InverseMethodCall1 = value;
							continue;
						case "InverseMethodCall2":
							prototype.InverseMethodCall2 = value;
							continue;
						case "InverseMethodCall3":
							prototype.InverseMethodCall3 = value;
							continue;
						case "InverseMethodCall4":
							prototype.InverseMethodCall4 = value;
							continue;
						case "InverseMethodCall5":
							prototype.InverseMethodCall5 = value;
							continue;
						case "InverseMethodCall6":
							prototype.InverseMethodCall6 = value;
							continue;
						case "ImageIndex":
							prototype.ImageIndex = XmlConvert.ToInt32(value);
							continue;
						case "ReturnType":
							prototype.ReturnType = value;
							continue;
						case "PrototypeType":
							// Enum.Parse is case-sensitive here and throws ArgumentException for a
							// name that PrototypeType does not define.
							prototype.PrototypeType = (PrototypeType)Enum.Parse(typeof(PrototypeType), value);
							continue;
						case "InverseDynamicHelp":
							prototype.InverseDynamicHelp = value;
							continue;
						case "DynamicHelp":
							prototype.DynamicHelp = value;
							continue;
						case "SupportsDynamicHelp":
							prototype.SupportsDynamicHelp = XmlConvert.ToBoolean(value);
							continue;
						default:
							Application.OnThreadException(new NotImplementedException(name));
							break;
					}
				}
				// Registration happens only after all attributes are read, so PrototypeName must
				// be present by then or AddIconPrototype throws.
				AddIconPrototype(prototype);
				while (r.Read())
				{
					if (r.NodeType == XmlNodeType.Element)
					{
						break;
					}
				}
			}
			r.Close();
		}

		/// <summary>
		/// Plain data holder filled attribute by attribute from the XML. Fields without an
		/// attribute keep their defaults: PrototypeType is StaticMethod, and InsertDefaultOverload
		/// and SupportsDynamicHelp are true.
		/// </summary>
		public class IconPrototype
		{
			public string ToolTip;
			public string PrototypeName;
			public Color BackColor;
			public string MethodCall;
			/// <summary>
			/// Holds the split category list, or null when the attribute is absent.
			/// </summary>
			public string[] ConstraintTemplateCategory;

			public string MethodCall0;
			public string MethodCall1;
			public string MethodCall2;
			public string MethodCall3;
			public string MethodCall4;
			public string MethodCall5;
			public string MethodCall6;
			public string MethodCall7;
			public string MethodCall8;
			public string MethodCall9;

			public string InverseMethodCall;
			public string InverseMethodCall0;
			public string InverseMethodCall1;
			public string InverseMethodCall2;
			public string InverseMethodCall3;
			public string InverseMethodCall4;
			public string InverseMethodCall5;
			public string InverseMethodCall6;
			
			public int ImageIndex;

			public string ReturnType;
			public PrototypeType PrototypeType = PrototypeType.StaticMethod;
			public bool InsertDefaultOverload = true;

			// Neue Eigenschaften zur Unterstützung dynamischer Hilfe
			public string InverseDynamicHelp;
			public string DynamicHelp;
			public bool SupportsDynamicHelp = true;

			public string AppendedCommandsAfterInsertedFromTable;

			/// <summary>
			/// Parsed forms of DynamicHelp and InverseDynamicHelp, filled on first request and
			/// reused afterwards.
			/// </summary>
			private HelpResolverStrategy[] dynamicHelp;
			private HelpResolverStrategy[] inverseDynamicHelp;

			// Caching sollen die Objekte wiederverwendet werden

			public HelpResolverStrategy[] CreateInverseDynamicHelp()
			{
				// Returns null when help is disabled or the text is empty. Otherwise it parses
				// once under a lock with a double check, so concurrent first callers share one
				// parsed array. Later changes to InverseDynamicHelp are not picked up, because the
				// cached array is returned.
				if (!SupportsDynamicHelp) return null;
				if (InverseDynamicHelp == null || InverseDynamicHelp.Length == 0) return null;
				if (inverseDynamicHelp == null)
				{
					lock (this) // kein Mutex nehmen, da es sehr teuer ist
					{
						if (inverseDynamicHelp == null)
						{
							inverseDynamicHelp = HelpResolverStrategy.Parse(InverseDynamicHelp);
						}
					}
				}
				return inverseDynamicHelp;
			}

			public HelpResolverStrategy[] CreateDynamicHelp()
			{
				if (!SupportsDynamicHelp) return null;
				if (DynamicHelp == null || DynamicHelp.Length == 0) return null;
				// Same lazy, double-checked caching as CreateInverseDynamicHelp, applied to the
				// DynamicHelp text.
				if (dynamicHelp == null)
				{
					lock (this) // kein Mutex nehmen, da es sehr teuer ist
					{
						if (dynamicHelp == null)
						{
							dynamicHelp = HelpResolverStrategy.Parse(DynamicHelp);
						}
					}
				}
				return dynamicHelp;
			}
		}

		/// <summary>
		/// Name, tooltip, color, image index and the raw CommandNames text of a FakeUnion element,
		/// stored unparsed.
		/// </summary>
		public class FakeUnionPrototype
		{
			public string PrototypeName;
			public string ToolTip;
			public Color BackColor;
			public string Commands;
			public int ImageIndex;
		}

		/// <summary>
		/// A property rather than a method; each access returns a fresh enumerator over the list in
		/// registration order.
		/// </summary>
		public static IEnumerator<IconPrototype> GetEnumerator
		{
			get { return list.GetEnumerator(); }
		}
	}

	public class IconPrototypeManagerEnumerable : IEnumerable
	{
		/// <summary>
		/// Adapts the static enumerator to IEnumerable so that the prototypes can be used in
		/// foreach.
		/// </summary>
		public IEnumerator GetEnumerator() { return IconPrototypeManager.GetEnumerator; }
	}
}
