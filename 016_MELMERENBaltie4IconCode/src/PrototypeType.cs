namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// How a prototype icon (IconPrototypes.xml) is turned into C#: which member form its
	/// MethodCall templates fill in.
	/// </summary>
	public enum PrototypeType
	{
		/// <summary>
		/// A static method call: Type.Method(arguments).
		/// </summary>
		StaticMethod = 0,
		/// <summary>
		/// A static property: Type.Property.
		/// </summary>
		StaticProperty,
		/// <summary>
		/// A method of the object on the left: object.Method(arguments).
		/// </summary>
		ObjectMethod,
		/// <summary>
		/// A property of the object on the left: object.Property.
		/// </summary>
		ObjectProperty,
		/// <summary>
		/// A conversion of the object on the left to a string.
		/// </summary>
		ToString,
		/// <summary>
		/// A transformation of the value after the icon (or of the arguments in brackets) by the
		/// call template.
		/// </summary>
		Transformation,
		/// <summary>
		/// A text token put into the output as it is.
		/// </summary>
		StringToken
	}
}
