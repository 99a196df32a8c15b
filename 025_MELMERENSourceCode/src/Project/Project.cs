using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Assemblies;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using System.Security.Policy;
using System.Threading;
using System.Text;
using System.Security;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;


using MELMEREN.SourceCode.Languages;
using MELMEREN.SourceCode.UserData;
using MELMEREN.TextDocument;
using MELMEREN.XUtility;
using MELMEREN.SourceCode.ReflectedData;
using DataObject=MELMEREN.SourceCode.UserData.DataObject;
using StringValue=MELMEREN.SourceCode.UserData.StringValue;



using System.CodeDom.Compiler;
using MELMEREN.GAC;
using System.Windows.Forms;

#pragma warning disable    1570, 1573, 1591


namespace MELMEREN.SourceCode.Project
{
	/// <summary>
	/// Represents project objects.
	/// </summary>
	[XMLCollection(2, "projectItems", "ProjectItem", typeof(ProjectItem))]
	[XMLCollection(1, "configurations", "Configuration", typeof(ProjectConfiguration))]
	[XMLElement(0, "properties", "Properties", Optional = true)]
	[XMLCollection(2000, "references", "AssemblyReference", typeof(AssemblyReference))]
	[XMLAttribute("languageName", "Language", Default="C#")]
	[XMLAttribute("guid", "Guid")]
	public class Project : DataObject, IDisposable, IAssembly, IModule, IHasName, ICodeObject, IHasAttributes, IChangeNotifier, IHasReadOnly, IHasMemorizer
	{
		/// <summary>
		/// Gets the schema version of the project for updating.
		/// </summary>
		/// <param name="toolId">Variable, that represent not updating tools.</param>
		/// <returns>Schema version.</returns>
		public static Version GetSchemaVersion(out string toolId)
		{
			IProjectSaverToolInfo ptv = (IProjectSaverToolInfo)XServiceManager.Services[typeIProjectSaverToolInfo];
			if (ptv != null)
			{
				toolId=ptv.ToolId;
				// When the saver tool info service is registered, its build and revision are added
				// to the schema major and minor. Otherwise the version has only two parts.
				return new Version(SchemaVersionMajor, SchemaVersionMinor, ptv.BuildVersion, ptv.RevisionVersion);
			}
			else
			{
				toolId=null;
				return new Version(SchemaVersionMajor, SchemaVersionMinor);
			}
		}

		/// <summary>
		/// Gets the schema version of the project for updating.
		/// </summary>
		/// <returns>Schema version.</returns>
		public static Version GetSchemaVersion()
		{
			string toolId;
			return GetSchemaVersion(out toolId);
		}

		/// <summary>
		/// The delegate for file updating.
		/// </summary>
		/// <param name="tagsToNames">Old and new tags.</param>
		/// <param name="originalFile">The full path to the file.</param>
		/// <returns>Is this file updated or not?</returns>
		public delegate bool UpdateProjectFileDelegate(IDictionary tagsToNames, string originalFile);

		/// <summary>
		/// Used on DataObject restoration.
		/// </summary>
		/// <param name="info">The object with restoring info.</param>
		protected internal override void Initialize(XmlLoaderInfo info)
		{
			base.Initialize(info);

			// Files that have no language attribute use the current default language.
			if (languageName == null)
				languageName = new StringValue(null, DefaultLanguage.Name);

			// Only these three names are accepted. Any other name makes restoration throw
			// NotSupportedException.
			switch(languageName.Value)
			{
				case "J#":
					language = LanguageManager.JSharpLanguage;
					break;
				case "C#":
					language = LanguageManager.CSharpLanguage;
					break;
				case "Visual Basic .NET":
					language = LanguageManager.VisualBasicLanguage;
					break;
				default:
					throw new System.NotSupportedException(languageName.Value);
			}
		}

		/// <summary>
		/// Use for creating new project and restoring old one.
		/// </summary>
		private void InitCollections()
		{
			// Properties must exist before the initializer is created, because its constructor
			// reads them and subscribes to their Changed event.
			properties = new ProjectProperties(this);
			references = new MELMEREN.SourceCode.UserData.ReferenceCollection(this);
			projectItems = new ProjectItemCollection(this);
			configurations = new ProjectConfigurationCollection(this);
			projectInitializer = new DefaultProjectInitializer(this);
			changedFromLastBuild= new ProjectIsDirtyTracker(this);
		}

		/// <summary>
		/// The language that set by default, for project creating.
		/// </summary>
		public static ILanguage DefaultLanguage
		{
			get
			{
				return defaultLanguage;
			}
			set
			{
				if (value==null)
					throw new System.ArgumentNullException("null");
				defaultLanguage=value;
			}
		}

		#region Constructors, variables, destructors, equals

		/// <summary>
		/// Initializes a new instance of the <see cref="Project"/> class.
		/// </summary>
		/// <param name="info">The object with restoring info.</param>
		protected Project(XmlLoaderInfo info) : base (info)
		{
			InitCollections();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Project"/> class.
		/// </summary>
		/// <param name="owner">Owner project object.</param>
		/// <param name="name">Name of project.</param>
		public Project(DataObject owner, string name) : base (owner)
		{
			// The collections (the properties among them) come first, so the file and assembly
			// names set below are kept.
			InitCollections();
			this._setFileName(name);
			this.Properties.AssemblyName=System.IO.Path.GetFileNameWithoutExtension(name);
			this.languageName=new StringValue(this, DefaultLanguage.Name);
			this.language=DefaultLanguage;

			// Initialize satellites.
			this.satellites=SatelliteManager.CreateManager(this);

			// The GUID is stored wrapped in braces, for example "{xxxxxxxx-xxxx-...}".
			this.guid="{"+System.Guid.NewGuid().ToString()+"}";
		}

		private ILanguage language = LanguageManager.CSharpLanguage;
		private Encoding encoding = System.Text.Encoding.UTF8;
		private System.Collections.Generic.List<IIsDirtyTracker> trackers = new System.Collections.Generic.List<IIsDirtyTracker>(4);
		private IXmlSerializationInfo serializationInfo = new XmlSerializationInfo(1L);

		/// <summary>
		/// Destructs the object.
		/// </summary>
		public void Dispose()
		{
			// Before dying ...
			this.satellites.Dispose();
		}
		#endregion

		#region Languages, modifiers, etc...

		/// <summary>
		/// Gets or sets programming language for project.
		/// </summary>
		public ILanguage Language
		{
			set
			{
				if (value==null)
					throw new System.ArgumentNullException("value");

				// Comparison is by reference. The events and the change notification fire only
				// when a different language object is assigned.
				if (!Object.ReferenceEquals(value, language))
				{
					language=value;
					languageName.Value = value.Name;
					if (languageChanged != null)
						languageChanged(this, EventArgs.Empty);
					this.OnChanged(new ChangeEventArgs(this));
				}
			}
			get
			{
				return language;
			}
		}

		/// <summary>
		/// Fires when language was changed.
		/// </summary>
		public event EventHandler LanguageChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				languageChanged+=value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				languageChanged-=value;
			}
		}

		/// <summary>
		/// Fires when IsStartUp project property was changed.
		/// </summary>
		public event EventHandler IsStartUpChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				isStartUpChanged+=value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				isStartUpChanged-=value;
			}
		}

		/// <summary>
		/// Fires when build info become available.
		/// </summary>
		public event EventHandler BuildInfoAvailable
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				buildInfoAvailable += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				buildInfoAvailable -= value;
			}
		}

		/// <summary>
		/// Fires when build starting.
		/// </summary>
		public event EventHandler BuildStarting
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				buildStarting += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				buildStarting -= value;
			}
		}

		internal void FireIsStartUpChanged()
		{
			if (isStartUpChanged!=null)
				isStartUpChanged(this, System.EventArgs.Empty);
		}

		internal void FireBuildStarting(EventArgs e)
		{
			EventHandler handler = buildStarting;
			if (handler != null)
				handler(this, e);
		}
		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the directory where the project is stored.
		/// </summary>
		public string FullPath
		{
			get
			{
				return this.Properties.FullPath;
			}
			set
			{
				this.Properties.FullPath=value;
			}
		}

		/// <summary>
		/// Gets project full path (path to project file + name of project file).
		/// </summary>
		public string FullName
		{
			get
			{
				return System.IO.Path.Combine(this.Properties.FullPath, this.Properties.FileName);
			}
		}

		/// <summary>
		/// Gets or sets the file name of stored project.
		/// </summary>
		public string FileName
		{
			get
			{
				return this.Properties.FileName;
			}
			set
			{
				this.Properties.FileName=value;
			}
		}

		/// <summary>
		/// Project properties that is stored in xml-tag <b>Properties</b>.
		/// </summary>
		public ProjectProperties Properties
		{
			get
			{
				return properties;
			}
		}

		#endregion

		#region Notifier

		/// <summary>
		/// Helps to notify about changing on object tree.
		/// </summary>
		/// <param name="e"> Parameters </param>
		/// <exception cref="MELMEREN.SourceCode.UserData.LockedModificationException"></exception>
		protected override void OnChanged(ChangeEventArgs e)
		{
			// Changes that carry ISuppressDirtyChange, or that come from objects flagged as
			// generated, are still propagated but leave the dirty flag alone.
			base.OnChanged(e);

			// Suppress IsDirty 
			if (e is ISuppressDirtyChange)
				return;

			// If the changed object has IsGenerated flag set, do not mark as dirty the project.
			if (e.ChangedObject is DataObject && ((DataObject)e.ChangedObject).IsFlagSet(DataObject.IsGeneratedFlagObject, false))
				return;

			IsDirty=true;
		}

		/// <summary>
		/// Fires when the value of isDirty property is changed.
		/// </summary>
		public event System.EventHandler IsDirtyChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				isDirtyChanged+=value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				isDirtyChanged-=value;
			}
		}

		/// <summary>
		/// Gets project initializer.
		/// </summary>
		public ProjectInitializer ProjectInitializer
		{
			get
			{
				return projectInitializer;
			}
		}

		/// <summary>
		/// Gets or sets is this project isDirty or not.
		/// </summary>
		public bool IsDirty
		{
			get
			{
				return isDirty;
			}
			set
			{
				// Trackers are updated on every assignment, even when the value does not change.
				// The event fires only on an actual change.
				UpdateTrackers();
				if (isDirty!=value)
				{
					isDirty=value;

					if (isDirtyChanged!=null)
						isDirtyChanged(this, System.EventArgs.Empty);
				}
			}
		}

		private void UpdateTrackers()
		{
			for(int i=0; i<this.trackers.Count; ++i)
			{
				trackers[i].UpdateTracker(this);
			}
		}

		#endregion

		#region Open project

		/// <summary>
		/// Creates Project object from string.
		/// </summary>
		/// <param name="xml">Source string.</param>
		/// <returns>New project.</returns>
		public static Project LoadProjectFromXml(string xml)
		{
			if (xml==null)
				throw new System.ArgumentNullException("xml");

			using (TextReader reader = new StringReader(xml))
				return LoadProject(reader);
		}

		/// <summary>
		/// Open project from file. Project object is created.
		/// </summary>
		/// <param name="fileName">Name of the file, where project is stored.</param>
		/// <returns> Project object or null in case of an error.</returns>
		/// <exception cref="ArgumentNullException">filename is null.</exception>
		/// <exception cref="ProjectLoadVersionMaxException">The schema version of project is more than version of IDE.</exception>
		public static Project LoadProject(string fileName)
		{
			return LoadProject(fileName, System.Text.Encoding.UTF8);
		}

		private static string TransformProject(string fileName, Encoding encoding)
		{
			try
			{
				//IF (this is <Wait Extended="false" Text="Infinity" />) OR (this is <VarCall Constant="BaltieSuperSpeed" </VarCall>) OR <LoadScene>Scene Name</LoadScene> OR <SaveScene>Scene Name</SaveScene>
				//OR (<Number Number="Zero" /> <Number Number="Three" />) OR (<Number Number="Zero" /> <Number Number="Dot" />  <Number Number="Five" />)
				//OR ((<Number Number="Zero" /> | <Number Number="Dot" />) <Number Number="Infinity" />) OR <Number Number="Infinity" />
				//THEN
				//Update Project"
				XmlDocument document = new XmlDocument();
				// Disabling the resolver keeps the load from fetching any external DTD or entity
				// that the project file references.
				document.XmlResolver = null;
				document.Load(fileName);
				// Replacement scene IDs start at 100000 and are shared by the LoadScene and
				// SaveScene passes. The first converted scene gets "100000", the next "100001",
				// and so on.
				int cCharID=100000;
				bool bChange=false;

				XmlNodeList nodes=document.GetElementsByTagName("Wait");
				foreach (XmlNode node in nodes)
				{
					if (node.Attributes["Extended"] == null || node.Attributes["Extended"].Value.ToLower() != "true")
					{
						if (node.Attributes["Text"] != null && node.Attributes["Text"].Value == "Infinity")
						{
							node.Attributes["Text"].Value="";
							bChange=true;
						}
					}
				}

				nodes=document.GetElementsByTagName("VarCall");
				foreach (XmlNode node in nodes)
				{
					if (node.Attributes["Constant"] != null)
					{
						if (node.Attributes["Constant"].Value == "BaltieSuperSpeed" ||
							node.Attributes["Constant"].Value == "TimeoutInfinite")
						{
							node.Attributes["Constant"].Value="Infinity";
							if (node.Attributes["Type"] != null)
								node.Attributes["Type"].Value="System.Single";
							bChange=true;
						}
					}
				}

				nodes=document.GetElementsByTagName("LoadScene");
				foreach (XmlNode node in nodes)
				{
					// Only a Text that does not parse as an integer and has no Extended attribute
					// is converted. A scene that was already rewritten (numeric Text,
					// Extended="true") is therefore left alone on a later load.
					if (node.Attributes["Text"] != null && 
						node.Attributes["Extended"] == null &&
						!int.TryParse(node.Attributes["Text"].Value, out int nNumber))
					{
						string strScene=node.Attributes["Text"].Value;
						node.Attributes["Text"].Value=(cCharID++).ToString();
						{
							System.Xml.XmlAttribute attribute=document.CreateAttribute("Extended");
							attribute.Value="true";
							node.Attributes.Append(attribute);
						}
						// The original scene name is moved into a new sibling sequence, so the
						// result reads: node, RoundBracket Start, Literal (the old name),
						// RoundBracket End. Each InsertAfter anchors on the element inserted just
						// before it, which keeps that order.
						if (node.ParentNode != null)
						{
							System.Xml.XmlElement eRoundBracketStart;
							{
								eRoundBracketStart=document.CreateElement("RoundBracket");

								System.Xml.XmlAttribute attributeDirection=document.CreateAttribute("Direction");
								attributeDirection.Value="Start";
								eRoundBracketStart.Attributes.Append(attributeDirection);

								node.ParentNode.InsertAfter(eRoundBracketStart, node);
							}
							System.Xml.XmlElement eLiteral;
							{
								eLiteral=document.CreateElement("Literal");

								System.Xml.XmlAttribute attributeImplicitType=document.CreateAttribute("ImplicitType");
								attributeImplicitType.Value="Integer";
								eLiteral.Attributes.Append(attributeImplicitType);

								System.Xml.XmlAttribute attributeLiteralType=document.CreateAttribute("LiteralType");
								attributeLiteralType.Value="String";
								eLiteral.Attributes.Append(attributeLiteralType);

								System.Xml.XmlAttribute attributeText=document.CreateAttribute("Text");
								attributeText.Value=strScene;
								eLiteral.Attributes.Append(attributeText);
								node.ParentNode.InsertAfter(eLiteral, eRoundBracketStart);
							}
							System.Xml.XmlElement eRoundBracketEnd;
							{
								eRoundBracketEnd=document.CreateElement("RoundBracket");

								System.Xml.XmlAttribute attributeDirection=document.CreateAttribute("Direction");
								attributeDirection.Value="End";
								eRoundBracketEnd.Attributes.Append(attributeDirection);

								node.ParentNode.InsertAfter(eRoundBracketEnd, eLiteral);
							}
							bChange=true;
						}
					}
				}

				nodes=document.GetElementsByTagName("SaveScene");
				foreach (XmlNode node in nodes)
				{
					if (node.Attributes["Text"] != null && 
						node.Attributes["Extended"] == null &&
						!int.TryParse(node.Attributes["Text"].Value, out int nNumber))
					{
						string strScene=node.Attributes["Text"].Value;
						node.Attributes["Text"].Value=(cCharID++).ToString();
						{
							System.Xml.XmlAttribute attribute=document.CreateAttribute("Extended");
							attribute.Value="true";
							node.Attributes.Append(attribute);
						}
						if (node.ParentNode != null)
						{
							System.Xml.XmlElement eRoundBracketStart;
							{
								eRoundBracketStart=document.CreateElement("RoundBracket");

								System.Xml.XmlAttribute attributeDirection=document.CreateAttribute("Direction");
								attributeDirection.Value="Start";
								eRoundBracketStart.Attributes.Append(attributeDirection);

								node.ParentNode.InsertAfter(eRoundBracketStart, node);
							}
							System.Xml.XmlElement eLiteral;
							{
								eLiteral=document.CreateElement("Literal");

								System.Xml.XmlAttribute attributeImplicitType=document.CreateAttribute("ImplicitType");
								attributeImplicitType.Value="Integer";
								eLiteral.Attributes.Append(attributeImplicitType);

								System.Xml.XmlAttribute attributeLiteralType=document.CreateAttribute("LiteralType");
								attributeLiteralType.Value="String";
								eLiteral.Attributes.Append(attributeLiteralType);

								System.Xml.XmlAttribute attributeText=document.CreateAttribute("Text");
								attributeText.Value=strScene;
								eLiteral.Attributes.Append(attributeText);
								node.ParentNode.InsertAfter(eLiteral, eRoundBracketStart);
							}
							System.Xml.XmlElement eRoundBracketEnd;
							{
								eRoundBracketEnd=document.CreateElement("RoundBracket");

								System.Xml.XmlAttribute attributeDirection=document.CreateAttribute("Direction");
								attributeDirection.Value="End";
								eRoundBracketEnd.Attributes.Append(attributeDirection);

								node.ParentNode.InsertAfter(eRoundBracketEnd, eLiteral);
							}
							bChange=true;
						}
					}
				}
				string numbers="";
				nodes=document.GetElementsByTagName("Number");
				XmlNode pNode=null;

				foreach (XmlNode node in nodes)
				{
					// Any file that contains at least one Number element is treated as changed and
					// written to a temporary copy, even if no literal is produced.
					bChange=true;
					bool bInfinity=(node.Attributes["Number"] != null && node.Attributes["Number"].Value == "Infinity");

					bool bDot=node.Attributes["Number"] != null && node.Attributes["Number"].Value.ToLower() == "dot" &&
						node.NextSibling != null && node.NextSibling.Name != "Number";

					// A run of adjacent Number siblings ends when the previous sibling is not a
					// Number, or when the current node is Infinity or a standalone dot. The digits
					// collected so far are then flushed as one Literal, placed after pNode, the
					// last node of the previous run. A lone "." is never flushed.
					if (node.PreviousSibling == null || node.PreviousSibling.Name != "Number" || bInfinity || bDot)
					{
						if (numbers != null && numbers.Length > 0 && numbers != ".")
						{
							System.Xml.XmlElement eLiteral;
							{
								eLiteral=document.CreateElement("Literal");

								System.Xml.XmlAttribute attributeImplicitType=document.CreateAttribute("ImplicitType");
								attributeImplicitType.Value="Integer";
								eLiteral.Attributes.Append(attributeImplicitType);

								System.Xml.XmlAttribute attributeLiteralType=document.CreateAttribute("LiteralType");
								
								// The literal type is the first parse that succeeds, in the order
								// int, float, double, otherwise String. For example, "03" gives
								// Integer and "0.5" gives Float.
								if (int.TryParse(numbers, out int res))
									attributeLiteralType.Value="Integer";
								else if (float.TryParse(numbers, out float floatres))
									attributeLiteralType.Value="Float";
								else if (double.TryParse(numbers, out double doubleRes))
									attributeLiteralType.Value="Double";
								else
									attributeLiteralType.Value="String";
								
								eLiteral.Attributes.Append(attributeLiteralType);

								System.Xml.XmlAttribute attributeNumber=document.CreateAttribute("Text");
								attributeNumber.Value=numbers;
								eLiteral.Attributes.Append(attributeNumber);
								pNode.ParentNode.InsertAfter(eLiteral, pNode);
							}
							numbers="";
						}
					}
					// Infinity becomes its own Float literal, inserted before the Number node. It
					// is not added to the digit run.
					if (bInfinity)
					{
						XmlElement literal;
						{
							literal = document.CreateElement("Literal");

							XmlAttribute attributeImplicitType = document.CreateAttribute("ImplicitType");
							attributeImplicitType.Value = "Integer";
							literal.Attributes.Append(attributeImplicitType);

							XmlAttribute attributeLiteralType = document.CreateAttribute("LiteralType");

							attributeLiteralType.Value = "Float";

							literal.Attributes.Append(attributeLiteralType);

							XmlAttribute attributeNumber = document.CreateAttribute("Text");
							attributeNumber.Value = "∞";
							literal.Attributes.Append(attributeNumber);
							node.ParentNode.InsertBefore(literal, node);
						}
					}
					else if (node.Attributes["Number"] != null)
					{
						// Word names are matched case-insensitively and mapped to characters. A
						// dot is appended only when another Number follows it, and "mantissa" adds
						// "E". So zero, dot, five builds "0.5". An unrecognised name adds nothing.
						if (node.Attributes["Number"].Value.ToLower() == "zero")
							numbers+="0";
						else if (node.Attributes["Number"].Value.ToLower() == "one")
							numbers+="1";
						else if (node.Attributes["Number"].Value.ToLower() == "two")
							numbers+="2";
						else if (node.Attributes["Number"].Value.ToLower() == "three")
							numbers+="3";
						else if (node.Attributes["Number"].Value.ToLower() == "four")
							numbers+="4";
						else if (node.Attributes["Number"].Value.ToLower() == "five")
							numbers+="5";
						else if (node.Attributes["Number"].Value.ToLower() == "six")
							numbers+="6";
						else if (node.Attributes["Number"].Value.ToLower() == "seven")
							numbers+="7";
						else if (node.Attributes["Number"].Value.ToLower() == "eight")
							numbers+="8";
						else if (node.Attributes["Number"].Value.ToLower() == "nine")
							numbers+="9";
						else if (node.Attributes["Number"].Value.ToLower() == "dot" && 
							     node.NextSibling != null && node.NextSibling.Name == "Number")
							numbers+=".";
						else if (node.Attributes["Number"].Value.ToLower() == "mantissa")
							numbers+="E";
					}
					// pNode always holds the last Number visited, so the next flush can insert its
					// literal right after the run it belongs to.
					pNode=node;
				}
				// The loop only flushes at the start of a new run, so the digits of the last run
				// are written here.
				if (pNode != null && numbers != null && numbers.Length > 0)
				{
					XmlElement eLiteral;
					{
						eLiteral=document.CreateElement("Literal");

						XmlAttribute attributeImplicitType=document.CreateAttribute("ImplicitType");
						attributeImplicitType.Value="Integer";
						eLiteral.Attributes.Append(attributeImplicitType);

						XmlAttribute attributeLiteralType=document.CreateAttribute("LiteralType");
						if (int.TryParse(numbers, out int res))
							attributeLiteralType.Value="Integer";
						else if (float.TryParse(numbers, out float floatRes))
							attributeLiteralType.Value="Float";
						else if (double.TryParse(numbers, out double doubleRes))
							attributeLiteralType.Value="Double";
						else
							attributeLiteralType.Value="String";
						eLiteral.Attributes.Append(attributeLiteralType);

						XmlAttribute attributeText=document.CreateAttribute("Text");
						attributeText.Value=numbers;
						eLiteral.Attributes.Append(attributeText);
						pNode.ParentNode.InsertAfter(eLiteral, pNode);
						numbers="";
					}
				}
				// Every Number is removed except a dot whose next sibling is neither a Number nor
				// a Literal. The list is fetched again and the pass repeats until a full pass
				// removes nothing, so nodes skipped while the list shifted during removal are
				// caught on a later pass.
				nodes=document.GetElementsByTagName("Number");
				bool recheck=true;
				while(recheck)
				{
					recheck=false;
					for(int i=0;i<nodes.Count;++i)
					{
						if (nodes[i].Attributes["Number"] == null || nodes[i].Attributes["Number"].Value.ToLower() != "dot" ||
							(nodes[i].NextSibling != null && 
							 (nodes[i].NextSibling.Name == "Number" || 
							  nodes[i].NextSibling.Name == "Literal")))
						{
							nodes[i].ParentNode.RemoveChild(nodes[i]);
							recheck=true;
						}
					}
					nodes=document.GetElementsByTagName("Number");
				}

				// The converted document goes to a new temporary file, and that path is returned
				// for loading. When nothing changed, or any step above throws, the original file
				// name is returned and loaded as is.
				if (bChange)
				{
					string fileOut=System.IO.Path.GetTempFileName();
					XmlWriterSettings settings = new XmlWriterSettings();
					settings.Indent = true;
					settings.IndentChars = "  ";
					var writer = System.Xml.XmlWriter.Create(new System.Xml.XmlTextWriter(fileOut, encoding), settings);
					document.Save(writer);
					writer.Close();
					return fileOut;
				}
			}
			catch  (System.Exception)
			{
			}
			return fileName;
		}

		/// <summary>
		/// Open project from file with specified encoding.
		/// </summary>
		/// <param name="fileName">Name of the file, where project is stored.</param>
		/// <param name="encoding">Encoding to use.</param>
		/// <returns>The project or null if an error occured (file does not exist etc.).</returns>
		/// <exception cref="ArgumentNullException">filename is null.</exception>
		public static Project LoadProject(string fileName, Encoding encoding)
		{
			if (fileName==null)
				throw new System.ArgumentNullException("fileName");

			Project project=null;

			// The content is read from the path TransformProject returns, but the path checks
			// below use the original fileName. The project's stored location is therefore never
			// the temporary copy.
			string fileNameTemp=TransformProject(fileName, encoding);
			
			using(System.IO.Stream file=new System.IO.FileStream(fileNameTemp, System.IO.FileMode.Open, System.IO.FileAccess.Read))
				project=Project.LoadProject(file, encoding);

			if (project!=null)
			{
				String longChild=MELMEREN.SourceCode.Project.ProjectBuildAdapter.GetLongPathName(fileName);
				String longInternetCache=MELMEREN.SourceCode.Project.ProjectBuildAdapter.GetLongPathName(System.Environment.GetFolderPath(System.Environment.SpecialFolder.InternetCache));
				String longTempFolder=MELMEREN.SourceCode.Project.ProjectBuildAdapter.GetLongPathName(MELMEREN.SourceCode.Project.ProjectBuildAdapter.GetTempPath());
				//Is the project loaded from temp folder?
				if ((longInternetCache.Length!=0 && System.String.Compare(longChild, 0, longInternetCache, 0, longInternetCache.Length, true, System.Globalization.CultureInfo.InvariantCulture)==0) ||
					System.String.Compare(longChild, 0, longTempFolder, 0, longTempFolder.Length, true, System.Globalization.CultureInfo.InvariantCulture)==0)
					project.Properties.FileName=System.IO.Path.GetFileName(fileName);
				else
				{
					project._setFileName(fileName);
					project.isSaved=true;
				}
				// The saver leaves out an assembly name equal to the file's name without its
				// extension, so a project read without one takes it from its file.
				string assemblyName=(string)project.Properties["AssemblyName"].Value;
				if (assemblyName==null || assemblyName.Length==0)
					project.Properties.AssemblyName=System.IO.Path.GetFileNameWithoutExtension(fileName);
				// Setting file name and path raises change notifications, so the dirty flag is
				// cleared once loading is complete.
				project.IsDirty=false;
			}

			return project;
		}

		/// <summary>
		/// Open project who is stored in the reader.
		/// </summary>
		/// <param name="reader">The stream, where project is stored.</param>
		/// <returns>Created project.</returns>
		/// <exception cref="ArgumentNullException">reader is null.</exception>
		/// <exception cref="NullReferenceException">Schema ID or version missing. Also xsi:schemaLocation was missing.</exception>
		public static Project LoadProject(TextReader reader)
		{
			if (reader==null)
				throw new System.ArgumentNullException("reader");

			IXmlSerializationInfo serializationInfo=new XmlSerializationInfo(1L);

			XmlProjectLoader loader = new XmlProjectLoader(serializationInfo, reader);
			Project project = null;
			try 
			{
				string sToolId;

				Version curSchemaVersion=Project.GetSchemaVersion(out sToolId);

				// Only the major version is checked here. A file with a higher minor version under
				// the current major is still loaded.
				if (loader.SchemaVersion.Major>curSchemaVersion.Major)
					throw new ProjectLoadVersionMaxException();
				if (loader.SchemaVersion.Major<MinimalSchemaVersionMajor)
					throw new ProjectLoadVersionMinException();

				ProjectVersion projectVersion=new ProjectVersion(loader.SchemaVersion);

				ProjectLoaderTransform loaderTransform = new ProjectLoaderTransform(loader);


				// Each upgrade step runs one XSLT on the output of the previous step and then
				// raises projectVersion. The steps must stay in ascending order so that an old
				// file passes through every later step. For example, a 4.5 file gets 4.5to4.6,
				// 4.6to4.7, 4.7to4.13, 4.13to4.14 and 4.14to4.15.
				if (projectVersion.Compare(1, 1)<0)
				{
					loaderTransform.Transform(typeProject.Assembly.GetManifestResourceStream("MELMEREN.SourceCode.Data.Project.Transformations.1.0to1.1.xslt"));
					projectVersion.Set(1, 1);
				}
				if (projectVersion.Compare(2, 0)<0)
				{
					loaderTransform.Transform(typeProject.Assembly.GetManifestResourceStream("MELMEREN.SourceCode.Data.Project.Transformations.1.1to2.0.xslt"));
					projectVersion.Set(2, 0);
				}
				// Anything still below 4.0 after the 2.0 step is sent through the 3.0to4.0 sheet.
				if (projectVersion.Compare(4, 0)<0)
				{
					loaderTransform.Transform(typeProject.Assembly.GetManifestResourceStream("MELMEREN.SourceCode.Data.Project.Transformations.3.0to4.0.xslt"));
					projectVersion.Set(4, 0);
				}
				if (projectVersion.Compare(4, 1)<0)
				{
					loaderTransform.Transform(typeProject.Assembly.GetManifestResourceStream("MELMEREN.SourceCode.Data.Project.Transformations.4.0to4.1.xslt"));
					projectVersion.Set(4, 1);
				}
				if (projectVersion.Compare(4, 2)<0)
				{
					loaderTransform.Transform(typeProject.Assembly.GetManifestResourceStream("MELMEREN.SourceCode.Data.Project.Transformations.4.1to4.2.xslt"));
					projectVersion.Set(4, 2);
				}
				if (projectVersion.Compare(4, 3)<0)
				{
					loaderTransform.Transform(typeProject.Assembly.GetManifestResourceStream("MELMEREN.SourceCode.Data.Project.Transformations.4.2to4.3.xslt"));
					projectVersion.Set(4, 3);
				}
				if (projectVersion.Compare(4, 4)<0)
				{
					loaderTransform.Transform(typeProject.Assembly.GetManifestResourceStream("MELMEREN.SourceCode.Data.Project.Transformations.4.3to4.4.xslt"));
					projectVersion.Set(4, 4);
				}
				if (projectVersion.Compare(4, 5)<0)
				{
					loaderTransform.Transform(typeProject.Assembly.GetManifestResourceStream("MELMEREN.SourceCode.Data.Project.Transformations.4.4to4.5.xslt"));
					projectVersion.Set(4, 5);
				}
				if (projectVersion.Compare(4, 6)<0)
				{
					loaderTransform.Transform(typeProject.Assembly.GetManifestResourceStream("MELMEREN.SourceCode.Data.Project.Transformations.4.5to4.6.xslt"));
					projectVersion.Set(4, 6);
				}
				if (projectVersion.Compare(4, 7)<0)
				{
					loaderTransform.Transform(typeProject.Assembly.GetManifestResourceStream("MELMEREN.SourceCode.Data.Project.Transformations.4.6to4.7.xslt"));
					projectVersion.Set(4, 7);
				}
				if (projectVersion.Compare(4, 13)<0)
				{
					loaderTransform.Transform(typeProject.Assembly.GetManifestResourceStream("MELMEREN.SourceCode.Data.Project.Transformations.4.7to4.13.xslt"));
					projectVersion.Set(4, 13);
				}
				if (projectVersion.Compare(4, 14)<0)
				{
					loaderTransform.Transform(typeProject.Assembly.GetManifestResourceStream("MELMEREN.SourceCode.Data.Project.Transformations.4.13to4.14.xslt"));
					projectVersion.Set(4, 14);
				}
				// This last step targets the current schema constants. Raising SchemaVersionMinor
				// also needs a step that is written out explicitly for the old final version.
				if (projectVersion.Compare(SchemaVersionMajor, SchemaVersionMinor)<0)
				{
					loaderTransform.Transform(typeProject.Assembly.GetManifestResourceStream("MELMEREN.SourceCode.Data.Project.Transformations.4.14to4.15.xslt"));
					projectVersion.Set(SchemaVersionMajor, SchemaVersionMinor);
				}

				// Loader wraps the transformed reader in a new XmlProjectLoader on every read, so
				// it is taken once and that one instance is used from here on.
				loader = loaderTransform.Loader;

				// Update of the project file version will be done automatically
				// during the deserialization
				AbstractUpdater.SuspendAll();

				try
				{
					loader.Start();
					project = (Project)new XmlSourceCodeLoader().Load(loader, typeProject);
					project.ProjectInitializer.Initialize();
					project.serializationInfo=serializationInfo;
					// Satellites are created only after the object graph is loaded, because the
					// restoring constructor does not create them.
					project.satellites = SatelliteManager.CreateManager(project);

					if (project.satellites!=null)
						project.satellites.LoadParticipant(loader);

					// Restore encoding.
					if (loader.Reader is XmlTextReader)
						project.encoding=((XmlTextReader)loader.Reader).Encoding;

					loader.Finish();
				}
				finally
				{
					AbstractUpdater.ResumeAll();
				}
			}
			finally
			{
				loader.Close();
			}

			// Deserialization and initialization raise change events, so the freshly loaded
			// project is marked clean.
			project.IsDirty=false;

			return project;
		}

		/// <summary>
		/// Open project from the stream.
		/// </summary>
		/// <param name="inStream">The stream, from which should be loaded the project file.</param>
		/// <returns>Created project.</returns>
		/// <exception cref="ArgumentNullException">inStream is null.</exception>
		/// <exception cref="NullReferenceException">Schema ID or version missing. Or the xsi:schemaLocation was missing.</exception>
		public static Project LoadProject(Stream inStream)
		{
			if (inStream == null)
				throw new ArgumentNullException("inStream");
			
			using (TextReader reader = new StreamReader(inStream))
				return LoadProject(reader);
		}

		/// <summary>
		/// Open project from the stream with using custom encoding.
		/// </summary>
		/// <param name="inStream">The stream, from which should be loaded the project file.</param>
		/// <param name="encoding">Encoding of the project file.</param>
		/// <returns>Created project.</returns>
		/// <exception cref="ArgumentNullException">inStream is null.</exception>
		/// <exception cref="NullReferenceException">Schema ID or version missing. Also the xsi:schemaLocation was missing.</exception>
		public static Project LoadProject(Stream inStream, Encoding encoding)
		{
			if (inStream==null)
				throw new System.ArgumentNullException("inStream");

			if (encoding==null)
				return LoadProject(inStream);

			using (TextReader reader = new StreamReader(inStream, encoding))
				return LoadProject(reader);
		}

		#endregion

		#region Reflection

		/// <summary>
		/// Returns unique ID for a specified object.
		/// If the content of the specified object was not saved, returns -1.
		/// </summary>
		/// <param name="obj">The specified object.</param>
		/// <returns>A unique ID for a specified object.</returns>
		/// <exception cref="InvalidOperationException">Diagnostic version of this method.</exception>
		public object GetContentUniqueID(object obj)
		{
			IXmlSerializationInfo info=serializationInfo;
			if (info==null)
				throw new InvalidOperationException("serializationInfo");
			return info.GetObjectId(obj);
		}

		#endregion

		#region Building

		private void BackgroundBuildImpl()
		{
			BuildImpl(this.backgroundBuildConfig);
		}

		/// <summary>
		/// Builds the project with the selected configuration.
		/// </summary>
		/// <param name="config">The configuration to build with.</param>
		/// <param name="waitForBuild">Should it wait or not until the build process is finish.</param>
		internal void Build(ProjectConfiguration config, bool waitForBuild)
		{
			if (config==null)
			{
				config=ActiveConfiguration;
			}

			// The tracker is updated before the build starts, whether the build waits or runs on a
			// thread.
			changedFromLastBuild.UpdateTracker(null);

			// Show build UI.
			IBatchBuildUIProviderService batchService=(IBatchBuildUIProviderService)XServiceManager.Services[typeIBatchBuildUIProviderService];

			if (waitForBuild)
			{
				if (batchService!=null)
					batchService.OnActivated(null, new Project[] {this});
				this.BuildImpl(config);
				
			}
			else
			{
				// A ThreadStart cannot take arguments, so the configuration is passed to the build
				// thread through the backgroundBuildConfig field, and BackgroundBuildImpl reads it there.
				backgroundBuildConfig=config;
				Thread thread=new Thread(new ThreadStart(this.BackgroundBuildImpl));
				thread.Name="Source code compiler";
				thread.Priority=ThreadPriority.Highest;
				thread.IsBackground=true;
				thread.Start();
				if (batchService!=null)
					batchService.OnActivated(thread, new Project[] {this});
			}
		}

		/// <summary>
		/// Gets project build adapter.
		/// </summary>
		public IProjectBuildAdapter ProjectBuildAdapter
		{
			get
			{
				return this.ProjectBuildAdapterImpl;
			}
		}

		/// <summary>
		/// Builds the project with the selected configuration in the another thread.
		/// </summary>
		/// <param name="config">The configuration to build with.</param>
		private void BuildImpl(ProjectConfiguration config)
		{
			try
			{
				this.FireBuildStarting(System.EventArgs.Empty);
				ProjectBuildAdapterImpl.Build(config);
				
				// Notify the batch UI provider
				IBatchBuildUIProviderService batchService=(IBatchBuildUIProviderService)XServiceManager.Services[typeIBatchBuildUIProviderService];
				if (batchService!=null)
					batchService.OnFinished();
			}
			catch (System.Exception ex)
			{
				// A thread abort is rethrown rather than reported to the user.
				if (ex is System.Threading.ThreadAbortException)
					throw;

				IXApplicationService appService=(IXApplicationService)XServiceManager.Services[typeof(IXApplicationService)];

				// On a background thread, the exception is posted to the main form's thread and
				// raised through the application's thread-exception handler. In every other case
				// it is rethrown to the caller.
				if (appService!=null && appService.ApplicationMainForm!=null && 
					appService.ApplicationMainForm.InvokeRequired && appService.ApplicationMainForm.IsDisposed==false)
				{
					appService.ApplicationMainForm.BeginInvoke(new ExcDelegate (_ShowExc), new System.Object[] {ex});
				}
				else
					throw;			
			}
		}

		private void _ShowExc(System.Exception e)
		{
			Application.OnThreadException(e);
		}
		#endregion Building
		#region IAssembly members

		/// <summary>
		/// IAssembly.Name.
		/// </summary>
		public string Name
		{
			get
			{
				return this.Properties.AssemblyName;
			}
			set
			{
				this.Properties.AssemblyName=value;
			}
		}

		/// <summary>
		/// IAssembly.GlobalAssemblyCache.
		/// </summary>
		IBooleanValue IAssembly.GlobalAssemblyCache
		{
			get
			{
				return MELMEREN.SourceCode.ReflectedData.BooleanValue.FalseValue;
			}
		}

		/// <summary>
		/// IAssembly.FullName.
		/// </summary>
		IStringValue IAssembly.FullName
		{
			get
			{
				return new MELMEREN.SourceCode.ReflectedData.StringValue(null, this.Properties.OutputFileName);
			}
		}

		/// <summary>
		/// IAssembly.CodeBase.
		/// </summary>
		IStringValue IAssembly.CodeBase
		{
			get
			{
				return new MELMEREN.SourceCode.ReflectedData.StringValue(null, System.IO.Path.Combine(this.Properties.FullPath, this.Properties.OutputFileName));
			}
		}

		/// <summary>
		/// IAssembly.Version.
		/// </summary>
		System.Version IAssembly.Version
		{
			get
			{
				return new System.Version();
			}
		}

		/// <summary>
		/// IAssembly.Location.
		/// </summary>
		IStringValue IAssembly.Location
		{
			get
			{
				return new MELMEREN.SourceCode.ReflectedData.StringValue(null, this.Properties.FullPath);
			}
		}

		/// <summary>
		/// Provides pseudo-collection of modules.
		/// </summary>
		private class ModuleCollection : IModuleCollection
		{
			private Project project;

			/// <summary>
			/// IModuleCollection.
			/// </summary>
			public IModule this[int index]
			{
				get
				{
					// The project is its own single module, so only index 0 is valid.
					if (index==0)
						return this.project;
					throw new ArgumentOutOfRangeException("index");
				}
			}

			/// <summary>
			/// ICollection.IsSynchronized.
			/// </summary>
			public bool IsSynchronized
			{
				get
				{
					return true;
				}
			}

			/// <summary>
			/// ICollection.Count.
			/// </summary>
			public int Count
			{
				get
				{
					return 1;
				}
			}

			/// <summary>
			/// ICollection.CopyTo.
			/// </summary>
			/// <param name="array">Destinaion array.</param>
			/// <param name="index">Start index for copying.</param>
			public void CopyTo(Array array, int index)
			{
				// copy values from 'index' onwards.
				array.SetValue(this.project, index);
			}

			/// <summary>
			/// ICollection.SyncRoot.
			/// </summary>
			public object SyncRoot
			{
				get
				{
					return this;
				}
			}

			/// <summary>
			/// IEnumeraable.GetEnumerator.
			/// </summary>
			/// <returns>IEnumerator.</returns>
			public IEnumerator GetEnumerator()
			{
				return new ArrayList(new object[] {this.project}).GetEnumerator();
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="T:ModuleCollection"/> class.
			/// </summary>
			/// <param name="project">The project.</param>
			public ModuleCollection(Project project)
			{
				this.project=project;
			}
		}

		/// <summary>
		/// IAssembly.Modules.
		/// </summary>
		IModuleCollection IAssembly.Modules
		{
			get
			{
				if (this.modules==null)
				{
					this.modules=new ModuleCollection(this);
				}
				return this.modules;
			}
		}

		/// <summary>
		/// IModule.FullyQualifiedName.
		/// </summary>
		IStringValue IModule.FullyQualifiedName
		{
			get
			{
				return ((IAssembly)this).CodeBase;
			}
		}

		/// <summary>
		/// IModule.Assembly.
		/// </summary>
		IAssembly IModule.Assembly
		{
			get
			{
				return this;
			}
		}

		/// <summary>
		/// IModule.ScopeName.
		/// </summary>
		IStringValue IModule.ScopeName
		{
			get
			{
				return new MELMEREN.SourceCode.ReflectedData.StringValue(null, this.Properties.OutputFileName);
			}
		}

		#endregion IAssembly members

		event ChangeEventHandler ICodeObject.ParentChanged
		{
			add { }
			remove { }
		}

		ICodeObject ICodeObject.Parent
		{
			get
			{
				return null;
			}
		}

		IAttributeCollection IHasAttributes.Attributes
		{
			get
			{
				return null;
			}
		}

		bool IHasAttributes.HasAttributes
		{
			get
			{
				return false;
			}
		}

		IStringValue IHasName.Name
		{
			get
			{
				return new MELMEREN.SourceCode.ReflectedData.StringValue(null, Name);
			}
		}

		#region State, saving and security

		/// <summary>
		/// Gets project items.
		/// </summary>
		public ProjectItemCollection ProjectItems
		{
			get
			{
				return projectItems;
			}
		}

		/// <summary>
		/// Gets project configurations.
		/// </summary>
		public ProjectConfigurationCollection Configurations
		{
			get
			{
				return configurations;
			}
		}

		private static bool IsCodeGroupFullTrust(System.Security.Policy.CodeGroup cg)
		{
			// A group counts as full trust when it or any nested child group uses the FullTrust
			// permission set.
			if (cg.PermissionSetName=="FullTrust")
				return true;

			foreach (object child in cg.Children)
			{
				if (child is System.Security.Policy.CodeGroup && IsCodeGroupFullTrust(child as System.Security.Policy.CodeGroup))
					return true;
			}
			return false;
		}

		private static System.Security.Policy.Evidence CreateEvidenceForCodeLocation(string codePath)
		{
			System.Security.Policy.Evidence evidence=new System.Security.Policy.Evidence();
			evidence.AddHost(new System.Security.Policy.Url(codePath));
			evidence.AddHost(System.Security.Policy.Zone.CreateFromUrl(codePath));
			return evidence;
		}

		/// <summary>
		/// Checks whether all code groups resolved for the specified location grant full trust.
		/// </summary>
		/// <param name="codePath">The location to check.</param>
		/// <returns>True if the location is fully trusted.</returns>
		internal static bool ResolvePolicy(string codePath)
		{
			if (codePath==null)
				throw new System.ArgumentNullException("codePath");

			// Mono implements no code access security policy: there all code runs fully trusted.
			if (System.Type.GetType("Mono.Runtime")!=null)
				return true;

			// A wildcard is appended so the URL evidence covers everything under the folder.
			// "C:\out" becomes "C:\out\*", and "C:\out\" becomes "C:\out\*".
			if (!codePath.EndsWith("*"))
			{
				if (!codePath.EndsWith("/") && !codePath.EndsWith("\\"))
					codePath+="\\*";
				else
					codePath+="*";
			}

			try
			{
				System.Security.Policy.Evidence evidence=CreateEvidenceForCodeLocation(codePath);
				IEnumerator groups=SecurityManager.ResolvePolicyGroups(evidence);
				groups.Reset();
				while (groups.MoveNext())
				{
					System.Security.Policy.CodeGroup group=groups.Current as System.Security.Policy.CodeGroup;
					// Every resolved group must grant FullTrust, either itself or through some
					// descendant, or the whole location counts as not fully trusted.
					if (!IsCodeGroupFullTrust(group))
						return false;
				}
			}
			catch (System.Exception ex)
			{
				// Any failure while resolving policy is reported and treated as not fully trusted.
				ErrorReportingLogger.ReportNonfatalException(ex);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Gets whether the output path of the project is fully trusted.
		/// </summary>
		public bool IsUnrestrictedOutputPath
		{
			get
			{
				try
				{
					string path=FullPath;
					// A project without a stored path builds into the temp folder, so that folder
					// is the one checked.
					if (path==null || path.Length==0)
						path=MELMEREN.SourceCode.Project.ProjectBuildAdapter.GetTempPath();
					return ResolvePolicy(path);
				}
				catch (System.Exception)
				{
					return false;
				}
			}
		}

		/// <summary>
		/// Gets or sets the encoding of the project file.
		/// </summary>
		public Encoding Encoding
		{
			get
			{
				if (encoding==null)
					return System.Text.Encoding.UTF8;
				return encoding;
			}
			set
			{
				if (value==null)
					value=System.Text.Encoding.UTF8;
				encoding=value;
			}
		}

		/// <summary>
		/// Gets or sets whether the project was saved.
		/// </summary>
		public bool IsSaved
		{
			get
			{
				return isSaved;
			}
			set
			{
				isSaved=value;
			}
		}

		/// <summary>
		/// Gets or sets whether this project is the start-up project of its solution.
		/// </summary>
		public bool IsStartUp
		{
			get
			{
				return solution!=null && Object.ReferenceEquals(solution.StartUpProject, this);
			}
			set
			{
				if (IsStartUp!=value && solution!=null)
					solution.StartUpProject=this;
			}
		}

		/// <summary>
		/// Saves the project to the specified file.
		/// </summary>
		/// <param name="fileName">Name of the file.</param>
		public void SaveAs(string fileName)
		{
			_setFileName(fileName);
			Save();
		}

		/// <summary>
		/// Saves the project to the specified file with the specified encoding.
		/// </summary>
		/// <param name="fileName">Name of the file.</param>
		/// <param name="encoding">Encoding to use.</param>
		public void SaveAs(string fileName, Encoding encoding)
		{
			_setFileName(fileName);
			if (encoding==null)
				encoding=System.Text.Encoding.UTF8;
			this.encoding=encoding;
			Save();
		}

		public string InternalSecureOutputFile(string outputFile, string unnamedValue)
		{
			// The adapter is obtained through ProjectBuildAdapterImpl, which creates it on demand.
			return ProjectBuildAdapterImpl.SecureOutputFile(outputFile, unnamedValue);
		}

		public string InternalSecureOutputFile(string outputFile)
		{
			return ProjectBuildAdapterImpl.SecureOutputFile(outputFile, string.Empty);
		}

		/// <summary>
		/// Saves the project to its file.
		/// </summary>
		public void Save()
		{
			// The directory is created first so that opening the file does not fail when the
			// folder is missing.
			if (FullPath!=null && FullPath.Trim().Length!=0 && !System.IO.Directory.Exists(FullPath))
				System.IO.Directory.CreateDirectory(FullPath);

			// FileMode.Create truncates an existing file. isSaved and IsDirty change only after
			// Save(file) returns without throwing.
			using (System.IO.Stream file=new System.IO.FileStream(System.IO.Path.Combine(FullPath, FileName), System.IO.FileMode.Create))
			{
				Save(file);
				isSaved=true;
				IsDirty=false;
			}
		}

		/// <summary>
		/// Saves the project to the stream.
		/// </summary>
		/// <param name="outStream">The destination stream.</param>
		public void Save(Stream outStream)
		{
			Save(outStream, Encoding);
		}

		/// <summary>
		/// Saves the project to the stream with the specified encoding.
		/// </summary>
		/// <param name="outStream">The destination stream.</param>
		/// <param name="encoding">Encoding to use.</param>
		public void Save(Stream outStream, Encoding encoding)
		{
			Save(outStream, true, encoding);
		}

		/// <summary>
		/// Saves the project to the stream with the specified encoding.
		/// </summary>
		/// <param name="outStream">The destination stream.</param>
		/// <param name="writeStartDocument">Whether the XML declaration is written.</param>
		/// <param name="encoding">Encoding to use.</param>
		/// <exception cref="ArgumentNullException">outStream is null.</exception>
		public void Save(Stream outStream, bool writeStartDocument, Encoding encoding)
		{
			if (outStream==null)
				throw new System.ArgumentNullException("outStream");

			if (encoding==null)
				encoding=System.Text.Encoding.UTF8;

			string toolId;
			Version schemaVersion=GetSchemaVersion(out toolId);
			Version toolVersion=CurrentVersionProvider.GetToolVersion();

			XmlProjectSaver saver=new XmlProjectSaver(serializationInfo, schemaVersion, toolId, toolVersion, outStream, encoding);
			try
			{
				saver.Start(writeStartDocument);
				XmlSourceCodeSaver.XmlSave(saver, "Project", this, false);
				if (satellites!=null)
					satellites.SaveParticipant(saver);
				saver.Finish();
			}
			finally
			{
				saver.Close();
			}
		}

		/// <summary>
		/// Gets the satellite manager.
		/// </summary>
		public SatelliteManager Satellites
		{
			get
			{
				return satellites;
			}
		}

		/// <summary>
		/// Gets the project guid.
		/// </summary>
		public string Guid
		{
			get
			{
				return guid;
			}
		}

		/// <summary>
		/// Gets the project references.
		/// </summary>
		public IReferenceCollection References
		{
			get
			{
				return references;
			}
		}

		/// <summary>
		/// Gets the solution that owns the project.
		/// </summary>
		public Solution Solution
		{
			get
			{
				return solution;
			}
		}

		/// <summary>
		/// Adds a tracker that is updated whenever IsDirty is set.
		/// </summary>
		/// <param name="tracker">The tracker.</param>
		public void AddIsDirtyTracker(IIsDirtyTracker tracker)
		{
			if (tracker==null)
				throw new System.ArgumentNullException();
			trackers.Add(tracker);
		}

		/// <summary>
		/// Removes a tracker.
		/// </summary>
		/// <param name="tracker">The tracker.</param>
		public void RemoveIsDirtyTracker(IIsDirtyTracker tracker)
		{
			if (tracker==null)
				throw new System.ArgumentNullException();
			trackers.Remove(tracker);
		}

		/// <summary>
		/// Gets the tracker of changes since the last build.
		/// </summary>
		public IIsDirtyTracker ChangedFromLastBuild
		{
			get
			{
				return changedFromLastBuild;
			}
		}

		internal ProjectBuildAdapter ProjectBuildAdapterImpl
		{
			get
			{
				// Locked because the adapter can be requested from the build thread and the UI
				// thread at the same time. Only one instance is ever created.
				lock (this)
				{
					if (projectBuildAdapter==null)
						projectBuildAdapter=new ProjectBuildAdapter(this);
					return projectBuildAdapter;
				}
			}
		}

		/// <summary>
		/// Gets or sets the results of the last build.
		/// </summary>
		public CompilerResults LastBuildInfo
		{
			get
			{
				return lastBuildInfo;
			}
			set
			{
				if (!Object.ReferenceEquals(lastBuildInfo, value))
				{
					lastBuildInfo=value;
					OnBuildInfoAvailable(System.EventArgs.Empty);
				}
			}
		}

		private void _setFileName(string name)
		{
			this.Properties.FileName=System.IO.Path.GetFileName(name);
			// GetDirectoryName already includes the root, so Combine returns just the directory.
			// For "C:\a\b.prj", FileName is "b.prj" and FullPath is "C:\a".
			this.Properties.FullPath=System.IO.Path.Combine(System.IO.Path.GetPathRoot(name), System.IO.Path.GetDirectoryName(name));
		}

		private void OnBuildInfoAvailable(EventArgs e)
		{
			// The since-last-build tracker is reset only after a build with no errors, so a failed
			// build leaves the project marked as changed.
			if (lastBuildInfo!=null && !lastBuildInfo.Errors.HasErrors)
				changedFromLastBuild.ResetTracker();

			if (buildInfoAvailable!=null)
				buildInfoAvailable(this, e);
		}

		/// <summary>
		/// Gets or sets the active configuration.
		/// </summary>
		public ProjectConfiguration ActiveConfiguration
		{
			get
			{
				// With no configurations the result is null. Otherwise the first configuration is
				// chosen lazily.
				if (configurations.Count==0)
					return null;
				if (activeConfiguration==null)
					activeConfiguration=configurations[0];
				return activeConfiguration;
			}
			set
			{
				// The comparison uses the getter, so it sees the lazily chosen default. A value
				// not yet in the collection is added to it.
				if (!Object.ReferenceEquals(ActiveConfiguration, value))
				{
					activeConfiguration=value;
					if (!configurations.Contains(value))
						configurations.Add(value);
					this.OnChanged(new ChangeEventArgs(this));
					if (ActiveConfigurationChanged!=null)
						ActiveConfigurationChanged(this, new ChangeEventArgs(this));
				}
			}
		}

		#endregion

		#region Projects and configurations

		/// <summary>
		/// Provides default initializtion for the project.
		/// </summary>
		private class DefaultProjectInitializer : ProjectInitializer
		{
			public DefaultProjectInitializer(Project project) : base(project)
			{
				// Each project gets its own new GUID for %AutoGenerate%.
				AddSynonym("%AutoGenerate%", "{"+ System.Guid.NewGuid()+"}");

				// Called once here so the synonyms are filled in before any property or
				// configuration change occurs.
				properties_Changed(null, null);
				project.ActiveConfigurationChanged+=new MELMEREN.SourceCode.ChangeEventHandler(properties_Changed);
				project.properties.Changed+=new MELMEREN.SourceCode.ChangeEventHandler(properties_Changed);
			}

			/// <summary>
			/// Initializes the object during the file saving.
			/// </summary>
			protected override void InitializeImpl(ProjectInitializerEventArgs e)
			{
				// A guid still holding a synonym such as %AutoGenerate% is replaced by its
				// translated value.
				this.Project.guid=this.TranslateSynonyms(this.Project.guid);
			}

			/// <summary>
			/// Helps to update synonyms when project properties was changed.
			/// </summary>
			private void properties_Changed(object sender, ChangeEventArgs e)
			{
				// We disable sumbsumber > IsDirty notification because if user saves project we need to have isDirty = false.
				// But this callback is called only during code generation which is performed before compilation. So IsDirty value results in true (!!!)
				bool isDirty=this.Project.isDirty;

				string assemblyName=this.Project.Properties.AssemblyName;

				this.Project.isDirty=isDirty;

				// An empty assembly name falls back to the untitled name supplied by the
				// initializer service, if that service is registered.
				if (string.IsNullOrEmpty(assemblyName))
				{
					// Project isn't saved and we have to ask the user for assembly name.
					IProjectInitializerProviderService initSvc=(IProjectInitializerProviderService)XServiceManager.Services[typeof(IProjectInitializerProviderService)];
					if (initSvc!=null)
						assemblyName=initSvc.UntitledAssemblyName;
				}

				this.AddSynonym("%AssemblyName%", assemblyName);
				this.AddSynonym("%PlatformName%", this.Project.Properties.PlatformName);
				this.AddSynonym("%ProjectName%", System.IO.Path.GetFileName(this.Project.Properties.FileName));
				this.AddSynonym("%TargetExt%", System.IO.Path.GetExtension(this.Project.Properties.FileName));

				if (this.Project.ActiveConfiguration!=null)
					this.AddSynonym("%ConfigurationName%", this.Project.ActiveConfiguration.Name);
				else
					this.AddSynonym("%ConfigurationName%", string.Empty);

				// The tool's own directory, always ending with a directory separator.
				this.AddSynonym("%DevEnvDir%", System.IO.Path.GetDirectoryName(new Uri(System.Reflection.Assembly.GetExecutingAssembly().CodeBase).LocalPath)+System.IO.Path.DirectorySeparatorChar);
			}
		}

		public static IToolVersionProvider CurrentVersionProvider=new NullToolVersionProvider();

		# endregion

		protected bool isDirty;

		private SatelliteManager satellites;

		private StringValue languageName;

		internal ProjectProperties properties;

		private EventHandler languageChanged;
		private EventHandler isStartUpChanged;
		private EventHandler buildInfoAvailable;
		private EventHandler buildStarting;

		private System.EventHandler isDirtyChanged;
		private ProjectInitializer projectInitializer;
		private static System.Type typeIProjectSaverToolInfo=typeof(IProjectSaverToolInfo);
		private static System.Type typeProject=typeof(Project);
		private static System.Type typeIBatchBuildUIProviderService=typeof(IBatchBuildUIProviderService);
		private ProjectConfiguration backgroundBuildConfig;
		private static ILanguage defaultLanguage=LanguageManager.CSharpLanguage;

		internal ProjectItemCollection projectItems;
		internal ProjectConfigurationCollection configurations;
		private bool isSaved;
		protected MELMEREN.SourceCode.UserData.ReferenceCollection references;
		protected string guid;
		internal Solution solution;
		private IIsDirtyTracker changedFromLastBuild;
		private CompilerResults lastBuildInfo;
		private ProjectBuildAdapter projectBuildAdapter;
		private ProjectConfiguration activeConfiguration;
		public ChangeEventHandler ActiveConfigurationChanged;
		private IModuleCollection modules;

		public const int SchemaVersionMajor=4;
		public const int SchemaVersionMinor=15;
		public const int MinimalSchemaVersionMajor=0;

		private struct ProjectLoaderTransform
		{
			private XmlProjectLoader loader;
			private XmlReader resultReader;

			public ProjectLoaderTransform(XmlProjectLoader loader)
			{
				if (loader==null)
					throw new ArgumentNullException("loader");

				this.loader=loader;
				this.resultReader=null;
			}

			public XmlProjectLoader Loader
			{
				get
				{
					if (resultReader==null)
						return loader;
					else
						return new XmlProjectLoader(loader.Info, resultReader);
				}
			}

			public void Transform(Stream inStream)
			{
				if (inStream==null)
					throw new ArgumentNullException("inStream");

				// The first Transform reads from the loader's reader, and each later call reads
				// the previous result. This is what chains the XSLT steps.
				XPathDocument document=new XPathDocument(resultReader!=null ? resultReader : Loader.Reader);
				XslCompiledTransform transform=new XslCompiledTransform();
				transform.Load(new XmlTextReader(inStream), null, null);
				XmlDocument doc=new XmlDocument();
				using(XmlWriter writer=doc.CreateNavigator().AppendChild())
					transform.Transform(document, writer);

				// The transformed document is exposed as a reader over its subtree, and the next
				// step or the final Loader consumes it.
				resultReader=doc.CreateNavigator().ReadSubtree();
			}
		}

		private delegate void ExcDelegate(System.Exception e);
		
		private struct ProjectVersion
		{
			public int Major;
			public int Minor;
			public int Build;
			public int Revision;

			/// <summary>
			/// A two-part Version reports Build and Revision as -1, the same values the
			/// two-argument constructor uses.
			/// </summary>
			public ProjectVersion(Version version) : this (version.Major, version.Minor, version.Build, version.Revision)
			{
			}

			public ProjectVersion(int major, int minor) : this(major, minor, -1, -1)
			{
			}

			public ProjectVersion(int major, int minor, int build, int revision)
			{
				this.Major=major;
				this.Minor=minor;
				this.Build=build;
				this.Revision=revision;
			}

			public void Set(int major, int minor)
			{
				// Assigning to this replaces all four fields. Build and Revision are reset to -1
				// by the two-argument constructor.
				this=new ProjectVersion(major, minor);
			}

			public void Set(int major, int minor, int build, int revision)
			{
				this=new ProjectVersion(major, minor, build, revision);
			}

			/// <summary>
			/// Only the sign of the result matters. Comparing 4.7 with 4.13 gives 7-13 = -6, which
			/// is below zero, so the minor parts are compared as numbers rather than as text.
			/// </summary>
			public int Compare(int major, int minor)
			{
				if (Major==major)
					return Minor-minor;
				else
					return Major-major;
			}
		}
	}
}
