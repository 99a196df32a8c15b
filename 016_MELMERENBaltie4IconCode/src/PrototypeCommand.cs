/*
 * Wraps an icon prototype from IconPrototypeManager and passes most questions on to it: return
 * type, prototype kind, name, method-call strings and dynamic help. The prototype comes from the
 * public constructor, from the XML element's local name during loading, or from Clone; the
 * protected parameterless constructor leaves it null. When the preceding command is an
 * InverseFunctionCommand, dynamic help and its availability switch to the prototype's inverse
 * variants. Method calls are picked by argument count and fall back to a general call string when
 * no specific one exists.
 */
using System;
using System.Windows.Forms;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.UserData;
using MELMEREN.Localization;

namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// Represents an iconcode prototype command. 
	/// </summary>
	[Serializable]
	public class PrototypeCommand : FunctionalCommand, ICustomNameOverrideProvider
	{
		private IconPrototypeManager.IconPrototype iconPrototype;


		/// <summary>
		/// Creates new instance of PrototypeCommand class.
		/// </summary>
		protected PrototypeCommand()
		{
			this.iconPrototype = null;
		}
		/// <inheritdoc />
		protected PrototypeCommand(XmlLoaderInfo info) : base(info)
		{
			// The XML element's local name is the prototype key. Loading fails with
			// ApplicationException when the manager has no prototype of that name, so a saved
			// program that refers to an unknown prototype cannot be loaded.
			iconPrototype = IconPrototypeManager.GetIconPrototype(info.LocalName);
			if (iconPrototype == null)
				throw new ApplicationException(
					String.Format(System.Globalization.CultureInfo.InvariantCulture, "Cannot locate prototype '{0}'.", info.LocalName)
					);
		}



		/// <inheritdoc />
		public override bool SupportsDynamicHelp
		{
			get
			{
				// Help counts as supported only if the prototype allows it and also builds a
				// non-null help array for the same direction, inverse or normal, that DynamicHelp
				// would use.
				if (this.PreviosCommand is InverseFunctionCommand)
					return iconPrototype.SupportsDynamicHelp && iconPrototype.CreateInverseDynamicHelp() != null;

				return iconPrototype.SupportsDynamicHelp && iconPrototype.CreateDynamicHelp() != null;
			}
		}

		/// <summary>
		/// Gets icon prototype.
		/// </summary>
		public IconPrototypeManager.IconPrototype IconPrototype
		{
			get { return iconPrototype; }
		}


		/// <inheritdoc />
		public override bool IsCommandSupported(Template template)
		{
			if (template == null)
				throw new ArgumentNullException("template");

			// only when IconPrototype not loaded yet when command has been deserialized
			if (this.IconPrototype == null || this.IconPrototype.ConstraintTemplateCategory == null)
				return true;

			string[] categories = this.IconPrototype.ConstraintTemplateCategory;

			if (categories == null)
				return true;

			// A template is accepted if its Category equals any listed constraint; for example,
			// constraints {"2D"} accept "2D" and reject "Console".
			for (int i = 0; i < categories.Length; i++)
				if (template.Category == categories[i])
					return true;

			return false;
		}


		/// <inheritdoc />
		public override string GetReturnType(int argumentCount)
		{
			return iconPrototype.ReturnType;
		}



		/// <inheritdoc />
		public override bool Matchs(IconCommand iconCommand, IconCommandMatchSettings settings)
		{
			if (!base.Matchs(iconCommand, settings))
				return false;

			// Once the base comparison succeeds, two prototype commands match only when they
			// reference the very same prototype object.
			return iconPrototype == ((PrototypeCommand) iconCommand).iconPrototype;
		}


		/// <inheritdoc />
		public override IconCommand Clone()
		{
			PrototypeCommand clone = (PrototypeCommand) base.Clone();

			clone.iconPrototype = this.iconPrototype;

			return clone;
		}


		/// <summary>
		/// Creates new instance of PrototypeCommand class by the specified prototype.
		/// </summary>
		public PrototypeCommand(IconPrototypeManager.IconPrototype iconPrototype)
		{
			if (iconPrototype == null)
				throw new ArgumentNullException("iconPrototype");

			this.iconPrototype = iconPrototype;
		}


		/// <inheritdoc />
		public override string GetInverseMethodCall(int argumentCount)
		{
			string methodCall = null;

			// Counts 0 through 6 have their own inverse call strings. Any other count, or a count
			// whose string is null, falls back to InverseMethodCall, so a count of 7 always uses
			// it.
			switch (argumentCount)
			{
				// we do not know what argumentCount score for command that does not match yet
				case 0: methodCall = this.IconPrototype.InverseMethodCall0; break;
				case 1: methodCall = this.IconPrototype.InverseMethodCall1; break;
				case 2: methodCall = this.IconPrototype.InverseMethodCall2; break;
				case 3: methodCall = this.IconPrototype.InverseMethodCall3; break;
				case 4: methodCall = this.IconPrototype.InverseMethodCall4; break;
				case 5: methodCall = this.IconPrototype.InverseMethodCall5; break;
				case 6: methodCall = this.IconPrototype.InverseMethodCall6; break;
			}

			// for compatibility
			if (methodCall == null)
				return this.IconPrototype.InverseMethodCall;

			return methodCall;
		}

		/// <inheritdoc />
		public override string GetMethodCall(int argumentCount)
		{
			string methodCall = null;
			// This follows the inverse scheme but covers counts 0 through 9. For example, 2 uses
			// MethodCall2 if it is set and MethodCall otherwise, and 12 always uses MethodCall.
			switch (argumentCount)
			{
				// 0,0 needed for commands that does not match yet
				case 0: methodCall = this.IconPrototype.MethodCall0; break;
				case 1: methodCall = this.IconPrototype.MethodCall1; break;
				case 2: methodCall = this.IconPrototype.MethodCall2; break;
				case 3: methodCall = this.IconPrototype.MethodCall3; break;
				case 4: methodCall = this.IconPrototype.MethodCall4; break;
				case 5: methodCall = this.IconPrototype.MethodCall5; break;
				case 6: methodCall = this.IconPrototype.MethodCall6; break;
				case 7: methodCall = this.IconPrototype.MethodCall7; break;
				case 8: methodCall = this.IconPrototype.MethodCall8; break;
				case 9: methodCall = this.IconPrototype.MethodCall9; break;
			}

			// for compatibility
			if (methodCall == null)
				return this.IconPrototype.MethodCall;

			return methodCall;
		}

		/// <inheritdoc />
		public override PrototypeType PrototypeType
		{
			get { return this.IconPrototype.PrototypeType; }
		}

		/// <inheritdoc />
		public override HelpResolverStrategy[] DynamicHelp
		{
			get
			{
				if (this.PreviosCommand is InverseFunctionCommand)
					return this.IconPrototype.CreateInverseDynamicHelp();


				return this.IconPrototype.CreateDynamicHelp();
			}
		}

		/// <inheritdoc />
		public override string GetName()
		{
			return this.IconPrototype.PrototypeName;
		}


		/// <inheritdoc />
		public string GetNameOverride()
		{
			return this.IconPrototype.PrototypeName;
		}
	}
}
