using System;
using MELMEREN.Localization;
using MELMEREN.SourceCode;

namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// Represents basic class for resolving help.
	/// </summary>
	public abstract class HelpResolverStrategy
	{
		private string param;

		/// <summary>
		/// Gets free parameter.
		/// E.g. the property name.
		/// </summary>
		public string Param
		{
			get { return this.param; }
		}

		/// <summary>
		/// Initializes new instance of HelpResolverStrategy class.
		/// </summary>
		/// <param name="value">Specifies the parameter.</param>
		protected HelpResolverStrategy(string value)
		{
			this.param = value;
		}


		/// <summary>
		/// Maps a lowercase rule name to a strategy; "method" and "objectmethod" are synonyms, as
		/// are "property" and "objectproperty".
		/// </summary>
		static HelpResolverStrategy FromName(string name, string value)
		{
			switch (name)
			{
				case "method":
				case "objectmethod":
					return new HelpResolverStrategyMethod(value);

				case "objectproperty":
				case "property":
					return new HelpResolverStrategyProperty(value);

				case "staticmethod":
					return new HelpResolverStrategyStaticMethod(value);

				case "staticproperty":
					return new HelpResolverStrategyStaticProperty(value);
			}

			// Unknown names throw instead of being skipped, so a misspelt rule aborts the whole
			// Parse.
			throw new ArgumentOutOfRangeException("name", "value = " + value);
		}


		/// <summary>
		/// Parses rules like "staticmethod = A.B # property = C" into two strategies, with names
		/// and values trimmed and names lowercased; null or empty input gives null, not an empty
		/// array.
		/// </summary>
		public static HelpResolverStrategy[] Parse(string value)
		{
			if (value == null || value.Length == 0)
				return null;

			FastArray<HelpResolverStrategy> arrayBuilder = new FastArray<HelpResolverStrategy>();

			foreach (string token in value.Split('#'))
			{
				// Only the first '=' splits, so values may contain '='; tokens without '=' are
				// silently dropped, so input with none yields an empty array.
				int i = token.IndexOf('=');

				if (i != -1)
					arrayBuilder.Add(FromName(token.Substring(0, i).Trim().ToLowerInvariant(), token.Substring(i + 1).Trim()));
			}

			return arrayBuilder.ToArray();
		}
	}

	/// <summary>
	/// Represents an object method dynamic help resolver.
	/// </summary>
	public class HelpResolverStrategyMethod : HelpResolverStrategy
	{
		/// <inheritdoc />
		public HelpResolverStrategyMethod(string value)
			: base(value)
		{
		}
	}

	/// <summary>
	/// Represents an object property dynamic help resolver.
	/// </summary>
	public class HelpResolverStrategyProperty : HelpResolverStrategy
	{
		/// <inheritdoc />
		public HelpResolverStrategyProperty(string value)
			: base(value)
		{
		}
	}

	/// <summary>
	/// Represents a static method dynamic help resolver.
	/// </summary>
	public class HelpResolverStrategyStaticMethod : HelpResolverStrategy
	{
		/// <inheritdoc />
		public HelpResolverStrategyStaticMethod(string value)
			: base(value)
		{
		}
	}

	/// <summary>
	/// Represents a static property dynamic help resolver.
	/// </summary>
	public class HelpResolverStrategyStaticProperty : HelpResolverStrategy
	{
		/// <inheritdoc />
		public HelpResolverStrategyStaticProperty(string value)
			: base(value)
		{
		}
	}
}
