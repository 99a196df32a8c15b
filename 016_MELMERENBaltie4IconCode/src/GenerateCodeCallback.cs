namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// Writes code registered with an <see cref="IconCodeContext"/> (an event handler, a class
	/// initializer, a method header, a field) when the context generates its class.
	/// </summary>
	public delegate void GenerateCodeCallback(GenerateCodeCallbackArgs e);
}
