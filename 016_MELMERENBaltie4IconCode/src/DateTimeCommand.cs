/*
 * Holds one date/time icon command whose only parameter, text, is a short code chosen from a fixed
 * set. GetSupportedFormats pairs each code with a localized description, with Empty entries
 * between the groups, and ConvertFromString turns a code into a DateTimePropertyEnum value. Clone
 * copies the code into the copy, and Matchs compares two commands by their codes. The two static
 * methods hold no state, and every code listed by GetSupportedFormats has its own case in
 * ConvertFromString.
 */
namespace MELMEREN.Baltie4.IconCode
{
	using System;

	using MELMEREN.Localization;
	using MELMEREN.SourceCode;
	using MELMEREN.SourceCode.UserData;


	/// <summary>
	/// Represents a date time command.
	/// </summary>
	[Serializable]
	[XMLAttribute("text", "Text" )]
	public class DateTimeCommand : IconCommand
	{
		#region Variablen, Eigenschaften

		/// <summary>
		/// This parameter determines the result of the function
		/// converted into a string for one or more sequences of existing
		/// format characters.
		/// </summary>
		protected StringValue text; 

		/// <summary>
		/// Gets the parameter which determines the conversion of the date string.
		/// </summary>
		public StringValue Text
		{
			// There is no setter, so the code is changed through Text.Value on the returned
			// StringValue.
			get { return this.text; }
		}
		#endregion

		#region Konstruktoren

		/// <summary>
		/// Loads a <see cref="DateTimeCommand"/> from a xml stream.
		/// </summary>
		/// <param name="info">Information for loading the node or null if the node wasn't loaded from a xml source.</param>
		protected DateTimeCommand(XmlLoaderInfo info) : base(info)
		{
		}

		/// <summary>
		/// Constructs a <see cref="DateTimeCommand"/>.
		/// </summary>
		public DateTimeCommand() 
		{
			// The code starts as null, which ConvertFromString treats like "&", so a new command
			// maps to CompleteDateTime.
			this.text = new StringValue( this, null );
		}
		#endregion

		#region Methods

		/// <seealso cref="IconCommand.IsCommandSupported"/>
		public override bool IsCommandSupported( Template template )
		{
			// Checked first, because the template is read on the next line.
			if( template == null )
				throw new ArgumentNullException( "template" );
			
			// The command is offered only for templates whose IsProgrammingCategory is true.
			return template.IsProgrammingCategory;
		}

		/// <summary>
		/// Gets the supported function formats and their appropriate description.
		/// </summary>
		public static DateTimeFormatInfo[] GetSupportedFormats()
		{
			// The list has 43 codes in seven groups (8, 11, 4, 7, 1, 6 and 6 entries), with six
			// Empty entries between the groups, so 49 elements in all. Empty entries have a null
			// FormatInput and IsEmpty true, so callers must skip them before reading a code. Each
			// call looks up every description again through LocalizationManager.
			DateTimeFormatInfo[] retVal = new DateTimeFormatInfo[] 
				{
					new DateTimeFormatInfo("&", LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.DateTimePropertyEnum.CompleteDateTime")),
					new DateTimeFormatInfo("y", LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.DateTimePropertyEnum.Year")),
					new DateTimeFormatInfo("M", LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.DateTimePropertyEnum.Month")),
					new DateTimeFormatInfo("d", LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.DateTimePropertyEnum.Day")),
					new DateTimeFormatInfo("H", LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.DateTimePropertyEnum.HourBig")),
					new DateTimeFormatInfo("m", LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.DateTimePropertyEnum.Minute")),
					new DateTimeFormatInfo("s", LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.DateTimePropertyEnum.Second")),
					new DateTimeFormatInfo("t", LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.DateTimePropertyEnum.Milisecond")),
					DateTimeFormatInfo.Empty,
					new DateTimeFormatInfo("w", LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.DateTimePropertyEnum.DayOfWeek")),
					new DateTimeFormatInfo("dy", LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.DateTimePropertyEnum.DayOfYear")),
					new DateTimeFormatInfo("h", LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.DateTimePropertyEnum.HourSmall")),
					new DateTimeFormatInfo("a", LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.DateTimePropertyEnum.HalfOfDay")),
					new DateTimeFormatInfo("/", LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.DateTimePropertyEnum.DayCountFrom")),
					new DateTimeFormatInfo(":", LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.DateTimePropertyEnum.TimeFromMidnight")),
					new DateTimeFormatInfo("l", LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.DateTimePropertyEnum.IsLeapYear")),
					new DateTimeFormatInfo("ti", LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.DateTimePropertyEnum.Ticks")),
					new DateTimeFormatInfo("u", LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.DateTimePropertyEnum.UniversalTime")),
					new DateTimeFormatInfo("dt", LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.DateTimePropertyEnum.Date")),
					new DateTimeFormatInfo("u&", LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.DateTimePropertyEnum.UtcNow")),
					DateTimeFormatInfo.Empty,
					new DateTimeFormatInfo("st", LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.DateTimePropertyEnum.ShortTime")),
					new DateTimeFormatInfo("sd", LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.DateTimePropertyEnum.ShortDate")),
					new DateTimeFormatInfo("lt", LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.DateTimePropertyEnum.LongTime")),
					new DateTimeFormatInfo("ld", LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.DateTimePropertyEnum.LongDate")),
					DateTimeFormatInfo.Empty,
					new DateTimeFormatInfo("ay", LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.DateTimePropertyEnum.AddYear")),
					new DateTimeFormatInfo("aM", LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.DateTimePropertyEnum.AddMonth")),
					new DateTimeFormatInfo("ad", LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.DateTimePropertyEnum.AddDay")),
					new DateTimeFormatInfo("aH", LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.DateTimePropertyEnum.AddHour")),
					new DateTimeFormatInfo("am", LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.DateTimePropertyEnum.AddMinute")),
					new DateTimeFormatInfo("as", LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.DateTimePropertyEnum.AddSecond")),
					new DateTimeFormatInfo("at", LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.DateTimePropertyEnum.AddMilisecond")),
					DateTimeFormatInfo.Empty,
					new DateTimeFormatInfo("f", LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.DateTimePropertyEnum.DateTimeFormats")),
					DateTimeFormatInfo.Empty,
					new DateTimeFormatInfo("ct", LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.DateTimePropertyEnum.GetCreationTime")),
					new DateTimeFormatInfo("ctu", LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.DateTimePropertyEnum.GetCreationTimeUtc")),
					new DateTimeFormatInfo("lat", LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.DateTimePropertyEnum.GetLastAccessTime")),
					new DateTimeFormatInfo("latu", LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.DateTimePropertyEnum.GetLastAccessTimeUtc")),
					new DateTimeFormatInfo("lwt", LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.DateTimePropertyEnum.GetLastWriteTime")),
					new DateTimeFormatInfo("lwtu", LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.DateTimePropertyEnum.GetLastWriteTimeUtc")),
					DateTimeFormatInfo.Empty,
					new DateTimeFormatInfo("sct", LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.DateTimePropertyEnum.SetCreationTime")),
					new DateTimeFormatInfo("sctu", LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.DateTimePropertyEnum.SetCreationTimeUtc")),
					new DateTimeFormatInfo("slat", LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.DateTimePropertyEnum.SetLastAccessTime")),
					new DateTimeFormatInfo("slatu", LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.DateTimePropertyEnum.SetLastAccessTimeUtc")),
					new DateTimeFormatInfo("slwt", LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.DateTimePropertyEnum.SetLastWriteTime")),
					new DateTimeFormatInfo("slwtu", LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.DateTimePropertyEnum.SetLastWriteTimeUtc"))
				};
			// A new array is built on every call, so a caller that changes it does not affect
			// other callers.
			return retVal;
		}

		/// <summary>
		/// Converts a string into a <see cref="DateTimePropertyEnum"/>.
		/// </summary>
		/// <param name="value">A string.</param>
		/// <returns>The converted value.</returns>
		public static DateTimePropertyEnum ConvertFromString(string value)
		{
			// An empty string and null are handled alike.
			if( value == null || value.Length == 0 )
			{
				// Falls back to the complete date and time. For example, both null and "" return
				// CompleteDateTime.
				value = "&";
			}
			// The whole string is matched exactly and with case, so "yM" is not split into Year
			// and Month and gives Invalid. Leading or trailing spaces also give Invalid.
			switch (value)
			{
				case "&":
					return DateTimePropertyEnum.CompleteDateTime;
				case "/":
					return DateTimePropertyEnum.DayCountFrom;
				case ":":
					return DateTimePropertyEnum.TimeFromMidnight;
				case "y":
					return DateTimePropertyEnum.Year;
				// Case matters: "M" is Month, while "m" is Minute, and "H" is HourBig, while "h"
				// is HourSmall.
				case "M":
					return DateTimePropertyEnum.Month;
				case "d":
					return DateTimePropertyEnum.Day;
				case "w":
					return DateTimePropertyEnum.DayOfWeek;
				case "H":
					return DateTimePropertyEnum.HourBig;
				case "h":
					return DateTimePropertyEnum.HourSmall;
				case "a":
					return DateTimePropertyEnum.HalfOfDay;
				case "m":
					return DateTimePropertyEnum.Minute;
				case "s":
					return DateTimePropertyEnum.Second;
				case "t":
					return DateTimePropertyEnum.Milisecond;
				// The two-letter codes are matched as whole strings, so "dy" never reaches the "d"
				// case.
				case "dy":
					return DateTimePropertyEnum.DayOfYear;
				case "ti":
					return DateTimePropertyEnum.Ticks;
				case "st":
					return DateTimePropertyEnum.ShortTime;
				case "sd":
					return DateTimePropertyEnum.ShortDate;
				case "lt":
					return DateTimePropertyEnum.LongTime;
				case "ld":
					return DateTimePropertyEnum.LongDate;
				// "u&" is its own code, separate from "u" (UniversalTime) and "&"
				// (CompleteDateTime).
				case "u&":
					return DateTimePropertyEnum.UtcNow;
				case "l":
					return DateTimePropertyEnum.IsLeapYear;
				case "u":
					return DateTimePropertyEnum.UniversalTime;
				case "f":
					return DateTimePropertyEnum.DateTimeFormats;
				case "dt":
					return DateTimePropertyEnum.Date;
				// An "a" before a basic code marks its Add variant, and the case of the letter
				// carries over: "aM" is AddMonth, while "am" is AddMinute.
				case "ay":
					return DateTimePropertyEnum.AddYear;
				case "aM":
					return DateTimePropertyEnum.AddMonth;
				case "ad":
					return DateTimePropertyEnum.AddDay;
				case "aH":
					return DateTimePropertyEnum.AddHour;
				case "am":
					return DateTimePropertyEnum.AddMinute;
				case "as":
					return DateTimePropertyEnum.AddSecond;
				case "at":
					return DateTimePropertyEnum.AddMilisecond;
				// A trailing "u" marks the Utc variant of each file time code: "ct" gives
				// GetCreationTime and "ctu" gives GetCreationTimeUtc.
				case "ct":
					return DateTimePropertyEnum.GetCreationTime;
				case "ctu":
					return DateTimePropertyEnum.GetCreationTimeUtc;
				case "lat":
					return DateTimePropertyEnum.GetLastAccessTime;
				case "latu":
					return DateTimePropertyEnum.GetLastAccessTimeUtc;
				case "lwt":
					return DateTimePropertyEnum.GetLastWriteTime;
				case "lwtu":
					return DateTimePropertyEnum.GetLastWriteTimeUtc;
				// A leading "s" marks the Set variant of the file time codes: "sct" gives
				// SetCreationTime and "slwtu" gives SetLastWriteTimeUtc.
				case "sct":
					return DateTimePropertyEnum.SetCreationTime;
				case "sctu":
					return DateTimePropertyEnum.SetCreationTimeUtc;
				case "slat":
					return DateTimePropertyEnum.SetLastAccessTime;
				case "slatu":
					return DateTimePropertyEnum.SetLastAccessTimeUtc;
				case "slwt":
					return DateTimePropertyEnum.SetLastWriteTime;
				case "slwtu":
					return DateTimePropertyEnum.SetLastWriteTimeUtc;
			}
			// Any unknown code gives Invalid instead of throwing. For example, "p", which
			// ConvertToDateTimeCommand lists for Parse, has no case here.
			return DateTimePropertyEnum.Invalid;
		}
		
		/// <seealso cref="IconCommand.Clone" />
		public override IconCommand Clone ()
		{
			// The cast assumes base.Clone returns a DateTimeCommand; any other type would throw
			// InvalidCastException.
			DateTimeCommand retVal = (DateTimeCommand)base.Clone();

			// Only the string is copied, and it is assigned through the clone's own text.
			retVal.text.Value = this.text.Value;
			
			return retVal;
		}

		/// <seealso cref="IconCommand.Matchs" />
		public override bool Matchs( IconCommand iconCommand, IconCommandMatchSettings settings )
		{
			// If the base comparison fails, the text is never looked at.
			if( !base.Matchs( iconCommand, settings ))
				return false;

			// When only the icon type counts, two commands with different codes still match.
			if( settings.MatchIconTypeOnly )
				return true;

			// The ignoreCase argument is the inverse of MatchCase. For example, "M" and "m" match
			// when MatchCase is false, although ConvertFromString maps them to Month and Minute.
			// String.Compare treats two null values as equal, so two new commands match.
			return String.Compare( this.text.Value, ((DateTimeCommand)iconCommand).text.Value, !settings.MatchCase ) == 0;
		}
		#endregion
	}
}
