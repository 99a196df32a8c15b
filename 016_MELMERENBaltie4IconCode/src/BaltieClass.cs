/*
 * Models an IconCode class whose form and drawing-area settings live in a BaltieClassProperties
 * collection, and turns those settings into C# statements when the instance initializer is
 * generated. GenerateInitializeInstance first lets the base class write its own output. It then
 * always writes a window title, and writes one assignment for each other setting only when its
 * value differs from the default stored with it. The title comes from the AssemblyName property of
 * the project found by walking up the owner chain from the method. TemplateCategory decides
 * whether colors go to BaltieArea ("2D") or to the 3D panel.
 */
using System;
using System.CodeDom;
using System.Globalization;
using System.Windows.Forms;
using MELMEREN.CodeCompletion;
using MELMEREN.Parser;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.Languages;
using MELMEREN.SourceCode.Project;
using MELMEREN.SourceCode.UserData;
using MELMEREN.Tools;
using MELMEREN.Localization;
using DrawingPoint = System.Drawing.Point;
using DrawingSize = System.Drawing.Size;
using DrawingColor = System.Drawing.Color;
using Property = MELMEREN.SourceCode.Project.Property;

namespace MELMEREN.Baltie4.IconCode
{
    /// <summary>
    /// Represents an IconCode Class.
    /// </summary>
    [XMLElement(9, "properties", "Properties", Optional=true)]
    public class BaltieClass : IconCodeClass
    {
        #region Fields

        // The class properties
        protected BaltieClassProperties properties;

        /// <summary>
        /// Localized application name, read once when the type is initialized.
        /// BaltieClassProperties builds the default FormText from it as "%app - " plus this name,
        /// and the title branch in GenerateInitializeInstance builds the same shape, so the two
        /// must keep the same pattern.
        /// </summary>
        internal static readonly string baltie4Net = LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.BaltieClass.AppName");

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new preset IconCode Class.
        /// </summary>
        /// <param name="owner">The owner of the class.</param>
        /// <param name="name">The name of the class.</param>
        /// <param name="clsType">The type of the class.</param>
        /// <param name="access">The member access to the class.</param>
        /// <param name="hidingAllowed">Wether or not this member can hide another member.</param>
        /// <param name="baseType">The base type of this class.</param>
        /// <param name="inheritance">The inheritance of the class.</param>
        public BaltieClass(LanguageEntity owner, string name, ClassStereotype clsType, MemberAccess access, bool hidingAllowed, ITypeReference baseType, ClassInheritance inheritance)
            : this(owner, "Baltie 3D Application", name, clsType, access, hidingAllowed, baseType, inheritance)
        {
        }

        /// <summary>
        /// Creates a new IconCode Class based on a template.
        /// </summary>
        /// <param name="owner">The parent of the class.</param>
        /// <param name="template">The name of the template to use, this is case-sensitive.</param>
        /// <param name="name">The name of the class.</param>
        /// <param name="clsType">The type of the class.</param>
        /// <param name="access">The member access to the class.</param>
        /// <param name="hidingAllowed">Wether or not this member can hide another member.</param>
        /// <param name="baseType">The base type of this class.</param>
        /// <param name="inheritance">The inheritance of the class.</param>
        public BaltieClass(LanguageEntity owner, string template, string name, ClassStereotype clsType, MemberAccess access, bool hidingAllowed, ITypeReference baseType, ClassInheritance inheritance)
            : base(owner, template, name, clsType, access, hidingAllowed, baseType, inheritance)
        {
            // Runs after the base constructor, so every class built from a template gets its own
            // settings collection with all defaults, owned by this class.
            properties = new BaltieClassProperties(this);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BaltieClass"/> class.
        /// </summary>
        /// <param name="info">The XML load info required to load 
        /// the <see cref="BaltieClass"/> class.</param>
        protected BaltieClass(XmlLoaderInfo info)
            : base(info)
        {
            // The XML load path also starts from a full default collection; the class-level
            // XMLElement attribute marks the properties element as optional.
            properties = new BaltieClassProperties(this);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the class's <see cref="BaltieClassProperties"/>.
        /// </summary>
        /// <value>The properties of this class.</value>
        public BaltieClassProperties BaltieClassProperties
        {
            get
            {
                return properties;
            }
        }

        #endregion

        #region Overidden methods

        /// <summary>
        /// Delegates entirely to the base generation and adds nothing.
        /// </summary>
        public override void PerformGeneration(IContainerGenerator containerGenerator, GeneratorWriter writer, IGenerator generator, ParserErrorHandler parserErrorHandler)
        {
            base.PerformGeneration(containerGenerator, writer, generator, parserErrorHandler);
        }

        /// <summary>
        /// Registers a user image override for the name "MainAnimationThread" before the base class
        /// sets up its own overrides.
        /// </summary>
        protected override void InitializeNameOverrides()
        {
            UserImageOverrides.Add(new UserImageOverride(null, "MainAnimationThread", "116", "117"));

            base.InitializeNameOverrides();
        }

        /// <summary>
        /// Each setting below casts Property.Value and DefaultValue to the type
        /// BaltieClassProperties stored for it, so changing a stored type there without changing
        /// the cast here throws InvalidCastException during generation.
        /// </summary>
        protected override void GenerateInitializeInstance(IMethod method, GeneratorWriter writer)
        {
            base.GenerateInitializeInstance(method, writer);
            // get the programmer's application name:
            string appName = string.Empty;
            IChangeNotifier n = method;
            while (n != null)
            {
                // Stops at the first Project up the chain and never looks further, even when that
                // project gives no usable name.
                MELMEREN.SourceCode.Project.Project p = n as MELMEREN.SourceCode.Project.Project;
                if (p != null)
                {
                    Property prodName = p.Properties["AssemblyName"];
                    if (prodName == null)
                        break;
                    if (!(prodName.Value is string))
                        break;
                    appName = (string)prodName.Value;
                    break;
                }

                n = n.Owner;
            }

            Property property = properties["FormText"];
            ILanguageFormatter formatter = LanguageManager.CurrentLanguage.CreateFormatter();
            // An untouched title is rebuilt here rather than copied, so an empty appName gives the
            // bare application name instead of a leading " - ". For AssemblyName "Maze" the
            // formatted string is "Maze - " plus the localized name.
            if (((string)property.DefaultValue) == (string)property.Value)
            {
                writer.WriteLine(appName.Length > 0 ? "this.Text = " + formatter.FormatValue(string.Format(CultureInfo.InvariantCulture, "{0} - " + baltie4Net, appName))+";" : "this.Text = \"" + baltie4Net + "\";");
            }
            else
            {
                // A custom title may contain "%app", which is replaced by the assembly name: "%app
                // v2" with AssemblyName "Maze" becomes "Maze v2". With no project name the token
                // is removed.
                string strText = (string)property.Value;
                writer.WriteLine("this.Text = " + formatter.FormatValue(strText.Replace("%app",appName)) + ";");    
            }

            // The properties are spelled MaximalizeBox and MinimalizeBox but map to the form's
            // MaximizeBox and MinimizeBox. Both default to true, so only false produces a line.
            property = properties["MaximalizeBox"];
            if((bool)property.Value != (bool)property.DefaultValue)
                writer.WriteLine("this.MaximizeBox = " + formatter.FormatValue((bool)property.Value) + ";");

            property = properties["MinimalizeBox"];
            if( (bool)property.Value != (bool)property.DefaultValue )
                writer.WriteLine("this.MinimizeBox = " + formatter.FormatValue((bool)property.Value) + ";");

            property = properties["ControlBox"];
            if( (bool)property.Value != (bool)property.DefaultValue )
                writer.WriteLine("this.ControlBox = " + formatter.FormatValue((bool)property.Value) + ";");

            // Full-screen start is set on Panel, not on the form.
            property = properties["StartInFullScreen"];
            if ((bool)property.Value != (bool)property.DefaultValue)
                writer.WriteLine("this.Panel.FullScreen = " + formatter.FormatValue((bool)property.Value) + ";");

            // The enum is written as a fully qualified literal. A value outside the listed members
            // throws ArgumentOutOfRangeException and stops generation.
            property = properties["FormBorderStyle"];
            if ((FormBorderStyle)property.Value != (FormBorderStyle)property.DefaultValue)
            {
                switch ((FormBorderStyle)property.Value)
                {
                    case FormBorderStyle.Fixed3D:
                        writer.WriteLine("this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;");
                        break;
                    case FormBorderStyle.FixedDialog:
                        writer.WriteLine("this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;");
                        break;
                    case FormBorderStyle.FixedSingle:
                        writer.WriteLine("this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;");
                        break;
                    case FormBorderStyle.FixedToolWindow:
                        writer.WriteLine("this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;");
                        break;
                    case FormBorderStyle.None:
                        writer.WriteLine("this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;");
                        break;
                    case FormBorderStyle.Sizable:
                        writer.WriteLine("this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;");
                        break;
                    case FormBorderStyle.SizableToolWindow:
                        writer.WriteLine("this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;");
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            property = properties["WindowState"];
            // The default is Normal, so with the current defaults only Maximized or Minimized
            // reach this switch.
            if ((FormWindowState)property.Value != (FormWindowState)property.DefaultValue)
            {
                switch ((FormWindowState)property.Value)
                {
                    case FormWindowState.Maximized:
                        writer.WriteLine("this.WindowState = System.Windows.Forms.FormWindowState.Maximized;");
                        break;
                    case FormWindowState.Minimized:
                        writer.WriteLine("this.WindowState = System.Windows.Forms.FormWindowState.Minimized;");
                        break;
                    case FormWindowState.Normal:
                        writer.WriteLine("this.WindowState = System.Windows.Forms.FormWindowState.Normal;");
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            property = properties["StartPosition"];
            // The default is WindowsDefaultLocation. Under Windows Forms a non-zero Location is
            // honored only when Manual is chosen here.
            if ((FormStartPosition)property.Value != (FormStartPosition)property.DefaultValue)
            {
                switch ((FormStartPosition)property.Value)
                {
                    case FormStartPosition.CenterParent:
                        writer.WriteLine("this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;");
                        break;
                    case FormStartPosition.CenterScreen:
                        writer.WriteLine("this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;");
                        break;
                    case FormStartPosition.Manual:
                        writer.WriteLine("this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;");
                        break;
                    case FormStartPosition.WindowsDefaultBounds:
                        writer.WriteLine("this.StartPosition = System.Windows.Forms.FormStartPosition.WindowsDefaultBounds;");
                        break;
                    case FormStartPosition.WindowsDefaultLocation:
                        writer.WriteLine("this.StartPosition = System.Windows.Forms.FormStartPosition.WindowsDefaultLocation;");
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            property = properties["InitialSize"];
            // InitialSize is emitted as ClientSize, the inner area of the form. Against the 0x0
            // default, 640x480 yields a new Size built from 640 and 480, each passed through the
            // formatter.
            if ((DrawingSize)property.Value != (DrawingSize)property.DefaultValue)
            {
                writer.WriteLine("this.ClientSize = new System.Drawing.Size(" + formatter.FormatValue(((DrawingSize)property.Value).Width) +
                    "," + formatter.FormatValue(((DrawingSize)property.Value).Height) + ");");
            }

            property = properties["MaximumSize"];
            if ((DrawingSize)property.Value != (DrawingSize)property.DefaultValue)
            {
                writer.WriteLine("this.MaximumSize = new System.Drawing.Size(" + formatter.FormatValue(((DrawingSize)property.Value).Width) +
                    "," + formatter.FormatValue(((DrawingSize)property.Value).Height) + ");");
            }

            property = properties["MinimumSize"];
            if ((DrawingSize)property.Value != (DrawingSize)property.DefaultValue)
            {
                writer.WriteLine("this.MinimumSize = new System.Drawing.Size(" + formatter.FormatValue(((DrawingSize)property.Value).Width) +
                    "," + formatter.FormatValue(((DrawingSize)property.Value).Height) + ");");
            }

            property = properties["Location"];
            if ((DrawingPoint)property.Value != (DrawingPoint)property.DefaultValue)
            {
                writer.WriteLine("this.Location = new System.Drawing.Point(" + formatter.FormatValue(((DrawingPoint)property.Value).X) +
                    "," + formatter.FormatValue(((DrawingPoint)property.Value).Y) + ");");
            }

            // This is an exact double comparison against the 1.0 default, so any other stored
            // value, even one very close to 1.0, is emitted.
            property = properties["Opacity"];
            if ((double)property.Value != (double)property.DefaultValue)
                writer.WriteLine("this.Opacity = " + formatter.FormatValue((double)property.Value) + ";");

            property = properties["BackColor"];
            // System.Drawing.Color equality also compares whether a color is a named known color.
            // A color built from the same ARGB as Black still differs from the default and is
            // emitted.
            if ((DrawingColor)property.Value != (DrawingColor)property.DefaultValue)
            {
				writer.WriteLine("this.BackColor = " + IconCodeParser.FormatColor((DrawingColor)property.Value) + ";");
                // The form's color is always set. Templates in category "2D" also color
                // BaltieArea, and all others color Panel.Viewport.
                if (TemplateCategory == "2D")
                    writer.WriteLine("this.BaltieArea.BackColor = " + IconCodeParser.FormatColor((DrawingColor)property.Value) + ";");
                else
					writer.WriteLine("this.Panel.Viewport.BackColor = " + IconCodeParser.FormatColor((DrawingColor)property.Value) + ";");
            }

            property = properties["ForeColor"];
            if ((DrawingColor)property.Value != (DrawingColor)property.DefaultValue)
            {
				writer.WriteLine("this.ForeColor = " + IconCodeParser.FormatColor((DrawingColor)property.Value) + ";");
				// In 2D the fore color goes to BaltieArea. Otherwise it becomes the default color
				// of Panel.TextArea2D.
				if (TemplateCategory == "2D")
					writer.WriteLine("this.BaltieArea.ForeColor = " + IconCodeParser.FormatColor((DrawingColor)property.Value) + ";");
				else
					writer.WriteLine("this.Panel.TextArea2D.DefaultColor = " + IconCodeParser.FormatColor((DrawingColor)property.Value) + ";");
            }

            // Field counts default to 15 by 10 and are written to BaltieArea whatever the template
            // category.
            property = properties["FieldCountX"];
            if((int)property.Value != (int)property.DefaultValue)
                writer.WriteLine("this.BaltieArea.FieldCountX = " + formatter.FormatValue((int)property.Value)+";");

            property = properties["FieldCountY"];
            if ((int)property.Value != (int)property.DefaultValue)
                writer.WriteLine("this.BaltieArea.FieldCountY = " + formatter.FormatValue((int)property.Value)+";");

            // These three flags default to true, so a line appears only when one is set to false.
            property = properties["AreaAutoScale"];
            if ((bool)property.Value != (bool)property.DefaultValue)
                writer.WriteLine("this.AreaAutoScale = " + formatter.FormatValue((bool)property.Value) + ";");

            property = properties["SaveFormPosition"];
            if ((bool)property.Value != (bool)property.DefaultValue)
                writer.WriteLine("this.SaveFormPosition = " + formatter.FormatValue((bool)property.Value) + ";");

            property = properties["AreaFreeScale"];
            if ((bool)property.Value != (bool)property.DefaultValue)
                writer.WriteLine("this.AreaFreeScale = " + formatter.FormatValue((bool)property.Value) + ";");
        }

        /// <summary>
        /// Delegates to the base body generation unchanged.
        /// </summary>
        public override void PerformGeneratedBodyGeneration(IMethod method, IContainerGenerator containerGenerator, GeneratorWriter writer, ICode graph, ParserErrorHandler parserErrorHandler)
        {
            base.PerformGeneratedBodyGeneration(method, containerGenerator, writer, graph, parserErrorHandler);
        }
        
        #endregion
    }
}
