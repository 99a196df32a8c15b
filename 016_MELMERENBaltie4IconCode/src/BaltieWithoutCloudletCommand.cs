/*
 * Defines a character command offered only in "2D" templates whose project template supports
 * characters. Like the down command, it carries an Extended flag, serialized as the isExtended
 * attribute and copied into the clone's own value on Clone. It supplies no dynamic help of its
 * own.
 */
using System;
using MELMEREN.Localization;
using MELMEREN.SourceCode.UserData;
using MELMEREN.CSharpParser;
using MELMEREN.CodeCompletion;
using MELMEREN.XUtility;

namespace MELMEREN.Baltie4.IconCode
{
	[Serializable]
	[XMLAttribute("isExtended", "Extended", Default = false)]
	public class BaltieWithoutCloudletCommand : CharacterCommand, IExtendableCommand
	{
		protected BooleanValue isExtended;

		protected BaltieWithoutCloudletCommand(XmlLoaderInfo info) : base(info) { }

		#region IExtendableCommand Members

		public BooleanValue IsExtended
		{
			get
			{
				return isExtended;
			}
		}

		#endregion

		#region Constructors

		public BaltieWithoutCloudletCommand()
		{
			isExtended = new BooleanValue(this, false);
		}

		#endregion Constructors

		#region Methods

		/// <summary>
		/// Copies the flag's value into the clone rather than sharing the BooleanValue object.
		/// </summary>
		public override IconCommand Clone()
		{
			BaltieWithoutCloudletCommand command = (BaltieWithoutCloudletCommand)base.Clone();

			command.isExtended.Value = isExtended.Value;
			return command;
		}

		public override bool IsCommandSupported(Template template)
		{
			if (template == null)
				throw new ArgumentNullException("template");
			// The category must equal "2D" exactly, and a null project template yields false
			// instead of an exception.
			return template.Category == "2D" && template.ProjectTemplate != null && template.ProjectTemplate.SupportsCharacters;
		}

		#endregion Methods
	}
}
