using System;
using System.Windows.Forms;

namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// Icon command offered only in templates whose category is exactly "2D"; the comparison is
	/// ordinal and case-sensitive.
	/// </summary>
	[Serializable]
	public class SaveBankCommand : SceneCommand
	{
		/// <inheritdoc />
		public override bool IsCommandSupported(Template template)
		{
			if (template == null)
				throw new ArgumentNullException("template");

			return template.Category == "2D";
		}


		/// <inheritdoc />
		public override IconCommand Clone()
		{
			// The base clone is cast back to this type, so the value holders are copied by value
			// here so the clone does not share edits with the original.
			SaveBankCommand clone = (SaveBankCommand) base.Clone();

			clone.text.Value = this.text.Value;
			clone.isExtended.Value = this.isExtended.Value;

			return clone;
		}

		/// <inheritdoc />
		protected SaveBankCommand(SourceCode.UserData.XmlLoaderInfo info) :
			base(info)
		{
		}


		/// <summary>
		/// Creates new instance of SaveBankCommand class.
		/// </summary>
		public SaveBankCommand()
			: this(String.Empty)
		{
		}

		/// <summary>
		/// Create new instance of SaveBankCommand class with the specified value.
		/// </summary>
		/// <param name="text">Specifies the value.</param>
		public SaveBankCommand(string text)
		{
			// Both value holders are created with this command as owner; Clone relies on them
			// being non-null.
			this.text = new SourceCode.UserData.StringValue(this, text);
			this.isExtended = new SourceCode.UserData.BooleanValue(this, false);
		}


		/// <inheritdoc />
		public override HelpResolverStrategy[] DynamicHelp
		{
			get
			{
				// Help always points at the same static method, so a new one-element array is
				// built on each read.
				return new HelpResolverStrategy[] { 
					new HelpResolverStrategyStaticMethod("this.BaltieArea.SaveBank")
				};

			}
		}
	}
}
