using System;
using System.Collections.Generic;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// The pairs of sprites whose bounding intervals overlap, per axis. A pair collides when its
	/// intervals overlap on all three axes; then each sprite of the pair lists the other in its
	/// <see cref="XSprite.cdPairs"/>.
	/// </summary>
	internal class CollisionPairTable
	{
		/// <summary>
		/// The sprites one sprite collides with, each with the information of that collision.
		/// </summary>
		internal class SpritePairs
		{
			private readonly List<XSprite> sprites = new List<XSprite>();
			private readonly List<XCollisionInfo> infos = new List<XCollisionInfo>();

			/// <summary>Number of colliding sprites.</summary>
			public int Count
			{
				get { return sprites.Count; }
			}

			/// <summary>The <paramref name="i"/>-th colliding sprite.</summary>
			public XSprite GetPairSprite(int i)
			{
				return sprites[i];
			}

			/// <summary>The information of the collision with the <paramref name="i"/>-th sprite.</summary>
			public XCollisionInfo GetPairInfo(int i)
			{
				return infos[i];
			}

			internal void Add(XSprite sprite, XCollisionInfo info)
			{
				sprites.Add(sprite);
				infos.Add(info);
			}

			internal void Remove(XSprite sprite)
			{
				int i = sprites.IndexOf(sprite);
				if (i < 0) return;
				sprites.RemoveAt(i);
				infos.RemoveAt(i);
			}
		}

		private class Entry
		{
			public XSprite A;
			public XSprite B;
			/// <summary>Bit d is set while the intervals overlap on axis d.</summary>
			public int Axes;
			public XCollisionInfo Info;
		}

		private const int AllAxes = 7;
		private readonly Dictionary<long, Entry> entries = new Dictionary<long, Entry>();

		private static long Key(XSprite a, XSprite b)
		{
			int x = a.Id, y = b.Id;
			if (x > y) { int t = x; x = y; y = t; }
			return ((long)x << 32) | (uint)y;
		}

		private static SpritePairs PairsOf(XSprite sprite)
		{
			if (sprite.cdPairs == null) sprite.cdPairs = new SpritePairs();
			return sprite.cdPairs;
		}

		/// <summary>
		/// Notes that the intervals of <paramref name="a"/> and <paramref name="b"/> overlap on
		/// axis <paramref name="axis"/>.
		/// </summary>
		/// <returns>The collision information when the pair now overlaps on all axes for the
		/// first time; otherwise null.</returns>
		public XCollisionInfo AddPair(XSprite a, XSprite b, int axis)
		{
			if (a == b) return null;
			long key = Key(a, b);
			Entry entry;
			if (!entries.TryGetValue(key, out entry)) {
				entry = new Entry();
				entry.A = a;
				entry.B = b;
				entries.Add(key, entry);
			}
			bool wasColliding = entry.Axes == AllAxes;
			entry.Axes |= 1 << axis;
			if (wasColliding || entry.Axes != AllAxes) return null;
			entry.Info = new XCollisionInfo();
			PairsOf(entry.A).Add(entry.B, entry.Info);
			PairsOf(entry.B).Add(entry.A, entry.Info);
			return entry.Info;
		}

		/// <summary>
		/// Notes that the intervals of <paramref name="a"/> and <paramref name="b"/> no longer
		/// overlap on axis <paramref name="axis"/>; the pair stops colliding.
		/// </summary>
		public void RemovePair(XSprite a, XSprite b, int axis)
		{
			long key = Key(a, b);
			Entry entry;
			if (!entries.TryGetValue(key, out entry)) return;
			if (entry.Axes == AllAxes) Separate(entry);
			entry.Axes &= ~(1 << axis);
			if (entry.Axes == 0) entries.Remove(key);
		}

		/// <summary>
		/// Forgets every pair <paramref name="sprite"/> is in.
		/// </summary>
		public void RemoveAllPairs(XSprite sprite)
		{
			List<long> keys = new List<long>();
			foreach (KeyValuePair<long, Entry> pair in entries) {
				if (pair.Value.A == sprite || pair.Value.B == sprite) {
					if (pair.Value.Axes == AllAxes) Separate(pair.Value);
					keys.Add(pair.Key);
				}
			}
			foreach (long key in keys)
				entries.Remove(key);
		}

		private static void Separate(Entry entry)
		{
			if (entry.A.cdPairs != null) entry.A.cdPairs.Remove(entry.B);
			if (entry.B.cdPairs != null) entry.B.cdPairs.Remove(entry.A);
			entry.Info = null;
		}
	}
}
