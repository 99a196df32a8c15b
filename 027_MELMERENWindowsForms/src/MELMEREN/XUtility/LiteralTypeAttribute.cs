using System;

namespace MELMEREN.XUtility
{
	/// <summary>
	/// Marks a string parameter whose value names an item of a kind, such as "Model" or "Tile",
	/// so the icon editor offers a picker of that kind for it. The editor finds this attribute by
	/// its full name, MELMEREN.XUtility.LiteralTypeAttribute, and reads <see cref="Type"/>.
	/// </summary>
	[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Property, AllowMultiple = false)]
	public sealed class LiteralTypeAttribute : Attribute
	{
		private readonly string type;

		public LiteralTypeAttribute(string type)
		{
			this.type = type;
		}

		/// <summary>
		/// The kind of item the value names.
		/// </summary>
		public string Type
		{
			get { return this.type; }
		}
	}
}
