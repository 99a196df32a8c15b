/*
 * Builds and maintains the argument icons that follow a call icon in the Baltie editor, for the
 * member that an IDynamicHelpProvider currently reports. For each parameter the code resolves the
 * declared type and picks default icons: literals for built-in types, zero-filled sequences for
 * points, vectors and rectangles, named constant icons for keys, mouse buttons, cursors and font
 * styles, and colour, font, pen, brush or image commands. A DefaultValueAttribute can supply the
 * value, and a LiteralTypeAttribute or the parameter name can supply the literal subtype.
 * CreateGlyphs returns a fresh bracketed argument list. GenerateGlyphs edits the icons already
 * placed after the glyph inside one undo operation, keeping arguments whose type still fits and
 * replacing, removing or adding the rest.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Schema;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Font = System.Drawing.Font;
using MELMEREN.Baltie4.IconCode;
using MELMEREN.CodeCompletion;
using MELMEREN.IDE;
using MELMEREN.Localization;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.Data;
using MELMEREN.SourceCode.Languages;
using MELMEREN.SourceCode.ReflectedData;
using MELMEREN.XUtility;

namespace MELMEREN.Baltie4.Editor.Glyphs.Data
{
	/// <summary>
	/// Holds the target glyph and the help provider. Both are required at construction and never
	/// replaced, so every method works on the same glyph's editor and on the provider's current
	/// member.
	/// </summary>
	public class XmlDocumentationDynamicHelpGenerator
	{
		private IDynamicHelpProvider provider;
		private Glyph glyph;

		/// <summary>
		/// Resolved once during type initialization. GetDefaultIconValues compares each of these
		/// with a parameter's resolved type through Utility.TypeEquals to choose its default icons.
		/// </summary>
		static ICodeCompletionObjectResolution resolutionSystemDrawingStringFormat = TypeReference.FromSystemType(typeof(System.Drawing.StringFormat)).CodeCompletionResolve();
		static ICodeCompletionObjectResolution resolutionSystemDrawingColor = TypeReference.FromSystemType(typeof(System.Drawing.Color)).CodeCompletionResolve();
		static ICodeCompletionObjectResolution resolutionSystemDrawingFont = TypeReference.FromSystemType(typeof(System.Drawing.Font)).CodeCompletionResolve();
		static ICodeCompletionObjectResolution resolutionSystemDrawingFontStyle = TypeReference.FromSystemType(typeof(System.Drawing.FontStyle)).CodeCompletionResolve();
		static ICodeCompletionObjectResolution resolutionSystemDrawingBrush = TypeReference.FromSystemType(typeof(System.Drawing.Brush)).CodeCompletionResolve();
		static ICodeCompletionObjectResolution resolutionSystemDrawingImage = TypeReference.FromSystemType(typeof(System.Drawing.Image)).CodeCompletionResolve();
		static ICodeCompletionObjectResolution resolutionSystemDrawingBitmap = TypeReference.FromSystemType(typeof(System.Drawing.Bitmap)).CodeCompletionResolve();
		static ICodeCompletionObjectResolution resolutionSystemDrawingSolidBrush = TypeReference.FromSystemType(typeof(System.Drawing.SolidBrush)).CodeCompletionResolve();
		static ICodeCompletionObjectResolution resolutionSystemDrawingPen = TypeReference.FromSystemType(typeof(System.Drawing.Pen)).CodeCompletionResolve();
		static ICodeCompletionObjectResolution resolutionSystemDrawingPoint = TypeReference.FromSystemType(typeof(System.Drawing.Point)).CodeCompletionResolve();
		static ICodeCompletionObjectResolution resolutionSystemDrawingRectangle = TypeReference.FromSystemType(typeof(System.Drawing.Rectangle)).CodeCompletionResolve();

		static ICodeCompletionObjectResolution resolutionSystemWindowsFormsCursor = TypeReference.FromSystemType(typeof(System.Windows.Forms.Cursor)).CodeCompletionResolve();
		static ICodeCompletionObjectResolution resolutionSystemWindowsFormsKeys = TypeReference.FromSystemType(typeof(System.Windows.Forms.Keys)).CodeCompletionResolve();
		static ICodeCompletionObjectResolution resolutionSystemWindowsFormsMouseButtons = TypeReference.FromSystemType(typeof(System.Windows.Forms.MouseButtons)).CodeCompletionResolve();

		/// <summary>
		/// Resolved on first read rather than at type initialization. If resolution throws, the
		/// error is reported as nonfatal and null is returned, so the next read tries again and
		/// callers must allow for null.
		/// </summary>
		static ICodeCompletionObjectResolution resolutionMicrosoftDirectXDirect3DDrawTextFormat
		{
			get
			{
				if (_resolutionMicrosoftDirectXDirect3DDrawTextFormat == null)
				{
					try
					{
						_resolutionMicrosoftDirectXDirect3DDrawTextFormat = TypeReference.FromSystemType(typeof(Microsoft.DirectX.Direct3D.DrawTextFormat)).CodeCompletionResolve();
					}
					catch (ThreadAbortException)
					{
						// Abort and interrupt exceptions are rethrown so that stopping the thread
						// is not turned into a logged nonfatal error. Every other exception
						// reaches the reporting handler below.
						throw;
					}
					catch (ThreadInterruptedException)
					{
						throw;
					}
					catch (XThreadAbortException)
					{
						throw;
					}
					catch (Exception exception)
					{
						ErrorReportingLogger.ReportNonfatalException(exception);		
					}
				}
				return _resolutionMicrosoftDirectXDirect3DDrawTextFormat;
			}
		}
		static ICodeCompletionObjectResolution _resolutionMicrosoftDirectXDirect3DDrawTextFormat=null;

		/// <summary>
		/// Same lazy, retrying pattern as the DrawTextFormat resolution: null after a reported
		/// failure.
		/// </summary>
		static ICodeCompletionObjectResolution resolutionMicrosoftDirectXDirect3DTexture
		{
			get
			{
				if (_resolutionMicrosoftDirectXDirect3DTexture == null)
				{
					try
					{
						_resolutionMicrosoftDirectXDirect3DTexture = TypeReference.FromSystemType(typeof(Microsoft.DirectX.Direct3D.Texture)).CodeCompletionResolve();
					}
					catch (ThreadAbortException)
					{
						throw;
					}
					catch (ThreadInterruptedException)
					{
						throw;
					}
					catch (XThreadAbortException)
					{
						throw;
					}
					catch (Exception exception)
					{
						ErrorReportingLogger.ReportNonfatalException(exception);		
					}
				}
				return _resolutionMicrosoftDirectXDirect3DTexture;
			}
		}
		static ICodeCompletionObjectResolution _resolutionMicrosoftDirectXDirect3DTexture=null;
		
		/// <summary>
		/// Same lazy, retrying pattern; a failed resolution leaves the field null until the next
		/// read.
		/// </summary>
		static ICodeCompletionObjectResolution resolutionMicrosoftDirectXVector3
		{
			get
			{
				if (_resolutionMicrosoftDirectXVector3 == null)
				{
					try
					{
						_resolutionMicrosoftDirectXVector3 = TypeReference.FromSystemType(typeof(Microsoft.DirectX.Vector3)).CodeCompletionResolve();
					}
					catch (ThreadAbortException)
					{
						throw;
					}
					catch (ThreadInterruptedException)
					{
						throw;
					}
					catch (XThreadAbortException)
					{
						throw;
					}
					catch (Exception exception)
					{
						ErrorReportingLogger.ReportNonfatalException(exception);		
					}
				}
				return _resolutionMicrosoftDirectXVector3;
			}
		}
		static ICodeCompletionObjectResolution _resolutionMicrosoftDirectXVector3=null;

		/// <summary>
		/// Qualified names used to look up attributes by type on a parameter's attribute set. The
		/// first finds the DefaultValueAttribute whose Value seeds the default icon; the second
		/// finds the LiteralTypeAttribute whose Type names a literal subtype.
		/// </summary>
		static readonly GeneralName SystemComponentModelDefaultValueAttributeTypeName = new GeneralName(new SimpleName("System"), new QualName(new SimpleName("ComponentModel"), new QualName(new SimpleName("DefaultValueAttribute"))));
		static readonly GeneralName SGPXUtilityLiteralTypeAttributeTypeName = new GeneralName(new SimpleName("MELMEREN"), new QualName(new SimpleName("XUtility"), new QualName(new SimpleName("LiteralTypeAttribute"))));

		public IDynamicHelpProvider HelpProvider
		{
			get { return provider; }
		}

		public Glyph Glyph
		{
			get { return glyph; }
		}

		/// <summary>
		/// Read through glyph.Editor on each access, so it always reflects the editor the glyph
		/// currently reports.
		/// </summary>
		public BaltieEditorControl BaltieEditorControl
		{
			get { return glyph.Editor; }
		}


		/// <summary>
		/// Both arguments must be non-null. The provider is checked first, so a call with both null
		/// reports "provider".
		/// </summary>
		public XmlDocumentationDynamicHelpGenerator(Glyph glyph, IDynamicHelpProvider provider)
		{
			if (provider == null)
				throw new ArgumentNullException("provider");
			if (glyph == null)
				throw new ArgumentNullException("glyph");

			this.provider=provider;
			this.glyph = glyph;
		}

		/// <summary>
		/// Maps a parameter name, ignoring case, to the literal subtype used when no
		/// LiteralTypeAttribute gives one. For example "Texture" and "BITMAP" both give
		/// "ImageFileName", and "FileName" gives "FileName". Any name not listed returns null,
		/// meaning no subtype.
		/// </summary>
		static string GetDefaultSubTypeFromParameterName(string paramName)
		{
			if((string.Compare(paramName,"image",true)==0)
				||(string.Compare(paramName,"bitmap",true)==0)
				||(string.Compare(paramName,"texture",true)==0))
				{ return "ImageFileName"; }
			else if((string.Compare(paramName,"file",true)==0)
				||(string.Compare(paramName,"filename",true)==0))
				{ return "FileName"; }
			else if((string.Compare(paramName,"model",true)==0)
				||(string.Compare(paramName,"modelname",true)==0))
				{ return "Model"; }
			else if(string.Compare(paramName,"scene",true)==0)
				{ return "SceneFileName"; }
			else if(string.Compare(paramName,"tile",true)==0)
				{ return "Tile"; }
			return null;
		}

		/// <summary>
		/// Returns the icons for a default argument of parameter parx, or null when its type
		/// matches none of the handled cases. If casting the default value to a branch's type
		/// throws, the error is reported and that branch's built-in default is kept.
		/// </summary>
		public static Glyph[] GetDefaultIconValues(ICodeCompletionObject parx)
		{
			if(parx==null)
				throw new ArgumentNullException("parx");
			object someDefaultValue=null;
			ICodeCompletionObjectResolution typeResolution=null;
			ICodeCompletionAttributeSet attributeSet=parx.Attributes;
			if(attributeSet==null)
				throw new InvalidOperationException("attributeSet is null");
			// Only the first DefaultValueAttribute that has a Value property counts; any later
			// ones are ignored.
			foreach(ICodeCompletionAttribute attrib in attributeSet.GetAttributes(SystemComponentModelDefaultValueAttributeTypeName))
			{
				if(attrib.HasProperty("Value"))
				{
					someDefaultValue=attrib.GetValue("Value");
					break;
				}
			}
			// A string parameter named image with no LiteralTypeAttribute, for example, becomes a
			// string literal with subtype ImageFileName.
			string literalSubType=GetLiteralSubTypeFromAttributeSet(parx.Name,attributeSet);
			typeResolution=new Resolver(new ResolutionContext(parx.Parent)).ResolveTypeLiteral(parx.Type);
			// An unresolvable type is replaced by the empty resolution, so typeResolution is not
			// null in the branch tests below.
			if(typeResolution==null)
				typeResolution=DefaultResolutions.EmptyObjectResolution;
			// Guards the single retry. Once the default value's runtime type has been tried, a
			// second failure to match ends the loop.
			bool defaultValueTypeResolved=false;
			// Runs at most two passes: one with the declared type and, only if nothing matched and
			// a default value exists, one with that value's own type.
			while(true)
			{
				// Branches are tested in order and the first match returns. Built-in types are
				// resolved through the current language on every test.
				if(Utility.TypeEquals(LanguageManager.CurrentLanguage.BuiltinTypes.boolT.CodeCompletionResolve(),typeResolution))
				{
					// must be a bool
					bool boolValue=true;
					if(someDefaultValue!=null)
						try
						{
							// These casts are unboxing conversions, which need the exact boxed
							// type. A boxed int default on a bool parameter, for example, throws,
							// is reported, and leaves true.
							boolValue=(bool)someDefaultValue;
						}
						catch (ThreadAbortException)
						{
							throw;
						}
						catch (ThreadInterruptedException)
						{
							throw;
						}
						catch (XThreadAbortException)
						{
							throw;
						}
						catch (Exception exception)
						{
							ErrorReportingLogger.ReportNonfatalException(exception);		
						}
					return ExtendedGlyphUtility.ExpandAsConstant(boolValue);
				}
				else if(Utility.TypeEquals(LanguageManager.CurrentLanguage.BuiltinTypes.stringT.CodeCompletionResolve(),typeResolution))
				{
					// must be a string
					string stringValue="";
					// An empty string is used when no default is given, and the subtype, such as
					// FileName, is passed along to the literal.
					if(someDefaultValue!=null)
						try
						{
							stringValue=(string)someDefaultValue;
						}
						catch (ThreadAbortException)
						{
							throw;
						}
						catch (ThreadInterruptedException)
						{
							throw;
						}
						catch (XThreadAbortException)
						{
							throw;
						}
						catch (Exception exception)
						{
							ErrorReportingLogger.ReportNonfatalException(exception);		
						}

					return ExtendedGlyphUtility.ExpandAsStringLiteral(stringValue,literalSubType);
				}
				else if(Utility.TypeEquals(LanguageManager.CurrentLanguage.BuiltinTypes.decimalT.CodeCompletionResolve(),typeResolution)
					|| Utility.TypeEquals(LanguageManager.CurrentLanguage.BuiltinTypes.intT.CodeCompletionResolve(),typeResolution)
					|| Utility.TypeEquals(LanguageManager.CurrentLanguage.BuiltinTypes.longT.CodeCompletionResolve(),typeResolution)
					|| Utility.TypeEquals(LanguageManager.CurrentLanguage.BuiltinTypes.uintT.CodeCompletionResolve(),typeResolution))
				{
					// must be an integer
					Int32 intValue=0;
					// decimal, int, long and uint parameters all get an Int32 literal. Because
					// unboxing needs the exact type, a long default such as 5L fails the cast, is
					// reported, and leaves 0.
					if(someDefaultValue!=null)
						try
						{
							intValue=(Int32)someDefaultValue;
						}
						catch (ThreadAbortException)
						{
							throw;
						}
						catch (ThreadInterruptedException)
						{
							throw;
						}
						catch (XThreadAbortException)
						{
							throw;
						}
						catch (Exception exception)
						{
							ErrorReportingLogger.ReportNonfatalException(exception);		
						}
					return ExtendedGlyphUtility.ExpandAsIntegerLiteral(intValue,literalSubType);
				}
				else if(Utility.TypeEquals(LanguageManager.CurrentLanguage.BuiltinTypes.floatT.CodeCompletionResolve(),typeResolution))
				{
					// must be a float
					float floatValue=0;
					if(someDefaultValue!=null)
						try
						{
							floatValue=(float)someDefaultValue;
						}
						catch (ThreadAbortException)
						{
							throw;
						}
						catch (ThreadInterruptedException)
						{
							throw;
						}
						catch (XThreadAbortException)
						{
							throw;
						}
						catch (Exception exception)
						{
							ErrorReportingLogger.ReportNonfatalException(exception);		
						}
					return ExtendedGlyphUtility.ExpandAsSingleLiteral(floatValue,literalSubType);
				}
				else if(Utility.TypeEquals(LanguageManager.CurrentLanguage.BuiltinTypes.doubleT.CodeCompletionResolve(),typeResolution))
				{
					// must be a double
					double doubleValue=0;
					if(someDefaultValue!=null)
						try
						{
							doubleValue=(double)someDefaultValue;
						}
						catch (ThreadAbortException)
						{
							throw;
						}
						catch (ThreadInterruptedException)
						{
							throw;
						}
						catch (XThreadAbortException)
						{
							throw;
						}
						catch (Exception exception)
						{
							ErrorReportingLogger.ReportNonfatalException(exception);		
						}
					return ExtendedGlyphUtility.ExpandAsDoubleLiteral(doubleValue,literalSubType);
				}
				else if(Utility.TypeEquals(LanguageManager.CurrentLanguage.BuiltinTypes.charT.CodeCompletionResolve(),typeResolution))
				{
					// must be a char
					char charValue=' ';
					if(someDefaultValue!=null)
						try
						{
							charValue=(char)someDefaultValue;
						}
						catch (ThreadAbortException)
						{
							throw;
						}
						catch (ThreadInterruptedException)
						{
							throw;
						}
						catch (XThreadAbortException)
						{
							throw;
						}
						catch (Exception exception)
						{
							ErrorReportingLogger.ReportNonfatalException(exception);		
						}
					return ExtendedGlyphUtility.ExpandAsCharLiteral(charValue,literalSubType);
				}
				else if(resolutionMicrosoftDirectXDirect3DDrawTextFormat !=null  && typeResolution !=null  && Utility.TypeEquals(resolutionMicrosoftDirectXDirect3DDrawTextFormat , typeResolution))
				{
					// must be a DirectX.Direct3D.DrawTextFormat
					return new Glyph[1] {GlyphFactory.CreateInstance(new DrawTextFormatCommand()) };
				}
				else if(typeResolution !=null && Utility.TypeEquals(resolutionSystemDrawingStringFormat , typeResolution))
				{
					// must be a StringFormat
					return new Glyph[1] {GlyphFactory.CreateInstance(new DrawTextFormatCommand()) };
				}
				else if(typeResolution !=null && Utility.TypeEquals(resolutionSystemWindowsFormsKeys , typeResolution))
				{
					// must be a Keys
					return new Glyph[1] {GlyphFactory.CreateInstance(new VariableCallCommand(ConstantPrototypeManager.GetConstantPrototype("KeyboardA")))};
				}
				else if(typeResolution !=null && Utility.TypeEquals(resolutionSystemWindowsFormsMouseButtons , typeResolution))
				{
					// must be a MouseButtons
					return new Glyph[1] {GlyphFactory.CreateInstance(new VariableCallCommand(ConstantPrototypeManager.GetConstantPrototype("KeyboardMouseButtonsNone")))};
				}
				else if(typeResolution !=null && Utility.TypeEquals(resolutionSystemWindowsFormsCursor , typeResolution))
				{
					// must be a Cursor
					return new Glyph[1] {GlyphFactory.CreateInstance(new VariableCallCommand(ConstantPrototypeManager.GetConstantPrototype("CursorsArrow")))};
				}
				else if(typeResolution !=null && Utility.TypeEquals(resolutionSystemDrawingFontStyle , typeResolution))
				{
					// must be a FontStyle
					return new Glyph[1] {GlyphFactory.CreateInstance(new VariableCallCommand(ConstantPrototypeManager.GetConstantPrototype("FontStyleBold")))};
				}
				else if(typeResolution!=null && Utility.TypeEquals(resolutionSystemDrawingPoint , typeResolution))
				{
					// must be a Point
					return new Glyph[]
					{
						GlyphFactory.CreateInstance(new PointCommand()),
						GlyphFactory.CreateInstance(new RoundBracketCommand(IconDirection.Left)),
						GlyphFactory.CreateInstance(new LiteralCommand("0",LiteralType.Integer,LiteralType.Integer)),
						GlyphFactory.CreateInstance(new CommaCommand()),
						GlyphFactory.CreateInstance(new LiteralCommand("0",LiteralType.Integer,LiteralType.Integer)),
						GlyphFactory.CreateInstance(new RoundBracketCommand(IconDirection.Right))
					};
				}
				else if(typeResolution!=null && Utility.TypeEquals(resolutionMicrosoftDirectXVector3, typeResolution))
				{
					// must be a Vector3
					return new Glyph[]
					{
						GlyphFactory.CreateInstance(new Vector3Command()),
						GlyphFactory.CreateInstance(new RoundBracketCommand(IconDirection.Left)),
						GlyphFactory.CreateInstance(new LiteralCommand("0",LiteralType.Integer,LiteralType.Integer)),
						GlyphFactory.CreateInstance(new CommaCommand()),
						GlyphFactory.CreateInstance(new LiteralCommand("0",LiteralType.Integer,LiteralType.Integer)),
						GlyphFactory.CreateInstance(new CommaCommand()),
						GlyphFactory.CreateInstance(new LiteralCommand("0",LiteralType.Integer,LiteralType.Integer)),
						GlyphFactory.CreateInstance(new RoundBracketCommand(IconDirection.Right))
					};
				}

				else 	if(typeResolution !=null  && Utility.TypeEquals(resolutionSystemDrawingRectangle , typeResolution))
				{
					// must be a Rectangle
					return new Glyph[]
					{
						GlyphFactory.CreateInstance(new RectangleCommand()),
						GlyphFactory.CreateInstance(new RoundBracketCommand(IconDirection.Left)),
						GlyphFactory.CreateInstance(new LiteralCommand("0",LiteralType.Integer,LiteralType.Integer)),
						GlyphFactory.CreateInstance(new CommaCommand()),
						GlyphFactory.CreateInstance(new LiteralCommand("0",LiteralType.Integer,LiteralType.Integer)),
						GlyphFactory.CreateInstance(new CommaCommand()),
						GlyphFactory.CreateInstance(new LiteralCommand("0",LiteralType.Integer,LiteralType.Integer)),
						GlyphFactory.CreateInstance(new CommaCommand()),
						GlyphFactory.CreateInstance(new LiteralCommand("0",LiteralType.Integer,LiteralType.Integer)),
						GlyphFactory.CreateInstance(new RoundBracketCommand(IconDirection.Right))
					};
				}
				else if(Utility.TypeEquals(resolutionSystemDrawingColor , typeResolution))
				{
					// must be a Color
					Color colorValue=Color.White;	// standard
					// Parameter names back, backcolor and b, in any case, start from black instead
					// of white; a Color default still overrides either.
					if(parx.Name.ToLower()=="back" || parx.Name.ToLower()=="backcolor" || parx.Name.ToLower()=="b")
					{
						colorValue=Color.Black;
					}
					if(someDefaultValue!=null)
						try
						{
							colorValue=(Color)someDefaultValue;
						}
						catch (ThreadAbortException)
						{
							throw;
						}
						catch (ThreadInterruptedException)
						{
							throw;
						}
						catch (XThreadAbortException)
						{
							throw;
						}
						catch (Exception exception)
						{
							ErrorReportingLogger.ReportNonfatalException(exception);		
						}
					return new Glyph[1] {GlyphFactory.CreateInstance(new ColorCommand(colorValue))};
				}
				else if(Utility.TypeEquals(resolutionSystemDrawingFont , typeResolution))
				{
					// must be a Font
					Font fontValue=System.Windows.Forms.Control.DefaultFont;	// standard
					if(someDefaultValue!=null)
						try
						{
							fontValue=(Font)someDefaultValue;
						}
						catch (ThreadAbortException)
						{
							throw;
						}
						catch (ThreadInterruptedException)
						{
							throw;
						}
						catch (XThreadAbortException)
						{
							throw;
						}
						catch (Exception exception)
						{
							ErrorReportingLogger.ReportNonfatalException(exception);		
						}
					// Only the font's family name, size and style are carried into the icon.
					return new Glyph[1] {GlyphFactory.CreateInstance(new FontCommand(fontValue.FontFamily.Name,fontValue.Size,fontValue.Style))};
				}
				else if(Utility.TypeEquals(resolutionSystemDrawingImage , typeResolution)
					|| Utility.TypeEquals(resolutionSystemDrawingBitmap , typeResolution))
				{
					// must be an image or bitmap: use the "LoadImage" command
					return new Glyph[1] {GlyphFactory.CreateInstance(new LoadImageCommand())};
				}
				else if(Utility.TypeEquals(resolutionSystemDrawingPen , typeResolution))
				{
					// must be a Pen
					Pen penValue=Pens.White;	// standard
					if(someDefaultValue!=null)
						try
						{
							penValue=(Pen)someDefaultValue;
						}
						catch (ThreadAbortException)
						{
							throw;
						}
						catch (ThreadInterruptedException)
						{
							throw;
						}
						catch (XThreadAbortException)
						{
							throw;
						}
						catch (Exception exception)
						{
							ErrorReportingLogger.ReportNonfatalException(exception);		
						}
					// Only the pen's colour is passed to the icon.
					return new Glyph[1] {GlyphFactory.CreateInstance(new PenCommand(penValue.Color))};
				}
				else if(Utility.TypeEquals(resolutionSystemDrawingBrush , typeResolution)
					|| Utility.TypeEquals(resolutionSystemDrawingSolidBrush , typeResolution))
				{
					// must be a Brush
					SolidBrush brushValue=(SolidBrush)Brushes.White;	// standard
					if(someDefaultValue!=null)
						try
						{
							brushValue=(SolidBrush)someDefaultValue;
						}
						catch (ThreadAbortException)
						{
							throw;
						}
						catch (ThreadInterruptedException)
						{
							throw;
						}
						catch (XThreadAbortException)
						{
							throw;
						}
						catch (Exception exception)
						{
							ErrorReportingLogger.ReportNonfatalException(exception);		
						}
					// Brush and SolidBrush parameters both become a solid brush icon in the
					// default's colour. A default that is not a SolidBrush fails the cast, is
					// reported, and keeps white.
					return new Glyph[1] {GlyphFactory.CreateInstance(new SolidBrushCommand(brushValue.Color))};
				}
				else if(someDefaultValue!=null && !defaultValueTypeResolved)
				{
					// handle enums with reflection: resolve the type of the default value and try again
					defaultValueTypeResolved=true;
					// Reached only when no branch matched. The runtime type of the default value,
					// for example an enum, is turned into a type declaration and becomes
					// typeResolution for the second pass.
					Type infoOfDefaultValue=someDefaultValue.GetType();
					TypeDeclaration resultTypeDeclaration=TypeDeclaration.DemandTypeDeclaration(infoOfDefaultValue);
					if(resultTypeDeclaration!=null)
					{
						DefaultCodeCompletionObjectResolution defaultResolution=new DefaultCodeCompletionObjectResolution();
						// The declaration is wrapped with an empty substitution map, giving a
						// resolution that the branch tests can compare.
						defaultResolution.Add(resultTypeDeclaration.CodeCompletionObject,TypeSubstitutionMap.EmptyMap);
						typeResolution=defaultResolution;
						continue;
					}
				}
				// No match and no retry left, so the loop ends.
				break;
			}
			// A null result tells GetGlyphs to add no value icons for this parameter.
			return null;
		}

		/// <summary>
		/// Returns the Type of the first LiteralTypeAttribute that has one, otherwise the
		/// name-based guess, otherwise null. The cast expects the attribute's Type value to be a
		/// string.
		/// </summary>
		static string GetLiteralSubTypeFromAttributeSet(string paramName, ICodeCompletionAttributeSet attributeSet)
		{
			string literalSubType=null;
			foreach(ICodeCompletionAttribute attrib in attributeSet.GetAttributes(SGPXUtilityLiteralTypeAttributeTypeName))
			{
				if(attrib.HasProperty("Type"))
				{
					literalSubType=(string)attrib.GetValue("Type");
					break;
				}
			}
			if(literalSubType==null)
			{
				literalSubType=GetDefaultSubTypeFromParameterName(paramName);
			}
			return literalSubType;
		}

		/// <summary>
		/// Builds the icons for one argument in this order: an optional comment, an out or inout
		/// keyword, then the default value icons. When no default is found, the result holds only
		/// the comment and keyword icons and may be empty.
		/// </summary>
		Glyph[] GetGlyphs(ICodeCompletionObject parameter, bool comment)
		{
			FastArray<Glyph> g=new FastArray<Glyph>();

			// GENERATE COMMENT GLYPH if required
			if(comment)
			{
				// The comment text is the localized parameter name. GenerateGlyphs compares
				// existing comments against this same text when deciding whether to keep them.
				Glyph commentGlyph=GlyphFactory.CreateInstance(new TextCommentCommand(MELMEREN.SourceCode.Localization.Localization.GetLocalizedParameterName(parameter.Name)));
				g.Add(commentGlyph);
			}

			// handle ref/out/inout specifiers
			CodeCompletionAdditionals extensions=parameter.Additionals & CodeCompletionAdditionals.SpecialParameterSpecifierMask;
			// The additionals are masked to the parameter specifier bits and compared exactly, so
			// at most one of the two keywords is added.
			if(extensions==CodeCompletionAdditionals.OutParameter)
			{
				g.Add(GlyphFactory.CreateInstance(new OutKeywordCommand()));
			}
			if(extensions==CodeCompletionAdditionals.RefParameter)
			{
				g.Add(GlyphFactory.CreateInstance(new InOutKeywordCommand()));
			}

			Glyph[] valueGlyphs=GetDefaultIconValues(parameter);
			if(valueGlyphs!=null && valueGlyphs.Length>0)
				g.AddRange(valueGlyphs);
			return g.ToArray();
		}

		/// <summary>
		/// Removes the glyphs of the given commands from the editor. The leading command is removed
		/// only when it is a comma, so an opening bracket passed in stays. Commands that map to no
		/// glyph are skipped.
		/// </summary>
		void RemoveCommands(IconCommand[] commands, IconCommand leadingComma)
		{
			BaltieEditorControl bec=BaltieEditorControl;
			if(leadingComma is CommaCommand)
			{
				Glyph leadingCommaGlyph=bec.CommandToGlyph(leadingComma);
				if(leadingCommaGlyph!=null)
					leadingCommaGlyph.Remove();
			}
			for(int i=0;i<commands.Length;i++)
			{
				Glyph paramGlyph=bec.CommandToGlyph(commands[i]);
				if(paramGlyph!=null)
					paramGlyph.Remove();
			}
		}

		/// <summary>
		/// Builds a fresh argument list for the current member without touching the editor. Two
		/// parameters, for example, give "(", the icons of the first, a comma, the icons of the
		/// second, and ")". A member with no formal parameters, or no current member, yields an
		/// empty array rather than empty brackets.
		/// </summary>
		public Glyph[] CreateGlyphs(bool generateComments)
		{
			FastArray<Glyph> gs=new FastArray<Glyph>();
			ICodeCompletionObject obj=HelpProvider.CurrentCCObject;
			if(obj!=null)
			{
				if(Utility.IsFormalParametrized(obj.Classification))
				{
					ICodeCompletionParameters pars=obj.FormalParameters;
					int iFeldIndex=pars.Count;
					for(int i=0;i<iFeldIndex;i++)
					{
						if(i==0)
							gs.Add(GlyphFactory.CreateInstance(new RoundBracketCommand(IconDirection.Left)));
						else
							gs.Add(GlyphFactory.CreateInstance(new CommaCommand()));

						gs.AddRange(GetGlyphs(pars[i],generateComments));
					}
					// The closing bracket is added only when the opening one was, that is, when
					// there is at least one parameter.
					if(iFeldIndex>0)
						gs.Add(GlyphFactory.CreateInstance(new RoundBracketCommand(IconDirection.Right)));
				}
			}
			return gs.ToArray();
		}

		/// <summary>
		/// Edits the icons after glyph in place so they match the current member's formal
		/// parameters. Existing arguments from the provider's Expressions are walked alongside the
		/// formal parameters: fitting ones are kept and their comment set or removed, mismatched
		/// ones are replaced by default icons, surplus ones are removed with their commas, and
		/// missing ones are appended. All edits happen between BeginUpdate and EndUpdate and inside
		/// one undo operation.
		/// </summary>
		public void GenerateGlyphs(bool generateComments)
		{
			if(glyph==null)
				throw new ArgumentNullException("glyph");
			ICodeCompletionObject obj=HelpProvider.CurrentCCObject;
			if(obj!=null)
			{
				BaltieEditorControl bec=this.glyph.Editor;
				// These checks run before BeginUpdate, so returning here leaves no update or undo
				// operation open.
				if(glyph==null || glyph.Editor==null)
					return;
				if(glyph.IconCommand==null || glyph.IconCommand.IconCode==null)
					return;
				IconCommandExpression expr=this.HelpProvider.Expressions;
				// The finally block below pairs these three calls, so even the early return on a
				// negative index closes the undo operation and the update.
				bec.BeginUpdate();
				bec.ResetSelection();
				bec.UndoRedoEngine.BeginUndoRedoOperation();
				try
				{
					if(Utility.IsFormalParametrized(obj.Classification))
					{
						ICodeCompletionParameters pars=obj.FormalParameters;
						// A negative index stops the edit before anything changes; the finally
						// block still runs.
						int insertionPos=this.glyph.Index;
						if(insertionPos<0)
							return;
						int exprParamCount=expr.Expressions.Count;
						int formalParamCount=pars.Count;
						// The bound is the larger of the two counts, so every formal parameter and
						// every existing argument is visited once. With 3 formal and 1 existing,
						// for example, i runs 0..2: index 0 is kept or replaced, and indexes 1 and
						// 2 are inserted.
						int maxCommonParamCount=Math.Max(formalParamCount,exprParamCount);
						IconCommand previousCommand=null;
						GlyphCollection currentGlyphCollection=this.glyph.GlyphCollection;
						Glyph currentGlyph=this.glyph;
						// insertionPos is an index into currentGlyphCollection. It starts just
						// after glyph, moves forward with each insert, and jumps past each kept
						// argument.
						insertionPos+=1;	// to get area AFTER glyph

						// if no params given: insert brackets...
						if(exprParamCount==0 && formalParamCount!=0 && (expr.Region.HasCommands==false || DefaultCommandVisitor.Instance.IsOpenRoundBracketCommand(expr.Region.StartCommand)==false) )
							currentGlyphCollection.Insert(insertionPos++,new RoundBracketCommand(IconDirection.Left));

						// align existing and formal parameters
						for(int i=0;i<maxCommonParamCount;i++)
						{
							// Both an argument and a formal parameter exist at i. The argument is
							// kept if IsSameType accepts it and replaced otherwise.
							if(i<exprParamCount && i<formalParamCount)
							{
								// modify existing icons, check types
								ICodeCompletionObject formalParameter=pars[i];
								if(IsSameType(expr,i,formalParameter))
								{
									// same type: update comment,
									IconCommandExpression paramExp=expr.Expressions[i];
									IconCommandParameterExpression pc=paramExp as IconCommandParameterExpression;
									// With comments on, an argument that already has a comment
									// gets the localized name, and one without gets a new comment
									// inserted before its first command. With comments off, any
									// existing comment is removed.
									if(generateComments)
									{
										if(pc!=null && pc.Comment!=null)
										{
											string localizedName=MELMEREN.SourceCode.Localization.Localization.GetLocalizedParameterName(formalParameter.Name);
											// Matching text needs no change, so no undo entry is
											// made; the position still moves past the argument
											// before the next i.
											if(pc.Comment.Text.Value==localizedName)
											{
												// name is already correct: only move past the argument
												previousCommand=expr.Expressions[i].Region.EndCommand;
												currentGlyph=bec.CommandToGlyph(previousCommand);
												insertionPos=currentGlyph.Index+1;
												continue;
											}
											else
											{
												// set new comment: change comment text
												bec.UndoRedoEngine.AddCommand(new ValueChangeCommand(bec.UndoRedoEngine.CommandManager,null,pc.Comment.Text,pc.Comment.Text.Value,localizedName));
												// Set after its undo entry has recorded the old and
												// new text, so undo restores the previous name.
												pc.Comment.Text.Value=localizedName;
											}
										}
										else
										{
											// insert new comment, create new glyph, insert it before parameter position
											previousCommand=expr.Expressions[i].Region.StartCommand;
											currentGlyph=bec.CommandToGlyph(previousCommand);
											// Inserting at the first command's own index puts the
											// comment directly in front of the argument, in
											// whichever collection holds it.
											currentGlyph.GlyphCollection.Insert(currentGlyph.Index,new TextCommentCommand(MELMEREN.SourceCode.Localization.Localization.GetLocalizedParameterName(formalParameter.Name)));
											// done
										}
									}
									else
									{
										// remove comment
										if(pc!=null && pc.Comment!=null)
										{
											Glyph commentGlyph=bec.CommandToGlyph(pc.Comment);
											if(commentGlyph!=null)
												commentGlyph.Remove();
										}
									}

									// insert new icons after last known command
									previousCommand=expr.Expressions[i].Region.EndCommand;
									// Reached for every kept argument except one whose comment was
									// already right. Later inserts go after the argument's last
									// command.
									currentGlyph=bec.CommandToGlyph(previousCommand);
									insertionPos=currentGlyph.Index+1;
								}
								else
								{
									// not the same: there are old params from supersignature: REMOVE OLD PARAM
									previousCommand=expr.Expressions[i].Region.StartCommand;
									// The old argument's first command marks where the replacement
									// goes. Its commands are removed, but its leading comma is
									// not, so the separator stays.
									if(previousCommand!=null)
									{
										currentGlyph=bec.CommandToGlyph(previousCommand);
										currentGlyphCollection=currentGlyph.GlyphCollection;
										insertionPos=currentGlyph.Index;
										RemoveCommands(expr.Expressions[i].Region.Commands,null);
									}
									else
									{
										// An argument with no start command is anchored after its
										// leading command, for example the comma or bracket before
										// it.
										previousCommand=expr.Expressions[i].Region.LeadingCommand;
										if(previousCommand!=null)
										{
											currentGlyph=bec.CommandToGlyph(previousCommand);
											currentGlyphCollection=currentGlyph.GlyphCollection;
											insertionPos=currentGlyph.Index+1;
										}
										else
											insertionPos++;		// we have nothing to hook - insert after glyph
									}
									// The replacement icons fill the vacated slot, and the
									// position moves past them so the next argument follows.
									Glyph[] additionalGlyphs=GetGlyphs(formalParameter,generateComments);
									currentGlyphCollection.InsertRange(insertionPos,additionalGlyphs);
									insertionPos+=additionalGlyphs.Length;		// position after last param
								}
							}
							else if(i<exprParamCount && i>=formalParamCount)
							{
								// remove old icons
								RemoveCommands(expr.Expressions[i].Region.Commands,expr.Expressions[i].Region.LeadingCommand);
							}
							else if(i>=exprParamCount && i<formalParamCount)
							{
								// insert new icon
								ICodeCompletionObject parV=pars[i];
								// Missing argument: a comma goes before it unless it is the first,
								// then its default icons follow.
								Glyph[] addGlyphs=GetGlyphs(parV,generateComments);
								if(i!=0)
									currentGlyphCollection.Insert(insertionPos++,new CommaCommand());
								currentGlyphCollection.InsertRange(insertionPos,addGlyphs);
								insertionPos+=addGlyphs.Length;		// position after last param
							}
						}
						// if no params given: insert brackets...
						if(exprParamCount==0 && formalParamCount!=0 && (expr.Region.HasCommands==false || DefaultCommandVisitor.Instance.IsCloseRoundBracketCommand(expr.Region.EndCommand)==false) )
							currentGlyphCollection.Insert(insertionPos++,new RoundBracketCommand(IconDirection.Right));
						// An extendable icon takes the bracketed arguments as its own in its
						// extended form only (as BaltieConjureGlyph.SetModel makes it).
						IExtendableCommand extendable=glyph.IconCommand as IExtendableCommand;
						// Switches only when the icon is not already extended, recording false to
						// true for undo before the value changes.
						if(formalParamCount!=0 && extendable!=null && !extendable.IsExtended.Value)
						{
							bec.UndoRedoEngine.AddCommand(new ValueChangeCommand(bec.UndoRedoEngine.CommandManager,null,extendable.IsExtended,false,true));
							extendable.IsExtended.Value=true;
						}
					}
					else
					{
						// remove params, if there are any parameters we have to remove
						RemoveCommands(expr.Region.Commands,null);
						// A property takes no brackets: an extended icon is its own value again.
						IExtendableCommand extendable=glyph.IconCommand as IExtendableCommand;
						// Switches back only when the icon is currently extended, recording true
						// to false for undo before setting the value.
						if(extendable!=null && extendable.IsExtended.Value)
						{
							bec.UndoRedoEngine.AddCommand(new ValueChangeCommand(bec.UndoRedoEngine.CommandManager,null,extendable.IsExtended,true,false));
							extendable.IsExtended.Value=false;
						}
					}
				}
				finally
				{
					// Runs on every exit from the try, including the early return and exceptions,
					// and ends the undo operation before the update.
					bec.UndoRedoEngine.EndUndoRedoOperation();
					bec.EndUpdate();
				}
			}
		}

		/// <summary>
		/// Decides whether existing argument i still fits formalPar. If the first non-whitespace
		/// command is a literal, its subtype must equal the parameter's expected subtype, with null
		/// and empty counted as equal, so a FileName literal no longer fits a parameter without a
		/// subtype. The argument's region type must then be a subclass of the parameter type. An
		/// argument with no commands never fits, so its slot is refilled with defaults.
		/// </summary>
		static bool IsSameType(IconCommandExpression expr, int i, ICodeCompletionObject formalPar)
		{
			if(expr.Expressions[i].Region.HasCommands)
			{
				IconCommand[] paramCommands=expr.Expressions[i].Region.Commands;
				foreach(IconCommand cmd in paramCommands)
				{ 
					if(cmd is WhitespaceCommand)
						continue;

					LiteralCommand lit=cmd as LiteralCommand;
					// A non-literal first command skips the subtype test and leaves only the type
					// check.
					if(lit==null)
						break;

					string currentSubType=lit.SubType.Value;

					// NOTE: special case: null instead of empty string handled as same type.
					string defaultSubType=GetLiteralSubTypeFromAttributeSet(formalPar.Name,formalPar.Attributes);
					// Compared only when either side is non-empty. For example null against ""
					// passes, while "FileName" against null fails.
					if((!String.IsNullOrEmpty(defaultSubType)) || (!String.IsNullOrEmpty(currentSubType)))
					{
						if(currentSubType!=defaultSubType)	
							return false;
					}
					// Only the first non-whitespace command is examined.
					break;
				}
			}
			if(expr.Expressions[i].Region.HasCommands)
			{
				// The type check resolves formalPar.Type in the context of the parameter's parent.
				return expr.Expressions[i].Region.IsRegionTypeSubclassOfType(formalPar.Type,new ResolutionContext(formalPar.Parent));
			}
			return false;
		}
	}
}
