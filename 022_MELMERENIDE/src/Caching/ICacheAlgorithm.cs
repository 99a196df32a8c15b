/*
 * A contract for a cache that maps object keys to object values, reports a capacity and can return
 * its entries as an array.
 */
namespace MELMEREN.IDE.Caching
{
	public interface ICacheAlgorithm
	{
		int Capacity { get; }

		object GetObject(object key);
		bool IsObjectCached(object key);

		void Remove(object key);
		void Add(object key, object value);

		CachedObject[] GetObjects();

		void Clear();
	}
}
