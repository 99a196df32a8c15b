using System;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
    /// <summary>
    /// An <see cref="IconCommand"/> with an <see cref="OperatorSymbol"/>.
    /// </summary>
    [Serializable]
    [XMLAttribute("operatorSymbol", "OpSymbol")]
    public class OperatorSymbolCommand : IconCommand
    {
        /// <summary>
        /// The operator.
        /// </summary>
        protected OperatorSymbolValue operatorSymbol;

        /// <summary>
        /// Returns a copy of the current instance.
        /// </summary>
        /// <returns>A copy of the current instance.</returns>
        public override IconCommand Clone()
        {
            OperatorSymbolCommand clone = (OperatorSymbolCommand)base.Clone();
            // The base clone runs the parameterless constructor, which builds the symbol value
            // with None, so only its value is copied here.
            clone.operatorSymbol.Value = operatorSymbol.Value;
            return clone;
        }

        /// <summary>
        /// Determine whether this icon command matchs with <paramref name="iconCommand"/>.
        /// </summary>
        /// <param name="iconCommand">Icon to match.</param>
        /// <param name="settings">Icon match settings.</param>
        /// <returns>True, if this icon matchs with <paramref name="iconCommand"/>.</returns>
        public override bool Matchs(IconCommand iconCommand, IconCommandMatchSettings settings)
        {
            if (!base.Matchs(iconCommand, settings))
                return false;

            // Compared even when only the icon type is requested, unlike InlineCodeCommand.
            return operatorSymbol.Value ==
                ((OperatorSymbolCommand)iconCommand).operatorSymbol.Value;
        }

        /// <summary>
        /// Accepted in every template; null is still rejected.
        /// </summary>
        public override bool IsCommandSupported(Template template)
        {
            if (template == null)
                throw new ArgumentNullException("template");
            return true;
        }

        public OperatorSymbolValue OperatorSymbol
        {
            get { return operatorSymbol; }
        }

        /// <summary>
        /// Gets the name of the control.  It depends on its <see cref="OperatorSymbol"/>.
        /// </summary>
        public override string GetName()
        {
            // The symbol is part of the name, so every operator gets its own tooltip and help
            // keys.
            return base.GetName() + "_" + operatorSymbol.Value;
        }

        protected OperatorSymbolCommand(XmlLoaderInfo info) : base(info) { }
        public OperatorSymbolCommand() : this(MELMEREN.SourceCode.OperatorSymbol.None)
        { }

        public OperatorSymbolCommand(string value)
        {
            // The string is parsed with the XML converter for the OperatorSymbol type.
            this.operatorSymbol = new OperatorSymbolValue(
                this,
                (OperatorSymbol)XMLSimpleTypeConverter.FromXMLString(typeof(OperatorSymbol), value));
        }

        public OperatorSymbolCommand(OperatorSymbol operatorSymbol)
        {
            this.operatorSymbol = new OperatorSymbolValue(
                this,
                operatorSymbol);
        }
    }
}
