namespace MELMEREN.Baltie4.IconCode
{
	using MELMEREN.Localization;
	using MELMEREN.SourceCode.UserData;

	/// <summary>
	/// Represents possible format and their descrition to visualize it in dialogs
	/// </summary>
	public struct DateTimeFormatInfo
	{
		/// <summary>
		/// Represents an empty format info.
		/// </summary>
		public static DateTimeFormatInfo Empty = new DateTimeFormatInfo( null, null );

		private readonly string formatInput;
		private readonly string description;

		/// <summary>
		/// Gets whether the object is an empty.
		/// </summary>
		public bool IsEmpty
		{
			get 
			{ 
				// Only formatInput decides emptiness, so an info with a format but no description
				// is not empty. Empty entries act as separators in the format lists.
				return this.formatInput == null;
			}
		}

		/// <summary>
		/// Gets the format input
		/// </summary>
		public string FormatInput
		{
			get { return this.formatInput; } 
		}

		/// <summary>
		/// Gets the description of the format input
		/// </summary>
		public string Description
		{
			get { return this.description; } 
		}

		/// <summary>
		/// Constructs a <see cref="DateTimeFormatInfo"/> to compare with
		/// </summary>
		/// <param name="formatInput">The format input.</param>
		/// <param name="description">The description of the input format.</param>
		public DateTimeFormatInfo( string formatInput, string description ) 
		{
			this.description = description;
			this.formatInput = formatInput;
		}

		/// <exclude/>
		public override bool Equals(object obj)
		{
			if( obj is DateTimeFormatInfo )
			{
				DateTimeFormatInfo other = (DateTimeFormatInfo) obj;
				return other.description == description && this.formatInput == other.formatInput;
			}
			return false;
		}

		/// <exclude/>
		public override int GetHashCode()
		{
			// When either string is null the hash is 0, which keeps Empty usable as a key and
			// stays consistent with Equals.
			if( this.formatInput == null || this.description == null )
				return 0;
			return this.formatInput.GetHashCode() ^ this.description.GetHashCode();
		} 
	}
}
