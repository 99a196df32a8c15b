namespace MELMEREN.SourceCode
{
	/// <summary>
	/// Represents an object that can contain instructions within its body.
	/// </summary>
	public interface IDirectContent
	{
		/// <summary>
		/// Represents the body of a container.
		/// </summary>
		ICodeValue DirectCodeValue
		{
			// Read-only here. Change the body through the returned value's setter.
			get;
		}
	}
}
