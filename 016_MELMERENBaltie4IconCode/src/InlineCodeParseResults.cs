/*
 * Holds the outcome of parsing the inline code sites of one command as parallel arrays indexed by
 * site: origin location, origin position and validity flag, plus an overall flag, the parser
 * errors and an optional object creation type. The arrays are stored as passed in, and the indexed
 * getters expect them to share the length given by Count.
 */
using MELMEREN.Parser;

namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// Results of parsing resulting from inline code in macro concatenations.
	/// Can contain multiple parser errors because a
	/// IconCommand can contain inline code at several points.
	/// </summary>
	internal class InlineCodeParseResults
	{
		private InlineCodeCommand command;
		private InlineCodeParseClassification classification;
		private bool memberAccessSyntaxValid;
		private ParserError[] errors;
		private ParseLocation[] originLocations;
		private int[] originPositions;
		private bool[] valids;
		private bool overallValid;
		private string objectCreationType;

		/// <summary>
		/// Uses an empty string when no object creation type applies.
		/// </summary>
		public InlineCodeParseResults(InlineCodeCommand command, InlineCodeParseClassification classification, bool memberAccessSyntaxValid, ParserError[] errors, ParseLocation[] originLocations, int[] originPositions, bool[] valids, bool overallValid)
			: this(command, classification, memberAccessSyntaxValid, errors, originLocations, originPositions, valids, overallValid, string.Empty)
		{
		}

		public InlineCodeParseResults(InlineCodeCommand command, InlineCodeParseClassification classification, bool memberAccessSyntaxValid, ParserError[] errors, ParseLocation[] originLocations, int[] originPositions, bool[] valids, bool overallValid, string objectCreationType)
		{
			this.command = command;
			this.classification = classification;
			this.memberAccessSyntaxValid = memberAccessSyntaxValid;
			this.errors = errors;
			this.originLocations = originLocations;
			this.originPositions = originPositions;
			this.valids = valids;
			this.overallValid = overallValid;
			this.objectCreationType = objectCreationType;
		}

		public InlineCodeCommand Command
		{
			get { return command; }
		}

		public InlineCodeParseClassification Classification
		{
			get { return classification; }
		}

		public bool MemberAccessSyntaxValid
		{
			get { return memberAccessSyntaxValid; }
		}

		/// <summary>
		/// Counts sites from originLocations alone.
		/// </summary>
		public int Count
		{
			get { return originLocations.Length; }
		}

		public ParserError[] Errors
		{
			get { return errors; }
		}

		/// <summary>
		/// i must lie in 0..Count-1, otherwise the array access throws IndexOutOfRangeException.
		/// </summary>
		public ParseLocation GetOriginLocation(int i)
		{
			return originLocations[i];
		}

		public int GetOriginPosition(int i)
		{
			return originPositions[i];
		}

		public bool IsValid(int i)
		{
			return valids[i];
		}

		/// <summary>
		/// Returns false if the overall flag is false or any site is invalid. With overallValid
		/// true and an empty valids array it returns true.
		/// </summary>
		public bool IsValid()
		{
			if (!overallValid) return false;
			foreach (bool valid in valids)
			{
				if (valid == false) return false;
			}
			return true;
		}

		public string ObjectCreationType
		{
			get { return objectCreationType; }
		}
	}
}
