/*
 * Drives DefaultUndoRedoStorage with a small insert operation on a StringBuilder, where the change
 * is made first and then recorded. Record wraps a single operation in its own transaction. Lone
 * inserts that continue each other are joined by the operation's merger until FlushOperationMerger
 * ends the run. The tests also cover redo being cleared and position snapshots that can ignore
 * non-modifying steps.
 */
using System.Text;
using MELMEREN.Threading;
using MELMEREN.UndoManagement;
using Xunit;

namespace MELMEREN.Tests
{
	// The undo history (026): operations are recorded after their change was made; a committed
	// outermost transaction is one step; a lone insert that continues the previous one merges into it.
	public class UndoStorageTests
	{
		// Inserts text at a position of a StringBuilder; mergeable with inserts that continue it.
		private class Insert : AbstractUndoRedoStorageOperation
		{
			public readonly StringBuilder Text;
			/// <summary>
			/// At and Inserted can change because a flush of the merger widens the first insert to
			/// cover the whole run.
			/// </summary>
			public int At;
			public string Inserted;

			public Insert(StringBuilder text, int at, string inserted)
			{
				Text = text; At = at; Inserted = inserted;
			}

			// Makes the change and returns the operation that records it.
			public static Insert Type(StringBuilder text, int at, string inserted)
			{
				text.Insert(at, inserted);
				return new Insert(text, at, inserted);
			}

			public override void Perform(object invoker) { Text.Insert(At, Inserted); }

			/// <summary>
			/// Removes exactly the inserted length at the same position, so rolling back in reverse
			/// order restores the earlier text.
			/// </summary>
			public override void Rollback(object invoker) { Text.Remove(At, Inserted.Length); }

			public override IUndoRedoStorageOperationMerger CreateMerger() { return new Merger(this); }

			private class Merger : IUndoRedoStorageOperationMerger
			{
				private readonly Insert first;
				private readonly StringBuilder buffer;

				/// <summary>
				/// The buffer starts with the first insert's text and collects the text of each
				/// insert that continues it.
				/// </summary>
				public Merger(Insert first) { this.first = first; buffer = new StringBuilder(first.Inserted); }

				public bool Merge(IUndoRedoStorageOperation subsequentOperation)
				{
					Insert next = subsequentOperation as Insert;
					// An insert continues the run only if it starts right after all the text
					// collected so far. With "a" at 0, "b" at 1 and "c" at 2 merge, but "-" at 0
					// does not.
					if (next == null || next.At != first.At + buffer.Length) return false;
					buffer.Append(next.Inserted);
					return true;
				}

				/// <summary>
				/// Writes the collected text into the first operation, so a single rollback removes
				/// the whole run.
				/// </summary>
				public void Flush() { first.Inserted = buffer.ToString(); }
			}
		}

		private static void Record(IUndoRedoStorage storage, IUndoRedoStorageOperation operation)
		{
			IUndoRedoStorageTransaction transaction = storage.BeginTransaction();
			transaction.Add(operation);
			transaction.Commit(null);
		}

		[Fact]
		public void TransactionOfTwoOperationsIsUndoneAndRedoneAsOneStep()
		{
			var text = new StringBuilder("ac");
			var storage = new DefaultUndoRedoStorage(new ReaderWriterLock());
			IUndoRedoStorageTransaction transaction = storage.BeginTransaction();
			transaction.Add(Insert.Type(text, 1, "b"));
			// Flushed so the second insert is not offered to the first one's merger; both still
			// form one step because they share the transaction.
			storage.FlushOperationMerger();
			transaction.Add(Insert.Type(text, 0, "x"));
			transaction.Commit(null);
			Assert.Equal("xabc", text.ToString());

			// Rollback runs in reverse: the "x" at 0 goes first, then the "b" at 1, giving back
			// "ac".
			storage.Undo(null);
			Assert.Equal("ac", text.ToString());
			Assert.False(storage.CanUndo);
			Assert.True(storage.CanRedo);

			storage.Redo(null);
			Assert.Equal("xabc", text.ToString());
			Assert.True(storage.CanUndo);
			Assert.False(storage.CanRedo);
		}

		[Fact]
		public void ConsecutiveInsertsMergeUntilTheMergerIsFlushed()
		{
			var text = new StringBuilder();
			var storage = new DefaultUndoRedoStorage(new ReaderWriterLock());
			Record(storage, Insert.Type(text, 0, "a"));
			Record(storage, Insert.Type(text, 1, "b"));
			Record(storage, Insert.Type(text, 2, "c"));
			// Ends the "abc" run, so "d" starts a new one, and the "-" at 0 is a step of its own.
			storage.FlushOperationMerger();
			Record(storage, Insert.Type(text, 3, "d"));
			// An insert elsewhere does not continue the run.
			Record(storage, Insert.Type(text, 0, "-"));

			// Three undos: first the "-", then the "d", then the merged "abc".
			storage.Undo(null);
			Assert.Equal("abcd", text.ToString());
			storage.Undo(null);
			Assert.Equal("abc", text.ToString());
			storage.Undo(null);
			Assert.Equal("", text.ToString());
			Assert.False(storage.CanUndo);
		}

		[Fact]
		public void NewOperationClearsRedo()
		{
			var text = new StringBuilder();
			var storage = new DefaultUndoRedoStorage(new ReaderWriterLock());
			int canRedoChanges = 0;
			storage.CanRedoChanged += delegate { canRedoChanges++; };
			Record(storage, Insert.Type(text, 0, "a"));
			storage.Undo(null);
			Assert.True(storage.CanRedo);

			Record(storage, Insert.Type(text, 0, "b"));
			Assert.False(storage.CanRedo);
			// CanRedo turned true on the undo and false again on the new record.
			Assert.Equal(2, canRedoChanges);
			storage.Undo(null);
			Assert.Equal("", text.ToString());
			Assert.False(storage.CanUndo);
		}

		// Changes nothing but is kept in the history (as a selection change is).
		private class Mark : AbstractUndoRedoStorageOperation
		{
			public override bool Modifying { get { return false; } }
			public override void Perform(object invoker) { }
			public override void Rollback(object invoker) { }
		}

		[Fact]
		public void ModificationSnapshotFollowsModifyingStepsAndMerges()
		{
			var text = new StringBuilder();
			var storage = new DefaultUndoRedoStorage(new ReaderWriterLock());
			Record(storage, Insert.Type(text, 0, "a"));
			// A snapshot taken with true ignores non-modifying steps; one taken with false marks
			// the exact position.
			object saved = storage.GetPositionSnapshot(true);
			// The "b" merges into the "a" step, so the modified content differs from the snapshot.
			Record(storage, Insert.Type(text, 1, "b"));
			Assert.False(storage.IsPositioned(saved));

			storage.FlushOperationMerger();
			saved = storage.GetPositionSnapshot(true);
			object exact = storage.GetPositionSnapshot(false);
			Record(storage, new Mark());
			Assert.True(storage.IsPositioned(saved));
			Assert.False(storage.IsPositioned(exact));

			Record(storage, Insert.Type(text, 2, "c"));
			Assert.False(storage.IsPositioned(saved));
			// Undoing the "c" returns to the snapshot, and redoing it leaves the snapshot again.
			storage.Undo(null);
			Assert.Equal("ab", text.ToString());
			Assert.True(storage.IsPositioned(saved));
			storage.Redo(null);
			Assert.False(storage.IsPositioned(saved));
		}
	}
}
