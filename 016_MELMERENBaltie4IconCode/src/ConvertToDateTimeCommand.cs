namespace MELMEREN.Baltie4.IconCode
{
	using System;

	using MELMEREN.SourceCode.UserData;
	using MELMEREN.Localization;

	/// <summary>
	/// Represents a convert to date time command.
	/// </summary>
	[Serializable]
	[XMLAttribute("text", "Text" )]
	public class ConvertToDateTimeCommand : IconCommand
	{
		#region Variablen, Eigenschaften

		/// <summary>
		/// This parameter is used for parsing part of a date from a string to
		/// create into .Net datetime variable.
		/// </summary>
		protected StringValue text;

		/// <summary>
		/// Gets the format parameter used for the conversion.
		/// </summary>
		public StringValue Text
		{
			get { return this.text; }
		}
		#endregion

		#region Konstruktoren

		/// <summary>
		/// Loads a <see cref="ConvertToDateTimeCommand"/> from a xml stream.
		/// </summary>
		/// <param name="info">Information for loading the node or null if the node wasn't loaded from a xml source.</param>
		protected ConvertToDateTimeCommand(XmlLoaderInfo info) : base(info)
		{
		}

		/// <summary>
		/// Constructs a new <see cref="ConvertToDateTimeCommand"/>.
		/// </summary>
		public ConvertToDateTimeCommand() 
		{
			this.text = new StringValue( this, null );
		}
		#endregion

		#region Methods

		///<seealso cref="IconCommand.IsCommandSupported" />
		public override bool IsCommandSupported( Template template )
		{
			if( template == null )
				throw new ArgumentNullException( "template" );
			
			// Convert commands, like DateTimeCommand, are limited to programming-category
			// templates, and a null template throws.
			return template.IsProgrammingCategory;
		}

		/// <seealso cref="IconCommand.Clone" />
		public override IconCommand Clone ()
		{
			ConvertToDateTimeCommand retVal = (ConvertToDateTimeCommand)base.Clone();

			retVal.text.Value = this.text.Value;
			
			return retVal;
		}

		/// <seealso cref="IconCommand.Matchs" />
		public override bool Matchs( IconCommand iconCommand, IconCommandMatchSettings settings )
		{
			if( !base.Matchs( iconCommand, settings ))
				return false;

			if( settings.MatchIconTypeOnly )
				return true;

			// This has the same rules as DateTimeCommand.Matchs: the cast relies on the base type
			// check, and case is ignored unless settings.MatchCase is set.
			return String.Compare( this.text.Value, ((ConvertToDateTimeCommand)iconCommand).text.Value, !settings.MatchCase ) == 0;
		}

		/// <summary>
		/// Gets the supported conversion formats for this icon method.
		/// </summary>
		public static DateTimeFormatInfo[] GetSupportedFormats()
		{
			// This is a smaller set than DateTimeCommand's: "p" (Parse) comes first, and only the
			// basic parts can be read. The Empty entries split the list into groups in the dialog.
			DateTimeFormatInfo[] retVal = new DateTimeFormatInfo[]
				{
					new DateTimeFormatInfo("p", LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.DateTimePropertyEnum.Parse")),
					DateTimeFormatInfo.Empty,
					new DateTimeFormatInfo("&", LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.DateTimePropertyEnum.CompleteDateTime")),
					DateTimeFormatInfo.Empty,
					new DateTimeFormatInfo("y", LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.DateTimePropertyEnum.Year")),
					new DateTimeFormatInfo("M", LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.DateTimePropertyEnum.Month")),
					new DateTimeFormatInfo("d", LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.DateTimePropertyEnum.Day")),
					new DateTimeFormatInfo("H", LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.DateTimePropertyEnum.HourBig")),
					new DateTimeFormatInfo("m", LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.DateTimePropertyEnum.Minute")),
					new DateTimeFormatInfo("s", LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.DateTimePropertyEnum.Second")),
					new DateTimeFormatInfo("t", LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.DateTimePropertyEnum.Milisecond")),
				};
			return retVal;
		}

		/// <summary>
		/// Converts a string into a <see cref="DateTimePropertyEnum"/>.
		/// </summary>
		/// <param name="value">A string.</param>
		/// <returns>The converted value.</returns>
		public static DateTimePropertyEnum ConvertFromString(string value)
		{
			// A missing or empty text again defaults to "&", which means CompleteDateTime and not
			// Parse.
			if( value == null || value.Length == 0 )
			{
				value = "&";
			}
			switch (value)
			{
				case "p":
					return DateTimePropertyEnum.Parse;
				case "&":
					return DateTimePropertyEnum.CompleteDateTime;
				case "y":
					return DateTimePropertyEnum.Year;
				case "M":
					return DateTimePropertyEnum.Month;
				case "d":
					return DateTimePropertyEnum.Day;
				case "H":
					return DateTimePropertyEnum.HourBig;
				case "m":
					return DateTimePropertyEnum.Minute;
				case "s":
					return DateTimePropertyEnum.Second;
				case "t":
					return DateTimePropertyEnum.Milisecond;
			}
			// Codes that are only valid for DateTimeCommand, such as "w" or "dy", give Invalid
			// here.
			return DateTimePropertyEnum.Invalid;
		}
		#endregion
	}
}
