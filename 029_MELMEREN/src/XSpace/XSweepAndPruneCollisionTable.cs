using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace MELMEREN.XSpace {
	/// <summary>
	/// A three-dimensional collision detection table that employs the sweep and prune algorithm.
	/// </summary>
	internal class XSweepAndPruneCollisionTable {






		//
		//  Nested types
		//




		//  *****--XSweepAndPruneCollisionTable.SpriteBoundingIntervalLimit--*****
		/// <summary>Lower or upper bound of a sprite's bounding box projection on one axis.</summary>
		internal class SpriteBoundingIntervalLimit {

			//
			//  Constructors
			//
			/// <summary>Initializes a new instance.</summary>
			/// <param name="sprite">The sprite that owns the limit.</param>
			/// <param name="minmax">0 if the limit is the min or 1 if the limit is the max.</param>
			public SpriteBoundingIntervalLimit(XSprite sprite, int minmax) {
				if (sprite == null) throw new ArgumentNullException("sprite");
				if (minmax < 0 || minmax > 1) throw new ArgumentOutOfRangeException("minmax", minmax, string.Empty);
				Sprite = sprite;
				MinMax = (byte)minmax;
			}



			//
			//  Properties
			//
			/// <summary>The next limit in the list of limits.</summary>
			public SpriteBoundingIntervalLimit Next { get { return next; } set { next = value; } }
			SpriteBoundingIntervalLimit next;
			/// <summary>The previous limit in the list of limits.</summary>
			public SpriteBoundingIntervalLimit Prev { get { return prev; } set { prev = value; } }
			SpriteBoundingIntervalLimit prev;



			//
			//  Fields
			//
			/// <summary>The sprite that owns the limit.</summary>
			public XSprite Sprite;
			/// <summary>The position of the limit in the list of limits.</summary>
			public float Value;
			/// <summary>Specifies the minimum or the maximum of the bounding volume.</summary>
			public byte MinMax;

		}







		//  *****--XSweepAndPruneCollisionTable.SpriteBoundingIntervalLimits--*****
		/// <summary>Three-dimensional bounding box limits of a sprite.</summary>
		internal struct SpriteBoundingIntervalLimits {



			//
			//  Static fields
			//
			/// <summary>
			/// An empty instance.
			/// </summary>
			public static readonly SpriteBoundingIntervalLimits Null;



			//
			//  Properties
			//
			/// <summary>The indexer allows the three limits on the three dimensions to be accessed using an index from 0 to 2.</summary>
			public SpriteBoundingIntervalLimit this[int i] {
				get {
					switch (i) {
						case 0: return X;
						case 1: return Y;
						case 2: return Z;
						default: throw new ArgumentOutOfRangeException("i", i, string.Empty);
					}
				}
				set {
					switch (i) {
						case 0: X = value; break;
						case 1: Y = value; break;
						case 2: Z = value; break;
						default: throw new ArgumentOutOfRangeException("i", i, string.Empty);
					}
				}
			}



			//
			//  Fields
			//
			/// <summary>The limits on the X axis.</summary>
			public SpriteBoundingIntervalLimit X;
			/// <summary>The limits on the Y axis.</summary>
			public SpriteBoundingIntervalLimit Y;
			/// <summary>The limits on the Z axis.</summary>
			public SpriteBoundingIntervalLimit Z;
		}







		//  *****--XSweepAndPruneCollisionTable.SpriteBoundingIntervalLimitList--*****
		/// <summary>An ordered doubly linked list of sprite bounding box limits.</summary>
		internal class SpriteBoundingIntervalLimitList {




			//
			//  Methods
			//
			/// <summary>Removes a limit from a sprite limit list.</summary>
			public void Remove(SpriteBoundingIntervalLimit value) {
				lock (SyncRoot)
				lock (value) {
					// A limit with no neighbours is treated as not in the list, unless it is the
					// only element of the list, its head.
					if (value.Prev != null || value.Next != null || value == first) {
						var value_Next = value.Next;
						var value_Prev = value.Prev;
						if (value == first) first = value_Next;
						if (value == last) last = value_Prev;
						if (value_Prev != null) value_Prev.Next = value_Next;
						if (value_Next != null) value_Next.Prev = value_Prev;
						value.Next = value.Prev = null;
						count--;
					}
				}

			}



			/// <summary>Inserts a limit after an element of a sprite limit list.</summary>
			public void InsertAfter(SpriteBoundingIntervalLimit element, SpriteBoundingIntervalLimit value) {

				lock (SyncRoot)
				lock (value) {
					if (first == null) {
						first = last = value;
						value.Next = value.Prev = null;
					} else {

						// A null element means the value goes at the head. The call in
						// InsertBefore with null calls InsertAfter(last), so the two never recurse
						// into each other endlessly while the list is not empty.
						if (element == null) {
							InsertBefore(first, value);
							return;
						}

						var element_Next = element.Next;
						value.Next = element_Next;
						if (element_Next != null) element_Next.Prev = value;

						element.Next = value;
						value.Prev = element;

						// When appending after the tail, the tail moves to the new value.
						if (element == last) last = value;
					}

					count++;
				}
			}



			/// <summary>Inserts a limit before an element of a sprite limit list.</summary>
			public void InsertBefore(SpriteBoundingIntervalLimit element, SpriteBoundingIntervalLimit value) {
				lock (SyncRoot)
				lock (value) {
					if (first == null) {
						first = last = value;
						value.Next = value.Prev = null;
					} else {

						if (element == null) {
							InsertAfter(last, value);
							return;
						}

						var element_Prev = element.Prev;
						value.Prev = element_Prev;
						if (element_Prev != null) element_Prev.Next = value;

						element.Prev = value;
						value.Next = element;

						// When inserting before the head, the head moves to the new value.
						if (element == first) first = value;
					}

					count++;
				}
			}



			//
			//  Properties
			//
			/// <summary>The first element in the list.</summary>
			public SpriteBoundingIntervalLimit First { get { return first; } }
			SpriteBoundingIntervalLimit first;
			/// <summary>The last element in the list.</summary>
			public SpriteBoundingIntervalLimit Last { get { return last; } }
			SpriteBoundingIntervalLimit last;
			/// <summary>The number of elements in the list.</summary>
			public int Count { get { return count; } }
			int count;
			/// <summary>An object that can be used to synchronize access to the list.</summary>
			public object SyncRoot { get { return this; } }



			//
			//  Methods
			//
			/// <summary>[Debug only] Walks through the list of limits.</summary>
			[Conditional("DEBUG")]
			public void Dump() {
				lock (SyncRoot)
				for (var limit = first; limit != null; limit = limit.Next) {
				}
			}
		}







		//
		//  Fields
		//
		/// <summary>A limit list for each axis.</summary>
		SpriteBoundingIntervalLimitList[] limitLists;
		/// <summary>The collision pair table to update when collision detection is performed.</summary>
		CollisionPairTable pairTable;
		/// <summary>A doubly linked list of the sprites that have moved (that is needed for optimization).</summary>
		XSprite movingList;
		/// <summary>The world whose sprites will be handled.</summary>
		XWorld world;



		//
		//  Static fields
		//
		static readonly HashSet<XSprite> __addCollisionPair = new HashSet<XSprite>(32);
		static HashSet<XSprite>.Enumerator __addCollisionPairEnum;

		static readonly HashSet<XSprite> __removeCollisionPair = new HashSet<XSprite>(32);
		static HashSet<XSprite>.Enumerator __removeCollisionPairEnum;



		//
		//  Properties
		//
		/// <summary>An object that can be used to synchronize access to the collision table.</summary>
		public object SyncRoot { get { return this; } }







		//
		//  Constructors
		//
		/// <summary>Initializes a new instance.</summary>
		public XSweepAndPruneCollisionTable(XWorld world) {

			if (world == null) throw new ArgumentNullException("world");
			this.world = world;



			// *** Create and setup the collision pair table

			pairTable = new CollisionPairTable();




			// *** Create the three sprite bounding box sprite limit lists

			limitLists = new SpriteBoundingIntervalLimitList[3];
			for (var i = 0; i < 3; i++) limitLists[i] = new SpriteBoundingIntervalLimitList();
		}






		//
		//  Methods
		//
		/// <summary>Adds a sprite to the list of moving sprites.</summary>
		public void AddMoving(XSprite sprite) {
			XSprite moving_Prev;

			lock (sprite.SyncRoot)
			lock (SyncRoot) {
				if (movingList == null) {
					movingList = moving_Prev = sprite;
				} else {
					// The moving list is circular. movingList.cdMovingPrev is its tail, so the new
					// sprite goes in between the tail and the head.
					moving_Prev = movingList.cdMovingPrev;
					moving_Prev.cdMovingNext = sprite;
					movingList.cdMovingPrev = sprite;
				}

				sprite.cdMovingPrev = moving_Prev;
				sprite.cdMovingNext = movingList;
			}

		}



		/// <summary>Removes a sprite from the list of moving sprites.</summary>
		public void RemoveMoving(XSprite sprite) {

			lock (sprite.SyncRoot)
			lock (SyncRoot) {
				// The unlinking assumes the sprite is in the moving list, so its cdMoving links
				// must not be null.
				sprite.cdMovingPrev.cdMovingNext = sprite.cdMovingNext;
				sprite.cdMovingNext.cdMovingPrev = sprite.cdMovingPrev;

				if (movingList == sprite) {
					// A sprite that is its own predecessor was the only element, so the list
					// becomes empty.
					if (sprite.cdMovingPrev == sprite) movingList = null;
					else movingList = sprite.cdMovingNext;
				}

				sprite.cdMovingNext = sprite.cdMovingPrev = null;
			}

		}



		/// <summary>Removes all sprites from the list of moving sprites.</summary>
		public void ClearMoving() {

			// Checked before locking because an empty list has no sprite to lock on.
			if (movingList == null) return;

			lock (movingList.SyncRoot)
			lock (SyncRoot) {
				var s = movingList;

				// Clearing the links makes IsInMovingList false for every sprite that was in the
				// list.
				do {
					var s_next = s.cdMovingNext;
					s.cdMovingNext = s.cdMovingPrev = null;
					s = s_next;
				} while (s != movingList);

				movingList = null;
			}

		}




		/// <summary>Adds a sprite to the collision detection table.</summary>
		void __Add(XSprite sprite, double time, bool empty) {
			if (!empty) {
				var cdMin = sprite.cdMin;

				// Limit objects are made once per sprite and reused on later adds. Here i is min
				// (0) or max (1) and j is the axis.
				if (cdMin.X == null) {
					for (var i = 0; i < 2; i++)
					for (var j = 0; j < 3; j++) {
						sprite.cdSetLimits(j, i, new SpriteBoundingIntervalLimit(sprite, i));
					}
				}

				for (var i = 0; i < 2; i++)
				for (var j = 0; j < 3; j++) {
					sprite.cdGetLimits(j, i).Value = sprite.cdGetBoundingCoordinate(j, i);
				}


				lock (__addCollisionPair)
				for (var j = 0; j < 3; j++) {
					var limit_Min = sprite.cdGetLimits(j, 0);
					var limit_Max = sprite.cdGetLimits(j, 1);
					var limit_Min_v = limit_Min.Value;
					var limit_Max_v = limit_Max.Value;
					var limitList = limitLists[j];

					__addCollisionPair.Clear();

					var limit = limitList.First;

					// Walk the limits lying below the new min. An open min without its max yet
					// seen means that sprite's interval spans the insertion point, so the set ends
					// up holding exactly the sprites whose intervals contain the new min.
					while (limit != null && limit_Min_v > limit.Value) {
						if (limit.MinMax == 0) __addCollisionPair.Add(limit.Sprite);
						else __addCollisionPair.Remove(limit.Sprite);
						limit = limit.Next;
					}

					// If the walk stopped on limit_Min itself, it is already in place. A null
					// limit makes InsertBefore append at the end of the list.
					if (limit != limit_Min) limitList.InsertBefore(limit, limit_Min);

					// Between the new min and max, every min passed starts an interval that
					// overlaps the new one. Max limits are not removed here, because those
					// intervals already began below the new min and were counted above.
					while (limit != null && limit_Max_v > limit.Value) {
						if (limit.MinMax == 0) __addCollisionPair.Add(limit.Sprite);
						limit = limit.Next;
					}

					if (limit != limit_Max) limitList.InsertBefore(limit, limit_Max);

					__addCollisionPairEnum = __addCollisionPair.GetEnumerator();

					while (__addCollisionPairEnum.MoveNext()) {
						// Pairs are registered per axis j. A returned pair gets its time stamped,
						// and a null return leaves the time untouched.
						var pairs = pairTable.AddPair(sprite, __addCollisionPairEnum.Current, j);
						if (pairs != null) pairs.Time = time;
					}
				}

				sprite.cdInList = true;

			} else sprite.cdInList = false;

			sprite.cdTable = this;
		}




		/// <summary>Adds a sprite to the collision detection table.</summary>
		/// <returns>The number of sprite bounding interval limits added to their lists.</returns>
		public int Add(XSprite sprite, double time) {
			var count = 0;

			lock (sprite.SyncRoot)
			lock (SyncRoot)



			//--- Add the sprite if not already in the collision table

			if (!IsProcessedByTable(sprite)) {

				// A sprite with an empty bounding box is still marked as processed by this table,
				// through cdTable, but it gets no limits in any list.
				__Add(sprite, time, sprite.cdIsBoundingEmpty);

				count++;



				//--- Add the sprite's subsprites

				var subs = sprite.Sprites;
				// Each subsprite adds its own count. A subsprite already in the table adds
				// nothing, so it is never counted twice.
				for (int i = 0, iEnd = subs.Count; i < iEnd; i++) count += Add(subs[i], time);

			}

			return count;
		}




		/// <summary>Updates a sprite's position on all three axis because the sprite has moved.</summary>
		public void Update(XSprite sprite, double time) {

			lock (sprite.SyncRoot)
			lock (SyncRoot) {

				#region // Update the sprite if it's in the collision detection table otherwise add it
				if (sprite.cdInList) lock (__addCollisionPair) {

					for (var dim = 0; dim < 3; dim++) {

						var limit_Min = sprite.cdGetLimits(dim, 0);
						var limit_Max = sprite.cdGetLimits(dim, 1);
						var value_Min = sprite.cdGetBoundingCoordinate(dim, 0);
						var value_Max = sprite.cdGetBoundingCoordinate(dim, 1);
						var limitList = limitLists[dim];

						__addCollisionPair.Clear();
						__removeCollisionPair.Clear();



						// *** Update the limit of possibly moved sprite

						if (value_Min != limit_Min.Value) {

							if (value_Min < limit_Min.Value) {
								var limit = limit_Min.Prev;
								// The min moves left, so every foreign max it crosses starts an
								// overlap on this axis. The add and remove sets cancel each other,
								// so a sprite crossed both ways in one update ends in only one of
								// them.
								while (limit != null && value_Min < limit.Value) {
									// The sprite's own max is skipped, so a sprite is never paired
									// with itself on this axis.
									if (limit.MinMax == 1 && limit.Sprite != limit_Min.Sprite) {
										__addCollisionPair.Add(limit.Sprite);
										__removeCollisionPair.Remove(limit.Sprite);
									}

									limit = limit.Prev;
								}

								// If the walk stopped at the old predecessor, the order already
								// holds and no relinking is needed. A null limit makes InsertAfter
								// put limit_Min at the head.
								if (limit != limit_Min.Prev) {
									limitList.Remove(limit_Min);
									limitList.InsertAfter(limit, limit_Min);
								}
							} else {
								var limit = limit_Min.Next;
								// The min moves right, so every foreign max it passes ends an
								// overlap.
								while (limit != null && value_Min > limit.Value) {
									if (limit.MinMax == 1 && limit.Sprite != limit_Min.Sprite) {
										__removeCollisionPair.Add(limit.Sprite);
										__addCollisionPair.Remove(limit.Sprite);
									}

									limit = limit.Next;
								}
								if (limit != limit_Min.Next) {
									limitList.Remove(limit_Min);
									limitList.InsertBefore(limit, limit_Min);
								}
							}

							// The stored value is written only after the list walks, because the
							// walks compare the new value against the old position in the list.
							limit_Min.Value = value_Min;
						}



						// *** Update the limit of possibly moved bounding box

						if (value_Max != limit_Max.Value) {
							if (value_Max < limit_Max.Value) {
								var limit = limit_Max.Prev;
								// The max moves left, so every foreign min it passes back over
								// ends an overlap.
								while (limit != null && value_Max < limit.Value) {

									if (limit.MinMax == 0 && limit.Sprite != limit_Max.Sprite) {
										__removeCollisionPair.Add(limit.Sprite);
										__addCollisionPair.Remove(limit.Sprite);
									}

									limit = limit.Prev;
								}

								if (limit != limit_Max.Prev) {
									limitList.Remove(limit_Max);
									limitList.InsertAfter(limit, limit_Max);
								}
							} else {
								var limit = limit_Max.Next;
								// The max moves right, so every foreign min it passes starts an
								// overlap, unless the min has just passed that sprite's max: then
								// the sprite jumped past it, the two marks cancel and the intervals
								// stay apart.
								while (limit != null && value_Max > limit.Value) {

									if (limit.MinMax == 0 && limit.Sprite != limit_Max.Sprite && !__removeCollisionPair.Remove(limit.Sprite)) {
										__addCollisionPair.Add(limit.Sprite);
									}

									limit = limit.Next;
								}
								if (limit != limit_Max.Next) {
									limitList.Remove(limit_Max);
									limitList.InsertBefore(limit, limit_Max);
								}
							}

							limit_Max.Value = value_Max;
						}


						// Removals are applied before additions for each axis, and both use the
						// one shared enumerator of each static set. That is why all of this runs
						// under the lock on __addCollisionPair.
						var removeCount = __removeCollisionPair.Count;
						__removeCollisionPairEnum = __removeCollisionPair.GetEnumerator();

						while (__removeCollisionPairEnum.MoveNext()) {
							var s = __removeCollisionPairEnum.Current;
							pairTable.RemovePair(sprite, s, dim);
							removeCount--;
						}


						var addCount = __addCollisionPair.Count;
						__addCollisionPairEnum = __addCollisionPair.GetEnumerator();

						while (__addCollisionPairEnum.MoveNext()) {
							var s = __addCollisionPairEnum.Current;

							var pairs = pairTable.AddPair(sprite, s, dim);
							if (pairs != null) pairs.Time = time;

							addCount--;
						}
					}



				} else
				#endregion


				#region // Add the sprite to the collision detection table

				{

					// A sprite not yet in the lists is added only once its bounding box is not
					// empty. Otherwise it stays out of the lists.
					if (!sprite.cdIsBoundingEmpty) {
						__Add(sprite, time, false);
					}
				}
				#endregion

			}
		}



		/// <summary>Removes a sprite from the collision detection table.</summary>
		private void __Remove(XSprite sprite) {
			if (sprite.cdInList) {
				var cdMin = sprite.cdMin;

				for (var i = 0; i < 2; i++)
				for (var j = 0; j < 3; j++) {
					var limit = sprite.cdGetLimits(j, i);
					// The null check covers a sprite whose limits were never made.
					if (limit != null) limitLists[j].Remove(limit);
				}

				// All pairs involving the sprite are dropped together with its limits, so no stale
				// pair is left pointing to it.
				pairTable.RemoveAllPairs(sprite);
			}

			sprite.cdInList = false;
			sprite.cdTable = null;
		}



		/// <summary>Removes a sprite from the collision detection table.</summary>
		public void Remove(XSprite sprite) {

			lock (sprite.SyncRoot)
			lock (SyncRoot) {

				// *** Remove the sprite from the collision table

				if (IsProcessedByTable(sprite)) {
					__Remove(sprite);
				}



				// *** Remove the sprite's subsprites

				var subs = sprite.Sprites;
				// The subsprites are removed even when the parent itself was not in this table.
				for (int i = 0, iEnd = subs.Count; i < iEnd; i++) Remove(subs[i]);

			}
		}




		/// <summary>Removes a sprite from the collision detection table.</summary>
		internal void NotifySpriteRemoved(XSprite sprite) {
			lock (sprite.SyncRoot)
			lock (SyncRoot) {

				// *** Remove from moving list

				if (IsInMovingList(sprite)) RemoveMoving(sprite);



				// *** Remove the sprite from the collision table

				if (IsProcessedByTable(sprite)) {
					__Remove(sprite);
				}

			}
		}



		/// <summary>Determines whether a sprite is in a list of moving sprites.</summary>
		public static bool IsInMovingList(XSprite sprite) {
			return sprite.cdMovingNext != null;
		}



		/// <summary>Determines whether a sprite is in the collision detection table.</summary>
		public bool IsProcessedByTable(XSprite sprite) {
			return sprite.cdTable == this;
		}






		/// <summary>Performs all necessary updates but does not process collisions.</summary>
		public void UpdateCollisions(XSprite rootSprite, double time) {
			lock (rootSprite.SyncRoot)
			lock (SyncRoot) {
				var addCount = 0;
				var updateCount = 0;
				var updateListCount = 0;

				if (movingList != null) {
					var sprite = movingList;

					do {
						updateListCount++;
						// cdMovingProcessed keeps a sprite that is listed more than once from
						// being updated twice in one pass. It is set to true here and is never
						// reset in this class.
						if (!sprite.cdMovingProcessed) {
							if (IsProcessedByTable(sprite)) {
								Update(sprite, time);
								updateCount++;
							} else addCount += Add(sprite, time);
						}
						sprite.cdMovingProcessed = true;
						sprite = sprite.cdMovingNext;
					} while (sprite != movingList);
				}
			}
		}



		/// <summary>Handles collisions between all sprites registered in the table that satisfy the given constraints.</summary>
		/// <param name="rootSprite">The root sprite of the world.</param>
		/// <param name="time">Current global time.</param>
		/// <param name="baseSprite">The optional base sprite whose subsprites may be filtered.</param>
		/// <param name="movingOnly">If set to <c>true</c> only collisions with moving sprites will be handled. Collisions of 
		/// non-moving sprites with other non-moving sprites will be ignored.</param>
		/// <param name="handler">The custom collision handler.</param>
		public void HandleCollisions(XSprite rootSprite, double time, XSprite baseSprite, bool movingOnly, XSpriteCollisionHandler handler) {

			lock (rootSprite.SyncRoot)
			lock (SyncRoot) {
				if (movingList != null) {
					var sprite = movingList;

					do {
						// With no baseSprite, every sprite passes the filter.
						var filter = baseSprite == null || sprite.IsSubordinateOf(baseSprite);

						// When movingOnly is false, sprites outside the filter are still visited,
						// so that pairs whose partner lies under baseSprite can be handed over
						// with the roles swapped.
						if (!movingOnly || filter) {
							if (IsProcessedByTable(sprite)) {
								var collisionPairs = sprite.cdPairs;

								if (collisionPairs != null && collisionPairs.Count > 0) {
									for (int i = 0, iEnd = collisionPairs.Count; i < iEnd; i++) {
										var spritePair = collisionPairs.GetPairSprite(i);
										var collisionInfo = collisionPairs.GetPairInfo(i);

										collisionInfo.ResetBeforeHandling();

										if (filter) {
											// only sprites that are subordinate of baseSprite are handled
											handler(sprite, spritePair, time, collisionInfo);
										} else if (spritePair.IsSubordinateOf(baseSprite)) {
											// only sprites that are not subordinate of baseSprite are handled -> create inverted collision
											handler(spritePair, sprite, time, collisionInfo);
										}

									}
								}
							}
						}

						sprite = sprite.cdMovingNext;
					} while (sprite != movingList);

				} 
			}
		}



		/// <summary>Handles collisions between all sprites registered in the table that are not background sprites.</summary>
		public void CheckCollisions(XSprite rootSprite, double time) {

			lock (rootSprite.SyncRoot)
			lock (SyncRoot) {
				if (movingList != null) {

					// The pairs are brought up to date before any handler runs, so OnCollision
					// sees the current overlaps.
					UpdateCollisions(rootSprite, time);

					var sprite = movingList;

					do {
						if (IsProcessedByTable(sprite)) {
						var collisionPairs = sprite.cdPairs;

						if (collisionPairs != null && collisionPairs.Count > 0) {
							for (int i = 0, iEnd = collisionPairs.Count; i < iEnd; i++) {
								var spritePair = collisionPairs.GetPairSprite(i);
								var collisionInfo = collisionPairs.GetPairInfo(i);

								collisionInfo.ResetBeforeHandling();

								sprite.OnCollision(sprite, spritePair, time, collisionInfo);

								// Inform spritePair only if it is not moving with this sprite's collision pairs, because in this case it would happen that its OnCollision-Handler
								// is called twice, which will most propably cause strange behaviour in the game logic and definitely is not intended (collision handling is done symmetrically)!
								if (!IsInMovingList(spritePair)) {
									spritePair.OnCollision(spritePair, sprite, time, collisionInfo);
								}
							}
						}

						}
						sprite = sprite.cdMovingNext;
					} while (sprite != movingList);

					// The moving list is emptied after the collisions are handled, so the next
					// frame starts with only the sprites that moved since then.
					ClearMoving();
				}
			}
		}
	}

}
