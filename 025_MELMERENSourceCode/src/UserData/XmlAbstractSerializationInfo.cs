/*
 * Base contract for mapping objects to string ids and back during XML serialization, with a
 * disposable lifetime.
 */
namespace MELMEREN.SourceCode.UserData
{
	public abstract class XmlAbstractSerializationInfo : DisposableObject
	{
		public abstract string GetObjectId(object value);
		public abstract void RegisterObjectId(object value, string id);
		public abstract object GetObject(string id);
		public abstract string NextId { get; }
	}
}
