/*
 * Wraps a set of IconCommandMatchOptions flags and exposes two of them as booleans, each true when
 * its bit is set; Options can be replaced after construction.
 */
namespace MELMEREN.Baltie4.IconCode
{
	public class IconCommandMatchSettings
	{
		IconCommandMatchOptions options;

		public bool MatchIconTypeOnly
		{
			get
			{
				return (options & IconCommandMatchOptions.MatchIconTypeOnly) == IconCommandMatchOptions.MatchIconTypeOnly;
			}
		}

		public bool MatchCase
		{
			get
			{
				return (options & IconCommandMatchOptions.MatchCase) == IconCommandMatchOptions.MatchCase;
			}
		}

		public IconCommandMatchOptions Options
		{
			get
			{
				return options;
			}
			set
			{
				if (value != options)
				{
					options = value;
				}
			}
		}

		public IconCommandMatchSettings(IconCommandMatchOptions options)
		{
			Options = options;
		}
	}
}
