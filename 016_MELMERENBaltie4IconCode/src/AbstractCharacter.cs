/*
 * Defines the shared state and behaviour of every character that icon code can refer to. Each
 * character owns a name and a readable name as StringValue objects, and its colours come from a
 * static palette table. The palette is chosen by the character's position in the
 * CharacterCollection it is attached to, and it is recomputed in the main constructor and again
 * whenever SetCharacters attaches a collection. An occurrence count changes only through
 * UpdateOccurence, which raises AddFirst when the count leaves zero and RemoveLast when it returns
 * to zero. Subclasses supply readable-name formatting, type literals and the C# snippets used to
 * declare and initialise the character.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;
using MELMEREN.Localization;
using MELMEREN.SourceCode.UserData;
using DataObject = MELMEREN.SourceCode.UserData.DataObject;
using MELMEREN.CSharpParser;
using MELMEREN.SourceCode;
using MELMEREN.CodeCompletion;

namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// Signature of the AddFirst and RemoveLast handlers; the arguments carry the new occurrence
	/// count and the command that caused the change.
	/// </summary>
	public delegate void CharacterOccurenceChangedEventHandler(object sender, CharacterOccurenceChangedEventArgs e);

	/// <summary>
	/// The XML attributes pair the serialized names readableName and name with the ReadableName and
	/// Name properties, both defaulting to an empty string.
	/// </summary>
	[Serializable]
	[XMLAttribute("readableName", "ReadableName", Default = "")]
	[XMLAttribute("name", "Name", Default = "")]
	public abstract class AbstractCharacter : DataObject, ICloneable
	{
		#region Fields and static fields
		protected StringValue name;
		protected StringValue readableName;

		/// <summary>
		/// One row per palette, each holding four colours in the order body, dark, light and stars,
		/// as SetUpColors reads them.
		/// </summary>
		private static Color[][] colors;
		
		private Color color1, color2, color3, color4;
		/// <summary>
		/// The collection this character belongs to; it is null until SetCharacters is called, and
		/// Index and the palette choice depend on it.
		/// </summary>
		private CharacterCollection characters;
		/// <summary>
		/// Occurrence count; UpdateOccurence rejects negative values, so it never goes below zero.
		/// </summary>
		private int occurrence;
		#endregion Fields and static fields
		#region Events
		public event CharacterOccurenceChangedEventHandler AddFirst;
		public event CharacterOccurenceChangedEventHandler RemoveLast;
		#endregion Events
		#region Constructor
		protected AbstractCharacter(XmlLoaderInfo info) : base(info) { }

		/// <summary>
		/// This is not a real constructor for AbstractCharacter,
		/// because AbstractCharacter is an abstract class.
		/// 
		/// However, it is the constructor that is used by every other
		/// class that extends AbstractCharacter.
		/// </summary>
		public AbstractCharacter(DataObject entity, string name, string readableName) : base(entity) {
			this.name = new StringValue(this, name);
			this.readableName = new StringValue(this, readableName);

			SetUpColors();
		}
		#endregion Constructor

		#region Properties
		public static Color[][] Colors {
			get { return colors; }
		}

		/// <summary>
		/// Clamps a missing index (-1) to palette 0 and wraps larger ones with modulo. With the 11
		/// rows built in the static constructor, index 3 takes row 3 and index 12 takes row 12 % 11
		/// = 1. Each assignment goes through a property setter, so a change notification is raised
		/// for every colour that actually differs.
		/// </summary>
		protected virtual void SetUpColors() {
			int index = Index;
			if (index < 0)
				index = 0;
			index = index % colors.Length;
			ColorBody = colors[index][0];
			ColorDark = colors[index][1];
			ColorLight = colors[index][2];
			ColorStars = colors[index][3];
		}

		/// <summary>
		/// Builds 11 palettes, so indexes 0 to 10 map directly and index 11 wraps back to 0. Only
		/// row 10 is fully transparent.
		/// </summary>
		static AbstractCharacter() {
			colors = new Color[][]{
			                              	new Color[] {Color.FromArgb(255, 136, 88, 192), Color.FromArgb(255, 0, 0, 170), Color.FromArgb(255, 0, 0, 255), Color.FromArgb(255, 255, 255, 0)}, 
			                              	new Color[] {Color.FromArgb(255, 255, 36, 0), Color.FromArgb(255, 218, 0, 0), Color.FromArgb(255, 170, 0, 0), Color.FromArgb(255, 255, 255, 0)}, 
			                              	new Color[] {Color.FromArgb(255, 255, 255, 0), Color.FromArgb(255, 255, 218, 85), Color.FromArgb(255, 255, 218, 0), Color.FromArgb(255, 255, 0, 0)}, 
			                              	new Color[] {Color.FromArgb(255, 0, 170, 0), Color.FromArgb(255, 0, 109, 0), Color.FromArgb(255, 0, 36, 0), Color.FromArgb(255, 255, 255, 0)}, 
			                              	new Color[] {Color.FromArgb(255, 145, 36, 0), Color.FromArgb(255, 109, 36, 0), Color.FromArgb(255, 72, 36, 0), Color.FromArgb(255, 255, 255, 0)}, 
			                              	new Color[] {Color.FromArgb(255, 255, 255, 255), Color.FromArgb(255, 145, 182, 255), Color.FromArgb(255, 109, 182, 255), Color.FromArgb(255, 0, 36, 255)}, 
			                              	new Color[] {Color.FromArgb(255, 255, 145, 170), Color.FromArgb(255, 255, 0, 170), Color.FromArgb(255, 218, 72, 170), Color.FromArgb(255, 255, 255, 85)}, 
			                              	new Color[] {Color.FromArgb(255, 85, 85, 85), Color.FromArgb(255, 36, 0, 0), Color.FromArgb(255, 0, 64, 128), Color.FromArgb(255, 255, 255, 0)}, 
			                              	new Color[] {Color.FromArgb(255, 0, 218, 255), Color.FromArgb(255, 0, 72, 255), Color.FromArgb(255, 0, 0, 170), Color.FromArgb(255, 255, 72, 255)}, 
			                              	new Color[] {Color.FromArgb(255, 0, 0, 255), Color.FromArgb(255, 0, 0, 170), Color.FromArgb(255, 0, 0, 85), Color.FromArgb(255, 255, 255, 0)},
			                              	new Color[] {Color.Transparent, Color.Transparent, Color.Transparent, Color.Transparent} 
			                              };
		}

		/// <summary>
		/// The setter raises Changed only when the colour really differs, so assigning the current
		/// value causes no notification; the other three colour setters follow the same rule.
		/// </summary>
		public Color ColorBody {
			get { return color1; }
			set {
				if (value != color1) {
					color1 = value;
					OnChanged(new ChangeEventArgs(this));
				}
			}
		}

		public Color ColorStars {
			get { return color4; }
			set {
				if (value != color4) {
					color4 = value;
					OnChanged(new ChangeEventArgs(this));
				}
			}
		}

		public Color ColorDark {
			get { return color2; }
			set {
				if (value != color2) {
					color2 = value;
					OnChanged(new ChangeEventArgs(this));
				}
			}
		}
		
		/// <summary>
		/// Always uses the subclass formatter and ignores any stored readable name, unlike
		/// ReadableNameValue.
		/// </summary>
		public virtual string ReadableNameValueFrom {
			get {
				return AutoFormatReadableNameFrom();
			}
		}
		
		public virtual string ReadableNameValueTo {
			get {
				return AutoFormatReadableNameTo();
			}
		}
		
		/// <summary>
		/// An empty stored readable name falls back to the automatically formatted one; any
		/// non-empty value set by the user wins.
		/// </summary>
		public virtual string ReadableNameValue {
			get {
				if (readableName.Value.Length == 0)
					return AutoFormatReadableName();
				else
					return readableName.Value;
			}
		}
		
		protected abstract string AutoFormatReadableName();

		protected abstract string AutoFormatReadableNameFrom();
		
		protected abstract string AutoFormatReadableNameTo();

		public Color ColorLight {
			get { return color3; }
			set {
				if (value != color3) {
					color3 = value;
					OnChanged(new ChangeEventArgs(this));
				}
			}
		}
		#endregion Properties
		#region Auxiliary methods and properties
		/// <summary>
		/// Subscribes to Changed only when the new owner is an IconCode. OnUnlinked removes the
		/// same handler, which works because delegates built from the same target and method
		/// compare equal.
		/// </summary>
		protected override void OnLinked(DataObject owner) {
			base.OnLinked(owner);
			if (owner != null && owner is IconCode)
				((IconCode)owner).Changed += new ChangeEventHandler(AbstractCharacter_Changed);
		}

		protected override void OnUnlinked(DataObject owner) {
			base.OnUnlinked(owner);
			if (owner != null && owner is IconCode)
				((IconCode)owner).Changed -= new ChangeEventHandler(AbstractCharacter_Changed);
		}

		/// <summary>
		/// Returns -1 when no collection is attached; otherwise it returns the position that the
		/// collection reports for this instance.
		/// </summary>
		public int Index {
			get {
				if (Characters == null)
					return -1;
				else
					return Characters.IndexOf(this);
			}
		}

		/// <summary>
		/// Returns an empty string for -1; otherwise it returns culture-independent digits, for
		/// example "2" for index 2.
		/// </summary>
		public virtual string IndexString {
			get {
				if (Index == -1)
					return string.Empty;
				else
					return Index.ToString(CultureInfo.InvariantCulture);
			}
		}

		/// <summary>
		/// Recomputing the colours here is required because the palette depends on Index, which
		/// changes once a collection is attached.
		/// </summary>
		internal void SetCharacters(CharacterCollection characters) {
			this.characters = characters;
			SetUpColors();
		}

		public CharacterCollection Characters {
			get { return characters; }
		}

		public abstract ImmediateTypeExpression SpriteType {
			get;
		}

		public abstract AbstractCharacter ForceSelectCharacter {
			get;
		}

		public abstract ITypeLiteral CharacterCodeType {
			get;
		}
		
		public abstract string GetTypeName();

		public StringValue Name {
			get { return name; }
		}
		
		public virtual bool ShowCharacterNameInToolTip {
			get { return true; }
		}

		/// <summary>
		/// True only while the system's high-contrast mode is on.
		/// </summary>
		public virtual bool RenderIndex {
			get { return SystemInformation.HighContrast; }
		}

		public StringValue ReadableName {
			get { return readableName; }
		}
		#endregion Auxiliary methods and properties
		#region Methods
		/// <summary>
		/// Builds a fresh instance of the runtime type through its (DataObject, string, string)
		/// constructor with a null entity, so every concrete subclass needs such a public
		/// constructor. Only the two name values carry over; the copy has no collection and a zero
		/// occurrence count.
		/// </summary>
		public object Clone() {
			AbstractCharacter result;
			result = (AbstractCharacter)Activator.CreateInstance(GetType(), new object[] {null, name.Value, readableName.Value});
			return result;
		}

		private void AbstractCharacter_Changed(object sender, ChangeEventArgs e) { }

		public int Occurrence {
			get { return occurrence; }
		}

		/// <summary>
		/// Tracing the count: 0 to 3 raises AddFirst carrying 3; 3 to 5 raises nothing; 5 to 0
		/// raises RemoveLast carrying 0; an unchanged value does nothing. A negative value throws
		/// before any state changes.
		/// </summary>
		public void UpdateOccurence(int value, IconCommand cmd) {
			if (value < 0)
				throw new ArgumentOutOfRangeException("value", value, "Value is less than zero.");
			if (occurrence != value) {
				if (occurrence == 0) {
					occurrence = value;
					OnAddFirst(new CharacterOccurenceChangedEventArgs(occurrence, cmd));
				}
				else
				{
					occurrence = value;
					if (value == 0)
						OnRemoveLast(new CharacterOccurenceChangedEventArgs(occurrence, cmd));
				}
			}
		}

		protected virtual void OnRemoveLast(CharacterOccurenceChangedEventArgs e) {
			if (RemoveLast != null)
				RemoveLast(this, e);
		}

		protected virtual void OnAddFirst(CharacterOccurenceChangedEventArgs e) {
			if (AddFirst != null)
				AddFirst(this, e);
		}

		/// <summary>
		/// Uses the local-context form, which Baltie2DCharacter prefixes with "this.".
		/// </summary>
		public string GenerateVariableName() {
			return GenerateVariableName(true);
		}
		public abstract string GenerateVariableName(bool localContext);
		
		public abstract string GenerateInitializeCode();

		public abstract string GenerateInitializeExpression();
		#endregion Methods
	}
}
