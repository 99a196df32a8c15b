/*
 * Each test drives one base type through a small worked case and asserts the exact results. Waits
 * on threads and events all carry timeouts, so a lock or updater that blocks wrongly makes an
 * assertion fail rather than stalling the run.
 */
using System;
using System.Threading;
using MELMEREN.CodeCompletion;
using MELMEREN.SourceCode;
using Xunit;
using ReaderWriterLock = MELMEREN.Threading.ReaderWriterLock;

namespace MELMEREN.Tests
{
	// The base types every part rests on: text positions that follow edits, the re-entrant
	// reader/writer lock, and the background updater.
	public class BaseTypesTests
	{
		static TextCoordinates At(int line, int character)
		{
			return new TextCoordinates(line, character);
		}

		[Fact]
		public void PositionsFollowAMultilineInsert()
		{
			// "X\nY" typed at (0,1): the range (0,1)..(0,1) becomes (0,1)..(1,1).
			TextCoordinates start = At(0, 1), end = At(0, 1), newEnd = At(1, 1);
			Assert.Equal(At(0, 0), TextCoordinates.Patch(At(0, 0), start, end, newEnd));
			// A position after the insertion point on the same line moves to the new end's line
			// and keeps its distance from the end: (0,3) is 2 past (0,1), so it lands at (1,1+2).
			Assert.Equal(At(1, 3), TextCoordinates.Patch(At(0, 3), start, end, newEnd));
			// Positions on later lines keep their character and shift down by the number of lines
			// inserted, here one.
			Assert.Equal(At(3, 2), TextCoordinates.Patch(At(2, 2), start, end, newEnd));
			// At the insertion point only a position that sticks to the end moves.
			Assert.Equal(At(0, 1), TextCoordinates.Patch(At(0, 1), start, end, newEnd));
			Assert.Equal(At(1, 1), TextCoordinates.Patch(At(0, 1), start, end, newEnd, true));
		}

		[Fact]
		public void PositionsFollowAMultilineDelete()
		{
			// The text from (1,2) to (3,1) is deleted.
			TextCoordinates start = At(1, 2), end = At(3, 1), newEnd = At(1, 2);
			Assert.Equal(At(1, 1), TextCoordinates.Patch(At(1, 1), start, end, newEnd));
			// A position inside the deleted text collapses onto the start of the deletion, (1,2).
			Assert.Equal(At(1, 2), TextCoordinates.Patch(At(2, 5), start, end, newEnd));
			Assert.Equal(At(1, 2), TextCoordinates.Patch(At(3, 1), start, end, newEnd));
			// On the old end's line a position keeps its distance past the end: (3,4) is 3 past
			// (3,1), so it becomes (1,2+3).
			Assert.Equal(At(1, 5), TextCoordinates.Patch(At(3, 4), start, end, newEnd));
			Assert.Equal(At(2, 7), TextCoordinates.Patch(At(4, 7), start, end, newEnd));
			// Comparison goes by line first and then by character, so (1,9) comes before (2,0)
			// however large the character.
			Assert.True(At(1, 9) < At(2, 0) && At(2, 0) <= At(2, 0) && At(3, 0) > At(2, 9));
		}

		[Fact]
		public void NestedLocationsLieAtTheirParentsPoint()
		{
			var icon = new FixedTextLocation(At(1, 5));
			var insideIcon = new FixedTextLocation(icon, At(0, 10));
			// Although it is nested at (0,10), insideIcon compares at its parent's point (1,5). It
			// therefore lies before (1,8), yet after icon itself.
			Assert.True(TextLocation.Compare(insideIcon, new FixedTextLocation(At(1, 8))) < 0);
			Assert.True(TextLocation.Compare(insideIcon, icon) > 0);
			// A nested location at a zero offset compares equal to its parent.
			Assert.Equal(0, TextLocation.Compare(new FixedTextLocation(icon, TextCoordinates.Zero), icon));
		}

		[Fact]
		public void TheLockingThreadTakesTheLockAgain()
		{
			// Run on a thread of its own so a lock that fails to re-enter fails the test
			// instead of hanging it.
			Exception failure = null;
			var body = new Thread(() =>
			{
				try { LockReentry(); }
				catch (Exception e) { failure = e; }
			});
			body.Start();
			// A false result from Join means the body is still blocked after ten seconds. Most
			// likely the writer did not let its own thread in again.
			Assert.True(body.Join(10000), "the lock did not let its holder in again");
			if (failure != null)
				throw failure;
		}

		static void LockReentry()
		{
			var rwLock = new ReaderWriterLock();
			bool otherThreadRead = false;
			// The other thread only takes a reader. It can finish only once this thread has
			// released every hold on the lock.
			var other = new Thread(() => { using (rwLock.AcquireReader()) otherThreadRead = true; });
			using (rwLock.AcquireWriter())
			{
				// A reader and then a writer are taken on top of the held writer. Both are
				// released before the other thread starts.
				using (rwLock.AcquireReader())
				using (rwLock.AcquireWriter())
				{
				}
				other.Start();
				// The writer is still held after the nested releases.
				Assert.False(other.Join(200));
				Assert.False(otherThreadRead);
			}
			// Once the outer writer is released, the waiting reader gets in.
			Assert.True(other.Join(5000));
			Assert.True(otherThreadRead);
			// A sole reader may also write.
			using (rwLock.AcquireReader())
			using (rwLock.AcquireWriter())
			{
			}
		}

		[Fact]
		public void AWriterWaitsForTheReadersOfOtherThreads()
		{
			var rwLock = new ReaderWriterLock();
			var written = new ManualResetEvent(false);
			Thread writer;
			using (rwLock.AcquireReader())
			{
				writer = new Thread(() => { using (rwLock.AcquireWriter()) written.Set(); });
				writer.Start();
				// The writer thread is still blocked after 300 ms because this thread holds a
				// reader. Leaving the using block releases it, and the write follows.
				Assert.False(written.WaitOne(300));
			}
			Assert.True(written.WaitOne(5000));
			writer.Join();
		}

		private sealed class CountingUpdater : AbstractUpdater
		{
			/// <summary>
			/// Runs is incremented on the updater's thread and read by the test thread, hence the
			/// Interlocked increment below.
			/// </summary>
			public int Runs;
			public int WorkerThreadId;
			public readonly AutoResetEvent UpdatedSignal = new AutoResetEvent(false);

			public CountingUpdater()
			{
				// The test waits on UpdatedSignal to learn that a run has finished.
				Updated += delegate { UpdatedSignal.Set(); };
			}

			protected override void ThreadProcess()
			{
				RestartSignalled = false;
				WorkerThreadId = Thread.CurrentThread.ManagedThreadId;
				Interlocked.Increment(ref Runs);
			}
		}

		[Fact]
		public void AnUpdaterRunsItsWorkInTheBackgroundAndHoldsItWhileSuspended()
		{
			var updater = new CountingUpdater();
			updater.Invalidate();
			Assert.True(updater.UpdatedSignal.WaitOne(5000));
			Assert.Equal(1, updater.Runs);
			// The work ran on a thread other than the test's, so Invalidate does not run it
			// inline.
			Assert.NotEqual(Thread.CurrentThread.ManagedThreadId, updater.WorkerThreadId);

			updater.Suspend();
			updater.Invalidate();
			// While the updater is suspended, the invalidation produces no run within 300 ms. Runs
			// stays 1 until Resume lets the held work go.
			Assert.False(updater.UpdatedSignal.WaitOne(300));
			Assert.Equal(1, updater.Runs);
			updater.Resume();
			Assert.True(updater.UpdatedSignal.WaitOne(5000));
			Assert.Equal(2, updater.Runs);
		}
	}
}
