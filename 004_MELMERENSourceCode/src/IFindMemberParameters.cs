namespace MELMEREN.SourceCode
{
	/// <summary>
	/// Encapsules search parameters to be passed to the
	/// search member methods.
	/// </summary>
	public interface IFindMemberParameters
	{
		/// <summary>
		/// Gets or sets the name of the member to search.
		/// </summary>
		string Name
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the match type.
		/// </summary>
		/// <remarks>
		/// <code>
		/// .--------------------------------^
		/// |+------------------------------+|
		/// ||15|14|13|12|11|10| 9| 8| 7| 6| 5| ..|
		/// ||--------------------------------|+-^
		/// ||14|13|12|11|10|9 |8 | | | | | ..| |
		/// |---------------------------- |C||S|
		///                                a a
		///                                s t
		///                                e a
		///                                 r 
		///                                t 
		///                                 |
		///        .------------------------'
		///        |
		///        V
		/// 876543210
		/// ---------|
		/// ||||||||^
		/// |||||||WholeWord
		/// ||||||StartsWith
		/// ||||| 
		/// ||||EndsWith
		/// ||| 
		/// || 
		/// | 
		/// '-Substring
		/// </code>
		/// </remarks>
		FindMemberMatchType MatchType
		{
			// The low byte (MatchFlag, 255) holds the nearness: Substring 0, WholeWord 1,
			// StartsWith 2, EndsWith 3. These are values, not bits, so compare them after masking.
			// CaseSensitive is bit 12 and lies inside StyleFlag (255 << 8), e.g. StartsWith |
			// CaseSensitive = 4098.
			get;
			set;
		}

		/// <summary>
		/// Gets or sets whether the search process
		/// should be stopped as soons as possible.
		/// </summary>
		bool InterruptSearch
		{
			// Setting this asks the search to stop as soon as possible, not at once.
			get;
			set;
		}

		/// <summary>
		/// Occurs whenever an apropiate member is reached.
		/// </summary>
		MemberFoundDelegate MemberFound
		{
			get;
			set;
		}
	}
}
