/*
 * Icon command that holds one Number value, wrapped in a NumberValue owned by the command and
 * exposed through Number. The constructors set the value: Zero by default, text parsed from XML,
 * or a given Number. GetName appends the value to the base name, Clone carries it into the copy,
 * and Matchs compares it, always exactly when either side is Dot or Mantissa.
 */
namespace MELMEREN.Baltie4.IconCode {
    using System;

    using MELMEREN.SourceCode.UserData;

	/// <summary>
	/// A number.
	/// </summary>
	[Serializable]
	[XMLAttribute("numberValue", "Number")]
	public class NumeralCommand : IconCommand {
		public const string IteratorNameTemplate = "__iter";
		
		/// <summary>
		/// Value
		/// </summary>
		protected NumberValue numberValue;

		public NumberValue Number {
			get {
				return this.numberValue;
			}
		}

		public override bool IsCommandSupported(Template template) {
			if (template == null) {
				throw new ArgumentNullException("template");
			}
			return true;
		}

		public override string GetName() {
			// The value's ToString text follows an underscore, so commands with different values
			// get different names from the same base name.
			return base.GetName() + "_" + this.numberValue.Value.ToString();
		}

        protected NumeralCommand(XmlLoaderInfo info) : base(info) {
        }

		public NumeralCommand() : this(MELMEREN.Baltie4.IconCode.Number.Zero) {
		}

		public NumeralCommand(string value) {
			// XMLSimpleTypeConverter turns the text into a Number before it is wrapped; the cast
			// throws InvalidCastException if the converter returns another type.
			this.numberValue = new NumberValue(this, (Number) XMLSimpleTypeConverter.FromXMLString(typeof(Number), value));
		}

		public NumeralCommand(Number value) {
			this.numberValue = new NumberValue(this, value);
		}

		public override IconCommand Clone() {
			NumeralCommand c = (NumeralCommand) base.Clone();
			c.numberValue.Value = this.numberValue.Value;
			return c;
		}

		/// <summary>
		/// Dot or Mantissa on either side forces an exact comparison even when MatchIconTypeOnly is
		/// set. For example, Zero against Dot fails, while any two other values match under
		/// MatchIconTypeOnly even when they differ.
		/// </summary>
		public override bool Matchs(IconCommand iconCommand, IconCommandMatchSettings settings) {
			if (!base.Matchs(iconCommand, settings)) {
				return false;
			}
			Number otherNumber = ((NumeralCommand) iconCommand).numberValue.Value;
			if (otherNumber == MELMEREN.Baltie4.IconCode.Number.Dot || otherNumber == MELMEREN.Baltie4.IconCode.Number.Mantissa) {
				return this.numberValue.Value == ((NumeralCommand) iconCommand).numberValue.Value;
			}
			
			Number currentNumber = this.numberValue.Value;
			if (currentNumber == MELMEREN.Baltie4.IconCode.Number.Dot || currentNumber == MELMEREN.Baltie4.IconCode.Number.Mantissa) {
				return this.numberValue.Value == ((NumeralCommand) iconCommand).numberValue.Value;
			}
			
			if (settings.MatchIconTypeOnly) {
				return true;
			}
			return this.numberValue.Value == ((NumeralCommand) iconCommand).numberValue.Value;
		}
	}
}
