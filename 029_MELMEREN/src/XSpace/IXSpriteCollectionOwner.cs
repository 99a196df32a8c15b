/*
 * Owner callbacks for a sprite collection: insert, remove, set and clear each have a hook plus a
 * matching Complete hook, and each receives the index and the sprites involved; SyncRoot supplies
 * a lock object.
 */
namespace MELMEREN.XSpace
{
	public interface IXSpriteCollectionOwner
	{
		void OnSpriteInsert(int index, XSprite value);
		void OnSpriteInsertComplete(int index, XSprite value);
		void OnSpriteRemove(int index, XSprite value);
		void OnSpriteRemoveComplete(int index, XSprite value);
		void OnSpriteSet(int index, XSprite oldValue, XSprite newValue);
		void OnSpriteSetComplete(int index, XSprite oldValue, XSprite newValue);
		void OnSpritesClear();
		void OnSpritesClearComplete();
		object SyncRoot{get;}
	}
}
