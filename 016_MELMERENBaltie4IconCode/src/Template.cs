/*
 * Reads a template description from an XML stream into a Template object by walking the DOM by
 * hand, and throws an XmlException named after any element or attribute it does not expect.
 * LoadTemplate fills in the root attributes, the project settings (flags, file template, inline
 * code fragments, table panel placements) and the editor settings (designer variables, predefined
 * type lists). After loading, GetTemplateSpecificCode builds a lookup from fragment name to code
 * on its first call, and GetUserCommandPlacements reads the user's placement files for this
 * Category on its first call; each result is cached under a lock on the instance. Command
 * placements turn their command strings into icon commands on first access. Predefined type lists
 * are split on semicolons and sorted by namespace, then by name.
 */
namespace MELMEREN.Baltie4.IconCode
{
	using System;
	using System.IO;
	using System.Xml;
	using System.Collections;
	using System.Collections.Specialized;
	using System.Xml.Serialization;
	using MELMEREN.SourceCode.Project;
	using System.Collections.Generic;
	// 
	// Template spec [modified 2004-01-02]
	//
	// <Template Name="" Language="" Category="">
	//   <ProjectTemplate FormatPathAsURI="" GenerateFileFormat=""
	//	                  DefaultCategoryName="" DefaultCharacter=""
	//	                  AvailableConstantCategories=""
	//	                  UsingAnimationThread=""
	//	                  SupportsMethods=""
	//	                  SupportsConstants="" SupportsCSharpEditor=""
	//	                  SupportsCharacters="" ShowSelectModel=""
	//	                  SupportsStringLiteral=""
	//	                  SupportsIntegerLiteral=""
	//	                  SupportsCharLiteral=""
	//	                  SupportsDoubleLiteral=""
	//	                  SupportsSingleLiteral="">
	//      <FileTemplate FileName="" Resource="" />
	//      <CodeFragments>...</CodeFragments>
	//      <TablePanel>
	//          <CommandPlacementValue Identifier="" CommandsPerLine="" CommandNames=""
	//                                 CharacterCommandNames="" CharacterOffset="" />
	//      </TablePanel>
	//   </ProjectTemplate>
	//   <BaltieEditor>
	//     <BaltieEditorSettings>
	//       <DesignerVariables>
	//          <DesignerVariable Name="" Type="" Value="" />
	//       </DesignerVariables>
	//		 <PredefinedTypes _Enumeration="" _ObjectTypesWithoutPublicConstructor=""
	//         _ObjectTypesWithPublicConstructor="" _ValueTypesWithoutPublicConstructor=""
	//         _ValueTypesWithPublicConstructor="" />
	//     </BaltieEditorSettings>
	//   </BaltieEditor>
	// </ Template>
	//
	//  <CodeFragments>
	//      <CodeFragmentItem FragmentName="" CodeFragment="" />
	//  </CodeFragments>
	//


	[Serializable]
	public class Template
	{
		/// <summary>
		/// Shared by every Template. It is created on first use under a lock on the Template type
		/// and deserializes fragment files into CodeFragment objects.
		/// </summary>
		static XmlSerializer serCodeFragments;

		/// <summary>
		/// The values of <see cref="Category"/> the commands test for; the same as the
		/// Category* constants of <see cref="TemplateManager"/>.
		/// </summary>
		public const string TwoDCategory = TemplateManager.Category2D;
		public const string ThreeDCategory = TemplateManager.Category3D;
		public const string ConsoleCategory = TemplateManager.CategoryConsole;
		public const string HTMLCategory = TemplateManager.CategoryHTML;
		public const string WindowsCategory = TemplateManager.CategoryWindows;

		public string Name;
		/// <summary>
		/// Compared with ordinal, case-sensitive equality, both by IsProgrammingCategory and when
		/// user placement files are filtered.
		/// </summary>
		public string Category;
		public string Language;

		public bool IsProgrammingCategory
		{
			// The literal comparisons are case-sensitive, so "2d", "HTML", null or any other value
			// gives false.
			get { return Category == "2D" || Category == "3D" || Category == "Console" || Category == "Windows"; }
		}

		/// <summary>
		/// This default keeps ProjectTemplate non-null on a new instance; LoadTemplate replaces it
		/// only when a ProjectTemplate element is present.
		/// </summary>
		public _ProjectTemplate ProjectTemplate = new _ProjectTemplate();

		/// <summary>
		/// Its BaltieEditorSettings stays null unless LoadTemplate finds an editor element.
		/// </summary>
		public _BaltieEditor BaltieEditor = new _BaltieEditor();

		/// <summary>
		/// Read outside the lock for a fast path and checked again inside it. It is set only after
		/// the table has been filled.
		/// </summary>
		private bool loadedFragments;
		/// <summary>
		/// StringDictionary stores keys in lower case, so fragment lookups ignore case. Add throws
		/// when a name is repeated, and this includes a name that appears both inline and in a
		/// file.
		/// </summary>
		private StringDictionary hashtable;

		/// <summary>
		/// Null means the placement files have not been read yet. An empty array is cached like any
		/// other result.
		/// </summary>
		private CommandPlacementValue[] userCommandPlacements;

		public Template()
		{ }

		/// <summary>
		/// Returns the code stored for key, or null when no fragment has that name. A null or empty
		/// key throws ArgumentNullException. The first call builds the table from the inline
		/// fragments first and then from each file in CodeFragmentFiles.
		/// </summary>
		public string GetTemplateSpecificCode(string key)
		{
			if (key == null || key.Length == 0) throw new ArgumentNullException("key");
			if (!loadedFragments)
			{
				lock (this)
				{
					// Another thread may have built the table while this one waited for the lock.
					if (!loadedFragments)
					{
						hashtable = new StringDictionary();

						if (ProjectTemplate.CodeFragments != null)
						{
							foreach (CodeFragmentItem item in ProjectTemplate.CodeFragments)
							{
								hashtable.Add(item.FragmentName, item.CodeFragment);
							}
						}
						if (ProjectTemplate.CodeFragmentFiles != null &&
							ProjectTemplate.CodeFragmentFiles.Length > 0)
						{
							string path;
							Stream str;
							CodeFragment fragment;
							if (serCodeFragments == null)
							{
								lock (typeof(Template))
								{
									if (serCodeFragments == null)
									{
										// If the serializer constructor throws, the exception is
										// reported as nonfatal and construction runs once more; a
										// second failure leaves this method.
										try
										{
											serCodeFragments = new XmlSerializer(typeof(CodeFragment));
										}
										catch (Exception ex)
										{
											MELMEREN.XUtility.ErrorReportingLogger.ReportNonfatalException(ex);
											serCodeFragments = new XmlSerializer(typeof(CodeFragment));
										}
									}
								}
							}
							foreach (string file in ProjectTemplate.CodeFragmentFiles)
							{
								// Null or empty entries are skipped.
								path = file;
								if (path != null && path.Length > 0)
								{
									str = null;
									if (path.StartsWith("resource://"))
									{
										path = path.Substring(11);
										str = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(path);
									}
									else
									{
										str = new FileStream(path, FileMode.Open, FileAccess.Read);
									}
									// The whole file becomes one CodeFragment; a file with no
									// CodeFragments array adds nothing.
									fragment = (CodeFragment)serCodeFragments.Deserialize(str);
									if (fragment.CodeFragments != null)
									{
										foreach (CodeFragmentItem item in fragment.CodeFragments)
										{
											hashtable.Add(item.FragmentName, item.CodeFragment);
										}
									}
								}
							}
						}
					}

					// If an exception escapes before this point, the flag stays false and the next
					// call starts again with a new dictionary.
					loadedFragments = true;
				}
			}

			return hashtable[key];
		}

		/// <summary>
		/// Scans the user settings directory for files named CommandPlacement_*.xml. Each file
		/// holds one placement, and only those whose Category equals this template's Category are
		/// kept. Every placement returned has IsPredefined false.
		/// </summary>
		public CommandPlacementValue[] GetUserCommandPlacements()
		{
			if (userCommandPlacements == null)
			{
				lock (this)
				{
					if (userCommandPlacements == null)
					{
						string userPath = MELMEREN.XUtility.XFilePathUtility.GetUserSettingsPath();
						DirectoryInfo dir = new DirectoryInfo(userPath);
						FileInfo[] files = dir.GetFiles("CommandPlacement_*.xml");
						List<CommandPlacementValue> cols = new List<CommandPlacementValue>();
						foreach (FileInfo fileInfo in files)
						{
							using (FileStream str = fileInfo.Open(FileMode.Open))
							{
								XmlDocument doc = new XmlDocument();
								doc.XmlResolver = null;
								doc.PreserveWhitespace = false;
								doc.Load(str);

								// This expects the root element to be the document's second child,
								// which holds when an XML declaration comes before it.
								XmlNode node = doc.ChildNodes[1];
								// Only Category, CommandNames, Identifier and CommandsPerLine are
								// accepted here. Any other attribute throws, which stops the whole
								// scan and leaves the cache null, so the next call scans again.
								if (node.LocalName != "CommandPlacementValue") throw new XmlException("CommandPlacementValue");
								CommandPlacementValue val = new CommandPlacementValue();
								val.isPredefined = false;
								string category = null;
								foreach (XmlAttribute attr in node.Attributes)
								{
									switch (attr.LocalName)
									{
										case "Category": category = attr.Value; break;
										case "CommandNames": val.CommandNames = attr.Value; break;
										case "Identifier": val.Identifier = attr.Value; break;
										// XmlConvert.ToInt32 throws a FormatException on text that
										// is not an integer.
										case "CommandsPerLine": val.CommandsPerLine = XmlConvert.ToInt32(attr.Value); break;
										default: throw new XmlException(attr.LocalName);
									}
								}
								// Category is required even though it is only used to filter.
								if (category == null) throw new XmlException("Category attritube required.");
								// Ordinal comparison: a file with Category "2d" is not kept by a
								// template whose Category is "2D".
								if (category == this.Category)
								{
									cols.Add(val);
								}
							}
						}
						userCommandPlacements = cols.ToArray();
					}
				}
			}
			return userCommandPlacements;
		}

		/// <summary>
		/// Fails on the first unexpected element or attribute. Repeated child elements are
		/// processed in document order, and the later one replaces the earlier one. Closing the
		/// reader also closes inStream.
		/// </summary>
		static public Template LoadTemplate(Stream inStream)
		{
			if (inStream == null) throw new ArgumentNullException("inStream");
			Template template = new Template();

			XmlDocument doc = new XmlDocument();
			// With no resolver, external DTDs and entities are not fetched.
			doc.XmlResolver = null;
			doc.PreserveWhitespace = false;

			XmlTextReader reader = new XmlTextReader(inStream);
			reader.XmlResolver = null;
			doc.Load(reader);
			reader.Close();

			// The same position rule as for placement files: the root is expected right after the
			// XML declaration.
			XmlNode node = doc.ChildNodes[1];
			if (node.LocalName != "Template") throw new XmlException("Template");
			foreach (XmlAttribute attr in node.Attributes)
			{
				switch (attr.LocalName)
				{
					case "Name": template.Name = attr.Value; break;
					case "Language": template.Language = attr.Value; break;
					case "Category": template.Category = attr.Value; break;
					default: throw new XmlException(attr.LocalName);
				}
			}
			foreach (XmlNode xnode in node.ChildNodes)
			{
				if (!(xnode is XmlComment) && !(xnode is XmlWhitespace))
				{
					switch (xnode.LocalName)
					{
						case "BaltieEditor":
						{
							// Only the first child of the editor element is read, as the settings
							// element. Its name is not checked and any further children are
							// ignored.
							template.BaltieEditor = new Template._BaltieEditor();
							template.BaltieEditor.BaltieEditorSettings = new _BaltieEditorSetting();
							_BaltieEditorSetting setting = template.BaltieEditor.BaltieEditorSettings;
							foreach (XmlNode bnode in xnode.ChildNodes[0])
							{
								if (!(bnode is XmlComment) && !(bnode is XmlWhitespace))
								{
									switch (bnode.LocalName)
									{
										case "DesignerVariables":
										{
											// Variables keep document order. A variable with no
											// Type attribute keeps the default "System.String".
											List<DesignerVariable> designeVariableList = new List<DesignerVariable>();
											foreach (XmlNode node2 in bnode)
											{
												if (!(node2 is XmlComment) && !(node2 is XmlWhitespace))
												{
													string name = node2.LocalName;

													switch (name)
													{
														case "DesignerVariable":
														{
															DesignerVariable v = new DesignerVariable();
															designeVariableList.Add(v);
															foreach (XmlAttribute attr in node2.Attributes)
															{
																switch (attr.LocalName)
																{
																	case "Name": v.Name = attr.Value; break;
																	case "Type": v.Type = attr.Value; break;
																	case "Value": v.Value = attr.Value; break;
																	default: throw new XmlException(attr.LocalName);
																}
															}
															break;
														}
														default: throw new XmlException(node2.LocalName);
													}
												}
											}
											// An empty element gives an empty array; with no
											// element at all, DesignerVariables stays null.
											setting.DesignerVariables = designeVariableList.ToArray();
											break;
										}
										case "PredefinedTypes":
											// The attributes are stored as raw strings and are
											// split only when the properties are read.
											setting.PredefinedTypes = new _PredefinedTypes();
											foreach (XmlAttribute attr in bnode.Attributes)
											{
												switch (attr.LocalName)
												{
													case "_ObjectTypesWithoutPublicConstructor": setting.PredefinedTypes._ObjectTypesWithoutPublicConstructor = attr.Value; break;
													case "_ObjectTypesWithPublicConstructor": setting.PredefinedTypes._ObjectTypesWithPublicConstructor = attr.Value; break;
													case "_ValueTypesWithoutPublicConstructor": setting.PredefinedTypes._ValueTypesWithoutPublicConstructor = attr.Value; break;
													case "_ValueTypesWithPublicConstructor": setting.PredefinedTypes._ValueTypesWithPublicConstructor = attr.Value; break;
													case "_Enumeration": setting.PredefinedTypes._Enumeration = attr.Value; break;
													default: throw new XmlException(attr.LocalName);
												}
											}
											break;
										default:
											throw new XmlException(bnode.LocalName);
									}
								}
							}
							break;
						}
						case "ProjectTemplate":
						{
							// Attributes left out keep the field defaults, for example
							// SupportsMethods true and GenerateFileFormat "EXE".
							_ProjectTemplate projTemplate = new _ProjectTemplate();
							template.ProjectTemplate = projTemplate;
							foreach (XmlAttribute attr in xnode.Attributes)
							{
								switch (attr.LocalName)
								{
									// XmlConvert.ToBoolean accepts only "true", "false", "1" and
									// "0", so "True" throws a FormatException.
									case "FormatPathAsURI": projTemplate.FormatPathAsURI = XmlConvert.ToBoolean(attr.Value); break;
									case "GenerateFileFormat": projTemplate.GenerateFileFormat = attr.Value; break;
									case "DefaultCategoryName": projTemplate.DefaultCategoryName = attr.Value; break;
									case "DefaultCharacter": projTemplate.DefaultCharacter = attr.Value; break;
									case "AvailableConstantCategories": projTemplate.AvailableConstantCategories = attr.Value; break;
									case "UsingAnimationThread": projTemplate.UsingAnimationThread = XmlConvert.ToBoolean(attr.Value); break;
									case "SupportsMethods": projTemplate.SupportsMethods = XmlConvert.ToBoolean(attr.Value); break;
									case "SupportsConstants": projTemplate.SupportsConstants = XmlConvert.ToBoolean(attr.Value); break;
									case "SupportsCSharpEditor": projTemplate.SupportsCSharpEditor = XmlConvert.ToBoolean(attr.Value); break;
									case "SupportsCharacters": projTemplate.SupportsCharacters = XmlConvert.ToBoolean(attr.Value); break;
									case "ShowSelectModel": projTemplate.ShowSelectModel = XmlConvert.ToBoolean(attr.Value); break;
									case "SupportsStringLiteral": projTemplate.SupportsStringLiteral = XmlConvert.ToBoolean(attr.Value); break;
									case "SupportsIntegerLiteral": projTemplate.SupportsIntegerLiteral = XmlConvert.ToBoolean(attr.Value); break;
									case "SupportsCharLiteral": projTemplate.SupportsCharLiteral = XmlConvert.ToBoolean(attr.Value); break;
									case "SupportsDoubleLiteral": projTemplate.SupportsDoubleLiteral = XmlConvert.ToBoolean(attr.Value); break;
									case "SupportsSingleLiteral": projTemplate.SupportsSingleLiteral = XmlConvert.ToBoolean(attr.Value); break;
									default: throw new XmlException(attr.LocalName);
								}
							}

							foreach (XmlNode projSubNode in xnode)
							{
								if (!(projSubNode is XmlComment) && !(projSubNode is XmlWhitespace))
								{
									switch (projSubNode.LocalName)
									{
										case "CodeFragments":
										{
											// Only inline fragments are read here; LoadTemplate
											// never sets CodeFragmentFiles.
											List<CodeFragmentItem> voColl = new List<CodeFragmentItem>();
											foreach (XmlNode node2 in projSubNode)
											{
												if (!(node2 is XmlComment) && !(node2 is XmlWhitespace))
												{
													string name = node2.LocalName;

													switch (name)
													{
														case "CodeFragmentItem":
														{
															CodeFragmentItem vo = new CodeFragmentItem();
															voColl.Add(vo);
															foreach (XmlAttribute attr in node2.Attributes)
															{
																switch (attr.LocalName)
																{
																	case "CodeFragment": vo.CodeFragment = attr.Value; break;
																	case "FragmentName": vo.FragmentName = attr.Value; break;
																	default: throw new XmlException(attr.LocalName);
																}
															}
															break;
														}
														default: throw new XmlException(node2.LocalName);
													}
												}
											}
											projTemplate.CodeFragments = voColl.ToArray();
											break;
										}
										case "FileTemplate":
											// Both attributes are optional; when Resource is set
											// it takes precedence over FileName.
											projTemplate.FileTemplate = new _FileTemplate();
											_FileTemplate ftemplate = projTemplate.FileTemplate;
											foreach (XmlAttribute attr in projSubNode.Attributes)
											{
												switch (attr.LocalName)
												{
													case "FileName": ftemplate.FileName = attr.Value; break;
													case "Resource": ftemplate.Resource = attr.Value; break;
													default: throw new XmlException(attr.LocalName);
												}
											}
											break;
										case "TablePanel":
										{
											List<CommandPlacementValue> cols = new List<CommandPlacementValue>();
											// Placements are taken from the children of
											// TablePanel's first child node, not from TablePanel's
											// direct children.
											foreach (XmlNode cnode in projSubNode.ChildNodes[0])
											{
												if (!(cnode is XmlComment) && !(cnode is XmlWhitespace))
												{
													string name = cnode.LocalName;

													switch (name)
													{
														case "CommandPlacementValue":
														{
															CommandPlacementValue val = new CommandPlacementValue();
															// Placements read from the template keep the default
															// isPredefined value of true.
															cols.Add(val);
															foreach (XmlAttribute attr in cnode.Attributes)
															{
																switch (attr.LocalName)
																{
																	case "CharacterCommandNames": val.CharacterCommandNames = attr.Value; break;
																	case "CharacterOffset": val.CharacterOffset = XmlConvert.ToInt32(attr.Value); break;
																	case "CommandNames": val.CommandNames = attr.Value; break;
																	case "Identifier": val.Identifier = attr.Value; break;
																	case "CommandsPerLine": val.CommandsPerLine = XmlConvert.ToInt32(attr.Value); break;
																	default: throw new XmlException(attr.LocalName);
																}
															}
															break;
														}
														default: throw new XmlException(cnode.LocalName);
													}
												}
											}
											projTemplate.TablePanel = new _TablePanel();
											projTemplate.TablePanel.CommandPlacement = cols.ToArray();
											break;
										}
										default:
											throw new XmlException(projSubNode.LocalName);
									}
								}
							}
							break;
						}
						default:
							throw new XmlException(xnode.LocalName);
					}
				}
			}
			return template;
		}

		[Serializable]
		public class AssemblyReferenceValue
		{

			[XmlAttribute]
			public string FilePath;

		}

		/// <summary>
		/// Finds the project template either as a manifest resource or as a file in the Templates
		/// folder under the user settings path.
		/// </summary>
		public class _FileTemplate
		{
			[XmlAttribute]
			public string FileName;

			[XmlAttribute]
			public string Resource;

			/// <summary>
			/// Each call opens a new stream through the Stream property and passes it to
			/// Project.LoadProject.
			/// </summary>
			public SourceCode.Project.Project LoadTemplate()
			{
				return Project.LoadProject(Stream);
			}

			[XmlIgnore]
			Stream Stream
			{
				get
				{
					if (Resource != null)
					{
						return System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(Resource);
					}
					else
					{
						string templates = Path.Combine(MELMEREN.XUtility.XFilePathUtility.GetUserSettingsPath(), "Templates");
						// With FileName "a.xml" the path is the user settings path, then
						// Templates, then a.xml. Path.Combine throws if FileName is null.
						return new FileStream(Path.Combine(templates, FileName), FileMode.Open, FileAccess.Read);
					}
				}
			}
		}

		/// <summary>
		/// A named group of icon commands for the table panel, laid out CommandsPerLine to a row.
		/// Its command lists stay as strings until they are first read.
		/// </summary>
		[Serializable]
		public class CommandPlacementValue
		{
			public int ImageIndex;
			public string LocalizedName;
			public string LocalizedNameKey;

			public int CommandsPerLine;

			public string Identifier;

			internal string CharacterCommandNames;
			IconCommand[] characterCommands;

			public int CharacterOffset;

			internal string CommandNames;
			[XmlIgnore]
			IconCommand[] commands;

			/// <summary>
			/// True for placements from the template and false for placements read from user files.
			/// </summary>
			internal bool isPredefined = true;

			public bool IsPredefined { get { return isPredefined; } }

			/// <summary>
			/// A LocalizedName that is set takes precedence over looking up LocalizedNameKey.
			/// </summary>
			public string GetLocalizedName()
			{
				if (LocalizedName != null) return LocalizedName;
				return Localization.LocalizationManager.GetString(LocalizedNameKey);
			}

			/// <summary>
			/// Splits the names on commas, trims each one and resolves it with IconCode.FromName,
			/// keeping positions: "A, ,B" gives [A, null, B]. Null gives an empty array, but an
			/// empty string gives one null entry. A name that fails is reported through
			/// OnThreadException and left as null while a message loop runs; otherwise the
			/// exception is rethrown.
			/// </summary>
			public IconCommand[] CharacterCommands
			{
				get
				{
					if (characterCommands == null)
					{
						string[] classes = CharacterCommandNames == null ? new string[0] : CharacterCommandNames.Split(',');
						// The source string is cleared before parsing, so a later parse reads the
						// empty string.
						CharacterCommandNames = string.Empty;

						List<IconCommand> ics = new List<IconCommand>();
						foreach (string cls in classes)
						{
							string trimed = cls.Trim();
							if (trimed.Length > 0)
							{
								try
								{
									IconCommand ic = IconCode.FromName(trimed);
									ics.Add(ic);
								}
								catch (Exception ex)
								{
									if (System.Windows.Forms.Application.MessageLoop)
									{
										System.Windows.Forms.Application.OnThreadException(ex);
										ics.Add(null);
									}
									else
									{ 	throw; }
								}
							}
							else
							{
								ics.Add(null);
							}
						}
						characterCommands = ics.ToArray();
					}
					return characterCommands;
				}
			}

			[XmlIgnore]
			public IconCommand[] Commands
			{
				get
				{
					if (commands == null)
					{
						commands = CommandsFromString(CommandNames);
						CommandNames = string.Empty;
					}
					return commands;
				}
			}

			static public IconCommand[] CommandsFromString(string value)
			{
				return IconCode.FromSourceString(value);
			}
		}

		[Serializable]
		public class _TablePanel
		{
			public CommandPlacementValue[] CommandPlacement;

			/// <summary>
			/// With placements "Move" and "Turn", Contains("TURN") is true, while Contains("jump")
			/// is false even though FromName returns "Move".
			/// </summary>
			public bool Contains(string name)
			{
				if (name == null) return false;
				// FromName falls back to the first placement, so its answer must carry the name.
				CommandPlacementValue v = FromName(name);
				return v != null && v.Identifier != null && v.Identifier.ToLower() == name.ToLower();
			}

			/// <summary>
			/// The comparison ignores case. An unmatched name returns the first placement, not
			/// null. Null comes back only when the name is null or there is no placement.
			/// </summary>
			public CommandPlacementValue FromName(string name)
			{
				// Both sides are lowered with ToLower before they are compared.
				if (name == null) return null;
				name = name.ToLower();
				if (CommandPlacement != null)
				{
					foreach (CommandPlacementValue v in CommandPlacement)
					{
						if (v.Identifier != null && v.Identifier.ToLower() == name) return v;
					}
					if (CommandPlacement.Length > 0) return CommandPlacement[0];
				}
				return null;
			}
		}

		[Serializable]
		public class CodeFragmentItem
		{
			/// <summary>
			/// Name of the code fragment.		
			/// </summary>
			[XmlAttribute]
			public string FragmentName;

			/// <summary>
			/// This text is what GetTemplateSpecificCode returns for FragmentName.
			/// </summary>
			[XmlAttribute]
			public string CodeFragment;
		}

		/// <summary>
		/// The root type for fragment files. Under XmlSerializer defaults it reads a CodeFragment
		/// element that holds a CodeFragments element of CodeFragmentItem entries.
		/// </summary>
		public class CodeFragment
		{
			public CodeFragmentItem[] CodeFragments;
		}

		public class _ProjectTemplate
		{
			public _FileTemplate FileTemplate = new _FileTemplate();
			public _TablePanel TablePanel = new _TablePanel();
			public string[] CodeFragmentFiles;
			public CodeFragmentItem[] CodeFragments;

			public bool UsingAnimationThread;
			public bool SupportsCharacters;
			public bool ShowSelectModel;
			public bool FormatPathAsURI;

			/// <summary>
			/// These initial values apply whenever the matching attribute is missing from the
			/// template.
			/// </summary>
			public string DefaultCategoryName = "General";
			public string DefaultCharacter = "Baltie3D";
			public string AvailableConstantCategories = "*";

			public bool SupportsMethods = true;
			public bool SupportsConstants = true;
			public bool SupportsCSharpEditor = true;

			public string GenerateFileFormat = "EXE";


			public bool SupportsStringLiteral = true;
			public bool SupportsIntegerLiteral = true;
			public bool SupportsCharLiteral = true;
			public bool SupportsDoubleLiteral = true;
			public bool SupportsSingleLiteral = true;
		}

		public class DesignerVariable
		{
			public string Type = "System.String";
			public string Value;
			public string Name;
		}

		public class _BaltieEditorSetting
		{
			public DesignerVariable[] DesignerVariables;
			public _PredefinedTypes PredefinedTypes;
		}

		/// <summary>
		/// Holds five raw lists separated by semicolons. Each property splits its list again on
		/// every read and returns a new sorted array.
		/// </summary>
		public class _PredefinedTypes
		{
			public string _ObjectTypesWithoutPublicConstructor;
			public string _ObjectTypesWithPublicConstructor;
			public string _ValueTypesWithoutPublicConstructor;
			public string _ValueTypesWithPublicConstructor;
			public string _Enumeration;

			public string[] ValueTypesWithPublicConstructor
			{
				get { return Split(_ValueTypesWithPublicConstructor); }
			}

			public string[] ValueTypesWithoutPublicConstructor
			{
				get { return Split(_ValueTypesWithoutPublicConstructor); }
			}

			public string[] ObjectTypesWithPublicConstructor
			{
				get { return Split(_ObjectTypesWithPublicConstructor); }
			}

			public string[] ObjectTypesWithoutPublicConstructor
			{
				get { return Split(_ObjectTypesWithoutPublicConstructor); }
			}

			public string[] ObjectTypes
			{
				// A null part concatenates as empty, so null with "A" gives ";A" and then ["A"].
				get { return Split(_ObjectTypesWithoutPublicConstructor + ";" + _ObjectTypesWithPublicConstructor); }
			}

			public string[] TypesWithPublicConstructor
			{
				get { return Split(_ValueTypesWithPublicConstructor + ";" + _ObjectTypesWithPublicConstructor); }
			}

			public string[] Enumeration
			{
				get { return Split(_Enumeration); }
			}

			/// <summary>
			/// " B.y ; ;A.x;Z" splits and trims to "B.y", "", "A.x" and "Z"; the empty entry is
			/// dropped and sorting gives [Z, A.x, B.y]. Duplicates are kept, and null gives an
			/// empty array.
			/// </summary>
			public string[] Split(string value)
			{
				if (value == null) return new string[0];
				List<string> compound = new List<string>(value.Split(';'));
				// The index moves on only when an entry is kept, because RemoveAt shifts the next
				// entry into position i.
				for (int i = 0; i < compound.Count; )
				{
					compound[i] = compound[i].Trim();
					if (compound[i].Length == 0)
						compound.RemoveAt(i);
					else
						i++;
				}

				compound.Sort(new NameComparer());
				return compound.ToArray();
			}

			/// <summary>
			/// Compares the text before the last dot first and then the rest of the name starting
			/// at that dot. A name with no dot has an empty prefix and sorts before qualified
			/// names. string.Compare is culture-sensitive.
			/// </summary>
			sealed class NameComparer : IComparer<string>
			{
				public int Compare(string x, string y)
				{
					int xi = Math.Max(x.LastIndexOf('.'), 0);
					string nx = x.Substring(0, xi);
					int yi = Math.Max(y.LastIndexOf('.'), 0);
					string ny = y.Substring(0, yi);

					int itr = string.Compare(nx, ny);
					if (itr == 0)
					{
						// With equal prefixes "System", ".Boolean" sorts before ".Int32".
						return string.Compare(x.Substring(xi), y.Substring(yi));
					}
					return itr;
				}
			}

			public string[] Types
			{
				get
				{
					// The trailing semicolon and any null lists only produce empty entries, and
					// Split removes them.
					return Split(this._Enumeration + ";" +
						this._ObjectTypesWithoutPublicConstructor + ";" +
						this._ObjectTypesWithPublicConstructor + ";" +
						this._ValueTypesWithoutPublicConstructor + ";" +
						this._ValueTypesWithPublicConstructor + ";");
				}
			}
		}

		/// <summary>
		/// BaltieEditorSettings is null until LoadTemplate finds an editor element.
		/// </summary>
		public class _BaltieEditor
		{
			public _BaltieEditorSetting BaltieEditorSettings;
		}

	}
}
