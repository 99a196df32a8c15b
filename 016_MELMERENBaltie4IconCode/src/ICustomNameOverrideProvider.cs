namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// An icon whose XML element name is not taken from the name table but from the icon itself
	/// (prototype icons use their prototype name).
	/// </summary>
	public interface ICustomNameOverrideProvider
	{
		/// <summary>
		/// The element name the icon is saved under.
		/// </summary>
		string GetNameOverride();
	}
}
