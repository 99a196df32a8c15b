/*
 * Defines the block comment icon. It is allowed in every template and carries a direction held in
 * an IconDirectionValue that names the command as its owner. The class-level XMLAttribute pairs
 * the iconDirection field with the name Direction. Matching compares the direction unless only the
 * icon type is requested, and cloning copies the direction.
 */
using MELMEREN.Baltie4;
using MELMEREN.Baltie4.IconCode;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
    [System.Serializable()]
	[XMLAttribute("iconDirection", "Direction")]
	public class BlockCommentCommand : IconCommand
	{
		/// <summary>
		/// Wrapper created by the direction constructor with this command as owner. The
		/// IconDirection property exposes the wrapper, not the enum.
		/// </summary>
		protected IconDirectionValue iconDirection;

		public IconDirectionValue IconDirection
		{
			get { return this.iconDirection; }
		}

		public override bool IsCommandSupported(Template template)
		{
			if (template == null) { throw new System.ArgumentNullException("template"); }

			return true;
		}

		protected BlockCommentCommand(MELMEREN.SourceCode.UserData.XmlLoaderInfo info)
			: base(info)
		{
		}

		#region Public Members

        /// <summary>
        /// A new block comment starts with the Start direction.
        /// </summary>
        public BlockCommentCommand() : this(MELMEREN.Baltie4.IconCode.IconDirection.Start)
        {
		}

        public BlockCommentCommand(IconDirection value)
        {
            iconDirection = new IconDirectionValue(this, value);
        }

		/// <summary>
		/// base.Matchs is checked first. The direction comparison casts iconCommand, which throws
		/// InvalidCastException if it is not a BlockCommentCommand.
		/// </summary>
		public override bool Matchs(IconCommand iconCommand, IconCommandMatchSettings settings)
		{
			if(!base.Matchs(iconCommand, settings))
				return false;
			if(settings.MatchIconTypeOnly)
				return true;
			return this.iconDirection.Value == ((BlockCommentCommand) iconCommand).iconDirection.Value;
		}

		/// <summary>
		/// After base.Clone, the direction is written onto the clone through its Value setter.
		/// </summary>
		public override IconCommand Clone()
		{
			BlockCommentCommand bcc;

			bcc = (BlockCommentCommand)base.Clone();
			bcc.iconDirection.Value = this.iconDirection.Value;			
			return bcc;
		}

		#endregion
	}
}
