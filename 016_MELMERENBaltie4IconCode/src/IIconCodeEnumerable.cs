using System.Collections;

namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// A sequence of icon commands (for instance all icons of a class and its methods).
	/// </summary>
	public interface IIconCodeEnumerable : IEnumerable
	{
	}
}
