using System;
using System.Drawing;
using Microsoft.DirectX;
using MELMEREN.XUtility;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// A world: a tree of sprites under <see cref="RootSprite"/> that lives on its own
	/// <see cref="Timer"/>. The space's render thread calls <see cref="Animate"/> once a frame:
	/// the sprites move by their velocities and auto-rotations for the time passed, and then
	/// sprites whose bounding boxes meet are told of the collision.
	/// </summary>
	public class XWorld : XDisposableObject
	{
		/// <summary>
		/// How many texture tiles a billboard of one unit shows, in worlds that do not say otherwise.
		/// </summary>
		public static readonly SizeF DefaultTextureTilesScale = new SizeF(1f, 1f);

		private readonly XSprite rootSprite;
		private readonly XTimer timer = new XTimer();
		private readonly XSweepAndPruneCollisionTable collisionTable;
		private bool enableCollisionDetection = true;
		private Color ambientLight = Color.FromArgb(255, 64, 64, 64);
		private SizeF textureTilesScale = DefaultTextureTilesScale;
		private double lastTime;

		/// <summary>
		/// Creates an empty world; the space's render thread animates it once it is put into the
		/// space with <see cref="XSpace.Add(XWorld)"/>. The timer is stopped: the world stands
		/// still until it is started.
		/// </summary>
		public XWorld()
		{
			rootSprite = new XSprite();
			rootSprite.Name = "Root";
			rootSprite.world = this;
			collisionTable = new XSweepAndPruneCollisionTable(this);
		}

		/// <summary>The sprite all sprites of the world are under.</summary>
		public XSprite RootSprite
		{
			get { return rootSprite; }
		}

		/// <summary>Puts <paramref name="sprite"/> into the world, under <see cref="RootSprite"/>.</summary>
		public void Add(XSprite sprite)
		{
			rootSprite.Add(sprite);
		}

		/// <summary>The world's time; sprites move only while it runs.</summary>
		public XTimer Timer
		{
			get { return timer; }
		}

		/// <summary>Whether sprites are told when their bounding boxes meet.</summary>
		public bool EnableCollisionDetection
		{
			get { return enableCollisionDetection; }
			set
			{
				lock (SyncRoot) {
					if (enableCollisionDetection == value) return;
					enableCollisionDetection = value;
					if (value) collisionTable.Add(rootSprite, timer.SampleTime);
					else collisionTable.Remove(rootSprite);
				}
			}
		}

		/// <summary>Light that reaches every surface of the world.</summary>
		public Color AmbientLight
		{
			get { return ambientLight; }
			set { ambientLight = value; }
		}

		/// <summary>How many texture tiles a billboard of one unit shows.</summary>
		public SizeF TextureTilesScale
		{
			get { return textureTilesScale; }
			set { textureTilesScale = value; }
		}

		/// <summary>
		/// One step of the world: samples the timer, moves every sprite by the time passed since
		/// the previous step and reports the collisions of the sprites that moved.
		/// </summary>
		public void Animate()
		{
			lock (SyncRoot) {
				if (IsDisposed) return;
				timer.Sample();
				double time = timer.SampleTime;
				double timeDiff = time - lastTime;
				if (timeDiff < 0) timeDiff = 0;
				lastTime = time;
				rootSprite.Animate(time, timeDiff);
				if (enableCollisionDetection)
					collisionTable.CheckCollisions(rootSprite, time);
			}
		}

		/// <summary>Called after <paramref name="sprite"/> came into the world.</summary>
		internal void OnSpriteAdded(XSprite sprite)
		{
			if (enableCollisionDetection)
				collisionTable.Add(sprite, timer.SampleTime);
		}

		/// <summary>Called before <paramref name="sprite"/> leaves the world.</summary>
		internal void OnSpriteRemoved(XSprite sprite)
		{
			RemoveFromCollisions(sprite);
		}

		private void RemoveFromCollisions(XSprite sprite)
		{
			collisionTable.NotifySpriteRemoved(sprite);
			foreach (XSprite sub in sprite.Sprites.ToArray())
				RemoveFromCollisions(sub);
		}

		/// <summary>Takes the world out of the space and disposes its sprites.</summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && !IsDisposed) {
				if (XSpace.Contains(this)) XSpace.Remove(this);
				rootSprite.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
