namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// The part or operation of a date and time a date/time icon stands for; each member has
	/// its localized name under MELMEREN.Baltie4.IconCode.DateTimePropertyEnum.&lt;member&gt;.
	/// </summary>
	public enum DateTimePropertyEnum
	{
		/// <summary>
		/// No valid property (unknown text).
		/// </summary>
		Invalid = 0,
		CompleteDateTime,
		DayCountFrom,
		TimeFromMidnight,
		Year,
		Month,
		Day,
		DayOfWeek,
		HourBig,
		HourSmall,
		HalfOfDay,
		Minute,
		Second,
		Milisecond,
		DayOfYear,
		Ticks,
		ShortTime,
		ShortDate,
		LongTime,
		LongDate,
		UniversalTime,
		UtcNow,
		IsLeapYear,
		Date,
		DateTimeFormats,
		Parse,
		AddYear,
		AddMonth,
		AddDay,
		AddHour,
		AddMinute,
		AddSecond,
		AddMilisecond,
		GetCreationTime,
		GetCreationTimeUtc,
		GetLastAccessTime,
		GetLastAccessTimeUtc,
		GetLastWriteTime,
		GetLastWriteTimeUtc,
		SetCreationTime,
		SetCreationTimeUtc,
		SetLastAccessTime,
		SetLastAccessTimeUtc,
		SetLastWriteTime,
		SetLastWriteTimeUtc
	}
}
