/*
 * Tracks staleness by object identity: a root holds a handle object, Invalidate swaps in a new
 * one, and a checker compares the root's current handle with the one it last saw; Update re-syncs
 * the checker.
 */
using System;
using System.Diagnostics;

namespace MELMEREN.Debugging
{
	[DebuggerNonUserCode]
	// Intentionally not thread-safe
	// Assumption: The "recentHandle.Target = root.handle" in Update()
	// operation is atomic.
	internal class AccuracyRoot
	{
		public static readonly AccuracyRoot Null = new AccuracyRoot();

		internal volatile object handle = new object();
	}

	[DebuggerNonUserCode]
	internal class InvalidableAccuracyRoot : AccuracyRoot
	{
		public void Invalidate()
		{
			this.handle = new object();
		}
	}

	[DebuggerNonUserCode]
	internal struct AccuracyChecker
	{
		private readonly AccuracyRoot root;
		/// <summary>
		/// The reference is weak, but while it matches, the root keeps the target alive. A
		/// collected target reads as null, which also counts as invalid.
		/// </summary>
		private readonly WeakReference recentHandle;


		public AccuracyChecker(AccuracyRoot root)
		{
			this.root = root;
			this.recentHandle = new WeakReference(this.root.handle);
		}


		public AccuracyRoot Root
		{
			get { return this.root; }
		}

		public bool IsInvalid
		{
			get
			{
				return (this.root.handle != this.recentHandle.Target);
			}
		}

		public void Update()
		{
			this.recentHandle.Target = this.root.handle;
		}
	}
}
