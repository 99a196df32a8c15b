/*
 * Applies editing commands to a tree of structure nodes held by one StructureDocument. The
 * commands insert a node left of, right of, above or below a cursor, remove one node or a whole
 * subtree, and cut a node's link line at a position into a new node. Each public Can/do pair
 * checks its arguments, takes reader or writer locks in the same order, confirms that the cursor's
 * node is in the document's tree, and then calls a private worker. The workers wrap their changes
 * in an undo/redo transaction when a buffer controller exists. They record control state, overlap
 * checks, placement changes and tree changes next to each real change, and roll back and rethrow
 * on any exception. Every successful edit ends by setting the document selection.
 */
namespace MELMEREN.Windows.Forms
{
	using System;

	/// <summary>
	/// The only state kept here is the document, the optional undo/redo controller and a clipboard
	/// controller made on demand. All tree and placement state lives in the nodes themselves.
	/// </summary>
	public class DefaultStructureController : IStructureController
	{
		/// <summary>
		/// undoRedoBufferController is stored as given and may be null. The workers then make each
		/// edit without transactions or undo records and use the null move recorder for placement
		/// changes.
		/// </summary>
		public DefaultStructureController(StructureDocument document, IStructureUndoRedoBufferController undoRedoBufferController)
		{
			if (document == null)
			{
				throw new ArgumentNullException("document");
			}
			this.document = document;
			this.undoRedoBufferController = undoRedoBufferController;
		}

		/// <summary>
		/// Returns the document's own lock rather than a separate one, so locking the controller
		/// and locking the document contend for the same lock.
		/// </summary>
		public Threading.IReaderWriterLock SyncLock { get { return document.SyncLock; } }

		public StructureDocument Document { get { return document; } }
		public IStructureUndoRedoBufferController UndoRedoBufferController { get { return undoRedoBufferController; } }
		/// <summary>
		/// Built from the same document on the first read and returned unchanged on later reads.
		/// </summary>
		public IStructureClipboardController Clipboard
		{
			get
			{
				if (clipboard == null)
				{
					clipboard = new DefaultStructureClipboardController(document);
				}
				return clipboard;
			}
		}

		/// <summary>
		/// Argument checks happen before any lock is taken. A cursor whose node is outside the
		/// document's tree throws instead of returning false, so callers must pass a cursor that
		/// belongs to this document.
		/// </summary>
		public bool CanInsertLeft(StructureCursor cursor, StructureNode newNode)
		{
			if (newNode == null)
			{
				throw new ArgumentNullException("newNode");
			}
			if (cursor.IsEmpty)
			{
				throw new ArgumentException();
			}

			// Locks run from the outermost to the innermost: the document, the root node, the
			// cursor's node and then the new node. Every public method here takes them in this
			// order, with writer locks in the mutating variants.
			using (SyncLock.AcquireReader())
			using (document.SyncLock.AcquireReader())
			using (document.RootNode.SyncLock.AcquireReader())
			using (cursor.Node.SyncLock.AcquireReader())
			using (newNode.SyncLock.AcquireReader())
			{
				// The membership test runs after the locks are held, so the test and the edit see
				// the same tree as long as other writers take these locks too.
				if (!document.RootNode.IsTreeMember(cursor.Node))
				{
					throw new ArgumentException();
				}
				// false selects the left-hand side.
				return _CanInsertSibling(cursor, newNode, false);
			}
		}

		/// <summary>
		/// Same checks as CanInsertLeft, but with writer locks, because the worker changes the
		/// tree, node placements and the selection.
		/// </summary>
		public void InsertLeft(StructureCursor cursor, StructureNode newNode)
		{
			if (newNode == null)
			{
				throw new ArgumentNullException("newNode");
			}
			if (cursor.IsEmpty)
			{
				throw new ArgumentException();
			}

			using (SyncLock.AcquireWriter())
			using (document.SyncLock.AcquireWriter())
			using (document.RootNode.SyncLock.AcquireWriter())
			using (cursor.Node.SyncLock.AcquireWriter())
			using (newNode.SyncLock.AcquireWriter())
			{
				if (!document.RootNode.IsTreeMember(cursor.Node))
				{
					throw new ArgumentException();
				}
				_InsertSibling(cursor, newNode, false);
			}
		}

		/// <summary>
		/// Same as CanInsertLeft, except that the worker is asked about the right-hand side.
		/// </summary>
		public bool CanInsertRight(StructureCursor cursor, StructureNode newNode)
		{
			if (newNode == null)
			{
				throw new ArgumentNullException("newNode");
			}
			if (cursor.IsEmpty)
			{
				throw new ArgumentException();
			}

			using (SyncLock.AcquireReader())
			using (document.SyncLock.AcquireReader())
			using (document.RootNode.SyncLock.AcquireReader())
			using (cursor.Node.SyncLock.AcquireReader())
			using (newNode.SyncLock.AcquireReader())
			{
				if (!document.RootNode.IsTreeMember(cursor.Node))
				{
					throw new ArgumentException();
				}
				return _CanInsertSibling(cursor, newNode, true);
			}
		}

		/// <summary>
		/// Writer-locked twin of CanInsertRight. The new node ends up at the index just after the
		/// cursor's node.
		/// </summary>
		public void InsertRight(StructureCursor cursor, StructureNode newNode)
		{
			if (newNode == null)
			{
				throw new ArgumentNullException("newNode");
			}
			if (cursor.IsEmpty)
			{
				throw new ArgumentException();
			}

			using (SyncLock.AcquireWriter())
			using (document.SyncLock.AcquireWriter())
			using (document.RootNode.SyncLock.AcquireWriter())
			using (cursor.Node.SyncLock.AcquireWriter())
			using (newNode.SyncLock.AcquireWriter())
			{
				if (!document.RootNode.IsTreeMember(cursor.Node))
				{
					throw new ArgumentException();
				}
				_InsertSibling(cursor, newNode, true);
			}
		}

		/// <summary>
		/// Above means that newNode takes the cursor node's slot in the parent, and the cursor's
		/// node is hung under the bottom node of newNode's chain.
		/// </summary>
		public bool CanInsertAbove(StructureCursor cursor, StructureNode newNode)
		{
			if (newNode == null)
			{
				throw new ArgumentNullException("newNode");
			}
			if (cursor.IsEmpty)
			{
				throw new ArgumentException();
			}

			using (SyncLock.AcquireReader())
			using (document.SyncLock.AcquireReader())
			using (document.RootNode.SyncLock.AcquireReader())
			using (cursor.Node.SyncLock.AcquireReader())
			using (newNode.SyncLock.AcquireReader())
			{
				if (!document.RootNode.IsTreeMember(cursor.Node))
				{
					throw new ArgumentException();
				}
				return _CanInsertAbove(cursor, newNode);
			}
		}

		public void InsertAbove(StructureCursor cursor, StructureNode newNode)
		{
			if (newNode == null)
			{
				throw new ArgumentNullException("newNode");
			}
			if (cursor.IsEmpty)
			{
				throw new ArgumentException();
			}

			using (SyncLock.AcquireWriter())
			using (document.SyncLock.AcquireWriter())
			using (document.RootNode.SyncLock.AcquireWriter())
			using (cursor.Node.SyncLock.AcquireWriter())
			using (newNode.SyncLock.AcquireWriter())
			{
				if (!document.RootNode.IsTreeMember(cursor.Node))
				{
					throw new ArgumentException();
				}
				_InsertAbove(cursor, newNode);
			}
		}

		/// <summary>
		/// Below hangs newNode from the cursor's node. For a link line cursor it splits the line,
		/// and for a node cursor it pushes the existing children under newNode.
		/// </summary>
		public bool CanInsertBelow(StructureCursor cursor, StructureNode newNode)
		{
			if (newNode == null)
			{
				throw new ArgumentNullException("newNode");
			}
			if (cursor.IsEmpty)
			{
				throw new ArgumentException();
			}

			using (SyncLock.AcquireReader())
			using (document.SyncLock.AcquireReader())
			using (document.RootNode.SyncLock.AcquireReader())
			using (cursor.Node.SyncLock.AcquireReader())
			using (newNode.SyncLock.AcquireReader())
			{
				if (!document.RootNode.IsTreeMember(cursor.Node))
				{
					throw new ArgumentException();
				}
				return _CanInsertBelow(cursor, newNode);
			}
		}

		public void InsertBelow(StructureCursor cursor, StructureNode newNode)
		{
			if (newNode == null)
			{
				throw new ArgumentNullException("newNode");
			}
			if (cursor.IsEmpty)
			{
				throw new ArgumentException();
			}

			using (SyncLock.AcquireWriter())
			using (document.SyncLock.AcquireWriter())
			using (document.RootNode.SyncLock.AcquireWriter())
			using (cursor.Node.SyncLock.AcquireWriter())
			using (newNode.SyncLock.AcquireWriter())
			{
				if (!document.RootNode.IsTreeMember(cursor.Node))
				{
					throw new ArgumentException();
				}
				_InsertBelow(cursor, newNode);
			}
		}

		/// <summary>
		/// Needs only four locks because there is no new node. Remove handles either a whole node,
		/// whose children are lifted into its place, or a single link line position.
		/// </summary>
		public bool CanRemove(StructureCursor cursor)
		{
			if (cursor.IsEmpty)
			{
				throw new ArgumentException();
			}

			using (SyncLock.AcquireReader())
			using (document.SyncLock.AcquireReader())
			using (document.RootNode.SyncLock.AcquireReader())
			using (cursor.Node.SyncLock.AcquireReader())
			{
				if (!document.RootNode.IsTreeMember(cursor.Node))
				{
					throw new ArgumentException();
				}
				return _CanRemove(cursor);
			}
		}

		public void Remove(StructureCursor cursor)
		{
			if (cursor.IsEmpty)
			{
				throw new ArgumentException();
			}

			using (SyncLock.AcquireWriter())
			using (document.SyncLock.AcquireWriter())
			using (document.RootNode.SyncLock.AcquireWriter())
			using (cursor.Node.SyncLock.AcquireWriter())
			{
				if (!document.RootNode.IsTreeMember(cursor.Node))
				{
					throw new ArgumentException();
				}
				_Remove(cursor);
			}
		}

		/// <summary>
		/// Unlike CanRemove, this is asked about dropping the node together with its whole subtree.
		/// </summary>
		public bool CanRemoveTree(StructureCursor cursor)
		{
			if (cursor.IsEmpty)
			{
				throw new ArgumentException();
			}

			using (SyncLock.AcquireReader())
			using (document.SyncLock.AcquireReader())
			using (document.RootNode.SyncLock.AcquireReader())
			using (cursor.Node.SyncLock.AcquireReader())
			{
				if (!document.RootNode.IsTreeMember(cursor.Node))
				{
					throw new ArgumentException();
				}
				return _CanRemoveTree(cursor);
			}
		}

		public void RemoveTree(StructureCursor cursor)
		{
			if (cursor.IsEmpty)
			{
				throw new ArgumentException();
			}

			using (SyncLock.AcquireWriter())
			using (document.SyncLock.AcquireWriter())
			using (document.RootNode.SyncLock.AcquireWriter())
			using (cursor.Node.SyncLock.AcquireWriter())
			{
				if (!document.RootNode.IsTreeMember(cursor.Node))
				{
					throw new ArgumentException();
				}
				_RemoveTree(cursor);
			}
		}

		/// <summary>
		/// The answer depends on the cursor alone. newNodeData is only passed through.
		/// </summary>
		public bool CanLinkLineToNode(StructureCursor cursor, object newNodeData)
		{
			if (cursor.IsEmpty)
			{
				throw new ArgumentException();
			}

			using (SyncLock.AcquireReader())
			using (document.SyncLock.AcquireReader())
			using (document.RootNode.SyncLock.AcquireReader())
			using (cursor.Node.SyncLock.AcquireReader())
			{
				if (!document.RootNode.IsTreeMember(cursor.Node))
				{
					throw new ArgumentException();
				}
				return _CanLinkLineToNode(cursor, newNodeData);
			}
		}

		/// <summary>
		/// Returns the node created by the split. That node is also left as the document selection.
		/// </summary>
		public StructureNode LinkLineToNode(StructureCursor cursor, object newNodeData)
		{
			if (cursor.IsEmpty)
			{
				throw new ArgumentException();
			}

			using (SyncLock.AcquireWriter())
			using (document.SyncLock.AcquireWriter())
			using (document.RootNode.SyncLock.AcquireWriter())
			using (cursor.Node.SyncLock.AcquireWriter())
			{
				if (!document.RootNode.IsTreeMember(cursor.Node))
				{
					throw new ArgumentException();
				}
				return _LinkLineToNode(cursor, newNodeData);
			}
		}

		/// <summary>
		/// Supplies the Data for the node that _InsertSibling creates when it cuts the cursor's
		/// link line first. Returning null leaves that node's Data untouched, because
		/// _LinkLineToNode assigns only non-null data. Subclasses can override this to give such
		/// nodes content.
		/// </summary>
		protected virtual object CreateDefaultData()
		{
			return null;
		}

		/// <summary>
		/// A sibling needs a parent to go into, so only a non-root node that has a parent
		/// qualifies.
		/// </summary>
		private bool _CanInsertSibling(StructureCursor cursor, StructureNode newNode, bool rightHand)
		{
			return (cursor.Node.Parent != null) && !(cursor.Node == document.RootNode);
		}

		/// <summary>
		/// Runs the whole sibling insert inside one outer transaction. If there is a link line
		/// above the insertion point, that part is first split off into a new node through
		/// _LinkLineToNode, and cursor.Node then hangs under it. newNode is then inserted next to
		/// cursor.Node. The nested calls open their own transactions inside this one, and a failure
		/// in either undoes both.
		/// </summary>
		private void _InsertSibling(StructureCursor cursor, StructureNode newNode, bool rightHand)
		{
			var undoRedoBuffer = undoRedoBufferController;
			var overlapCheck = undoRedoBuffer != null ? undoRedoBuffer.MoveRecorder : null;
			// Without a buffer, or with a buffer that has no move recorder,
			// NullStructureNodeMoveRecorder.Instance is used, so placement calls in this method
			// get a recorder.
			if (overlapCheck == null) overlapCheck = NullStructureNodeMoveRecorder.Instance;
			if (undoRedoBuffer != null) undoRedoBuffer.BeginTransaction();
			try
			{
				if (cursor.IsLinkLine)
				{
					if (cursor.LinkLinePosition > 0)
					{
						// The cut is made one position above the cursor, so the new sibling
						// branches off at the cursor's link line position. At position 0 there is
						// nothing above, and the sibling goes straight into the current parent.
						_LinkLineToNode(new StructureCursor(cursor.Node, cursor.LinkLinePosition - 1), CreateDefaultData());
					}
				}
				else
				{
					int linkLinePos;
					// Use vertical units rather than links count here because the last
					// empty virtual link can contain text with any data.
					if ((linkLinePos = cursor.Node.Placement.LinkLine.End.VerticalUnits) > 0)
					{
						// Cutting at the last vertical unit moves the whole link line into a new
						// node, so the sibling attaches directly above cursor.Node's box.
						_LinkLineToNode(new StructureCursor(cursor.Node, linkLinePos - 1), CreateDefaultData());
					}
				}
				// After a cut, cursor.Node sits under the node that the cut created, so the inner
				// method reads node.Parent afresh and inserts the sibling there.
				_InsertSibling(cursor.Node, newNode, rightHand, undoRedoBuffer, overlapCheck);
				if (undoRedoBuffer != null) undoRedoBuffer.CommitTransaction();
			}
			catch
			{
				if (undoRedoBuffer != null) undoRedoBuffer.RollbackTransaction();
				throw;
			}
		}

		/// <summary>
		/// Places newNode beside node under node's current parent. It computes a parent offset from
		/// node's placement, gives newNode that offset, inserts it at node's index (or one past it
		/// for the right side), pushes overlapping siblings away and selects it. Each real change
		/// is paired with an undo record inside a transaction that nests in any caller's
		/// transaction.
		/// </summary>
		private void _InsertSibling(StructureNode node, StructureNode newNode, bool rightHand, IStructureUndoRedoBufferController undoRedoBuffer, IStructureNodeMoveRecorder overlapCheck)
		{
			StructureNode parentNode = node.Parent;
			if (parentNode == null || node == document.RootNode)
			{
				throw new ArgumentException();
			}

			using (parentNode.SyncLock.AcquireWriter())
			{
				// The index is read before the insert. For the right side it is incremented, so
				// newNode lands just after node.
				int atIndex = parentNode.GetChildNodeIndex(node);

				if (undoRedoBuffer != null)
					undoRedoBuffer.BeginTransaction();
				try
				{
					if (undoRedoBuffer != null)
						undoRedoBuffer.ControlState(new StructureUndoRedoControlState(document), StructureUndoRedoControlStateOptions.WhenUndo);

					StructureNode.LinkLineData oldPlacement;

					StructureNode.LinkLineData newPlacement;

					oldPlacement = newNode.Placement.LinkLine.SaveState();

					// newNode's horizontal extent relative to its own pin. It lines up newNode's
					// near edge with node.
					int newNodeMinOffset = newNode.Placement.Left, newNodeMaxOffset = newNode.Placement.Right;

					int parentOffset = node.Placement.LinkLine.ParentOffset;
					// Example for the right side of a node with no link line: ParentOffset 10,
					// node Right 5 and newNode Left -2 give 10 + 5 - (-2) = 17. newNode's left
					// edge is then at 17 - 2 = 15, which is node's right edge.
					if (rightHand)
					{
						if (node.Placement.LinkLine.Count == 0)
						{
							// Place at node's right line.
							parentOffset += node.Placement.Right;
						}
						else
						{
							// Place after the last line fragment of the node.
							parentOffset += 1;
						}
						// This is the static SetParentOffset, which builds a new state from
						// oldPlacement. newNode itself changes only at RestoreState below.
						newPlacement = StructureNode.LinkLineData.SetParentOffset(oldPlacement, parentOffset - newNodeMinOffset);
						++atIndex;
					}
					else
					{
						// Example for the left side of a node with no link line: ParentOffset 10,
						// node Left -3 and newNode Right 4 give 10 - 3 - 4 = 3. newNode's right
						// edge is then at 7, which is node's left edge.
						if (node.Placement.LinkLine.Count == 0)
						{
							// Place at node's left line.
							parentOffset += node.Placement.Left;
						}
						newPlacement = StructureNode.LinkLineData.SetParentOffset(oldPlacement, parentOffset - newNodeMaxOffset);
					}
					// Do not try to place other sibling nodes here because 
					// shifting other node(s) will fail and exception will
					// be thrown there thus causing rollback for everything.
					newNode.Placement.LinkLine.RestoreState(newPlacement, overlapCheck);

					// Push undo record before real changes.
					if (undoRedoBuffer != null)
						undoRedoBuffer.PlacementChange(newNode, oldPlacement, newPlacement);

					// Actual modification step begins.
					parentNode.Insert(atIndex, newNode);

					if (undoRedoBuffer != null)
						undoRedoBuffer.NodeInsert(parentNode, atIndex, newNode);

					// Siblings that now overlap newNode are shifted through the recorder. The
					// OverlapCheck record marked WhenRedo lets redo repeat the same shift on both
					// sides.
					newNode.Placement.PushAwaySiblings(overlapCheck);

					if (undoRedoBuffer != null)
						undoRedoBuffer.OverlapCheck(newNode, StructureUndoRedoOverlapCheckOptions.WhenRedo |
							StructureUndoRedoOverlapCheckOptions.PushAwayLeft | StructureUndoRedoOverlapCheckOptions.PushAwayRight);

					document.Selection = new StructureCursor(newNode);

					// Control state is recorded once with WhenUndo before any change and once with
					// WhenRedo after the selection is set, so undo and redo each get the document
					// state that matches their side.
					if (undoRedoBuffer != null)
						undoRedoBuffer.ControlState(new StructureUndoRedoControlState(document), StructureUndoRedoControlStateOptions.WhenRedo);

					if (undoRedoBuffer != null) undoRedoBuffer.CommitTransaction();
				}
				catch
				{
					if (undoRedoBuffer != null) undoRedoBuffer.RollbackTransaction();
					throw;
				}
			}
		}

		/// <summary>
		/// newNode must be a linear chain, where each node has at most one child down to a
		/// childless bottom node, because cursor.Node is hung under that bottom node. A branching
		/// newNode yields null and false.
		/// </summary>
		private bool _CanInsertAbove(StructureCursor cursor, StructureNode newNode)
		{
			return cursor.Node.Parent != null && cursor.Node != document.RootNode &&
				GetBottomNodeOfLinearTree(newNode) != null;
		}

		/// <summary>
		/// newNode takes cursor.Node's index in the parent, and cursor.Node moves to index 0 of
		/// newNode's bottom node. For a link line cursor, the part of the line before the cursor
		/// position goes in front of newNode's own link line, and cursor.Node keeps the rest. For a
		/// node cursor, newNode takes the whole link line and cursor.Node is left with an empty
		/// one.
		/// </summary>
		private void _InsertAbove(StructureCursor cursor, StructureNode newNode)
		{
			StructureNode node = cursor.Node;

			StructureNode parentNode = node.Parent;
			if (parentNode == null || node == document.RootNode)
			{
				throw new ArgumentException();
			}

			using (parentNode.SyncLock.AcquireWriter())
			{
				StructureNode childNode = GetBottomNodeOfLinearTree(newNode);
				if (childNode == null)
				{
					throw new ArgumentException();
				}

				// Locking continues downward: first the parent, then the bottom node that will
				// receive cursor.Node.
				using (childNode.SyncLock.AcquireWriter())
				{
					var undoRedoBuffer = undoRedoBufferController;
					var overlapCheck = undoRedoBuffer != null ? undoRedoBuffer.MoveRecorder : null;
					if (overlapCheck == null) overlapCheck = NullStructureNodeMoveRecorder.Instance;

					// The index is read before the removal and is reused to put newNode into the
					// same slot.
					int nodeIndex = parentNode.GetChildNodeIndex(node);

					if (undoRedoBuffer != null)
						 undoRedoBuffer.BeginTransaction();
					try
					{
						if (undoRedoBuffer != null)
							undoRedoBuffer.ControlState(new StructureUndoRedoControlState(document), StructureUndoRedoControlStateOptions.WhenUndo);

						// Recorded with WhenUndo, so undoing this edit can redo the push-away
						// around node once node is back in its original place.
						if (undoRedoBuffer != null)
							undoRedoBuffer.OverlapCheck(node, StructureUndoRedoOverlapCheckOptions.WhenUndo |
								StructureUndoRedoOverlapCheckOptions.PushAwayLeft | StructureUndoRedoOverlapCheckOptions.PushAwayRight);

						StructureNode.LinkLineData oldPlacement;

						StructureNode.LinkLineData insertPlacement, remainderPlacement;

						// Split the current node if LinkLine is selected.
						oldPlacement = node.Placement.LinkLine.SaveState();

						if (cursor.IsLinkLine)
						{
							insertPlacement = node.Placement.LinkLine.FragmentToState(0, cursor.LinkLinePosition, true, true);
							remainderPlacement = node.Placement.LinkLine.FragmentToState(cursor.LinkLinePosition, false, true);
						}
						else
						{
							insertPlacement = oldPlacement;
							remainderPlacement = StructureNode.LinkLineData.Empty;
						}

						// Do not try to place other sibling nodes here because 
						// shifting other node(s) will fail and exception will
						// be thrown there thus causing rollback for everything.
						insertPlacement = StructureNode.LinkLineData.Concat(insertPlacement, newNode.Placement.LinkLine.SaveState());
						newNode.Placement.LinkLine.RestoreState(insertPlacement, overlapCheck);

						// Push undo record before real changes.
						if (undoRedoBuffer != null)
							undoRedoBuffer.PlacementChange(newNode, StructureNode.LinkLineData.Empty, insertPlacement);

						// Move the current node to the new childNode's 1st position.
						parentNode.Remove(nodeIndex, 1);

						if (undoRedoBuffer != null)
							undoRedoBuffer.NodeRemove(parentNode, nodeIndex, node);

						node.Placement.LinkLine.RestoreState(remainderPlacement, overlapCheck);

						// Push undo record before real changes.
						if (undoRedoBuffer != null)
							undoRedoBuffer.PlacementChange(node, oldPlacement, remainderPlacement);

						// Actual modification step begins.
						childNode.Insert(0, node);

						if (undoRedoBuffer != null)
							undoRedoBuffer.NodeInsert(childNode, 0, node);

						// Insert the 1st (only) childNode to the current node position.
						parentNode.Insert(nodeIndex, newNode);

						if (undoRedoBuffer != null)
							undoRedoBuffer.NodeInsert(parentNode, nodeIndex, newNode);

						// The bottom node had no children, so cursor.Node is its only child and
						// has no siblings to collide with. Only newNode's neighbours in the parent
						// need pushing.
						newNode.Placement.PushAwaySiblings(overlapCheck);

						if (undoRedoBuffer != null)
							undoRedoBuffer.OverlapCheck(newNode, StructureUndoRedoOverlapCheckOptions.WhenRedo |
								StructureUndoRedoOverlapCheckOptions.PushAwayLeft | StructureUndoRedoOverlapCheckOptions.PushAwayRight);

						document.Selection = new StructureCursor(newNode);

						if (undoRedoBuffer != null)
							undoRedoBuffer.ControlState(new StructureUndoRedoControlState(document), StructureUndoRedoControlStateOptions.WhenRedo);

						if (undoRedoBuffer != null)
							undoRedoBuffer.CommitTransaction();
					}
					catch
					{
						if (undoRedoBuffer != null)
							undoRedoBuffer.RollbackTransaction();
						throw;
					}
				}
			}
		}

		/// <summary>
		/// For a link line cursor, the rule is the same as for inserting above, because the node is
		/// split and hung under newNode. For a node cursor, a childless node always qualifies;
		/// otherwise newNode must be a linear chain to receive the existing children. The
		/// node-cursor case has no parent test, so the root can take a node below it.
		/// </summary>
		private bool _CanInsertBelow(StructureCursor cursor, StructureNode newNode)
		{
			return cursor.IsLinkLine ? cursor.Node.Parent != null && cursor.Node != document.RootNode &&
				GetBottomNodeOfLinearTree(newNode) != null : cursor.Node.Count == 0 ||
				GetBottomNodeOfLinearTree(newNode) != null;
		}

		/// <summary>
		/// Works in two modes. For a link line cursor at position p, the line is split at p + 1
		/// rather than at p as in _InsertAbove, so position p stays with the upper part. That upper
		/// part plus newNode's own line goes to newNode, which takes cursor.Node's slot, while
		/// cursor.Node moves under newNode's bottom node with the rest. For a node cursor,
		/// cursor.Node's children move under newNode's bottom node, and newNode becomes
		/// cursor.Node's only child.
		/// </summary>
		private void _InsertBelow(StructureCursor cursor, StructureNode newNode)
		{
			StructureNode node = cursor.Node;

			var undoRedoBuffer = undoRedoBufferController;
			var overlapCheck = undoRedoBuffer != null ? undoRedoBuffer.MoveRecorder : null;
			if (overlapCheck == null) overlapCheck = NullStructureNodeMoveRecorder.Instance;

			if (undoRedoBuffer != null)
				undoRedoBuffer.BeginTransaction();
			try
			{
				if (undoRedoBuffer != null)
					undoRedoBuffer.ControlState(new StructureUndoRedoControlState(document), StructureUndoRedoControlStateOptions.WhenUndo);

				if (cursor.IsLinkLine)
				{
					StructureNode parentNode = node.Parent;
					if (parentNode == null || node == document.RootNode)
					{
						throw new ArgumentException();
					}

					int nodeIndex = parentNode.GetChildNodeIndex(node);

					if (undoRedoBuffer != null)
						undoRedoBuffer.OverlapCheck(node, StructureUndoRedoOverlapCheckOptions.WhenUndo |
							StructureUndoRedoOverlapCheckOptions.PushAwayLeft | StructureUndoRedoOverlapCheckOptions.PushAwayRight);

					StructureNode childNode = GetBottomNodeOfLinearTree(newNode);
					if (childNode == null)
					{
						throw new ArgumentException();
					}

					// Save the node original placement.
					StructureNode.LinkLineData oldPlacement;

					StructureNode.LinkLineData insertPlacement, remainderPlacement;

					// Split the current node if LinkLine is selected.
					oldPlacement = node.Placement.LinkLine.SaveState();

					insertPlacement = node.Placement.LinkLine.FragmentToState(0, cursor.LinkLinePosition + 1, true, false);
					remainderPlacement = node.Placement.LinkLine.FragmentToState(cursor.LinkLinePosition + 1, true, true);

					// Move 'node' to the 1st node position in the bottom node of 'newNode'.
					childNode.MoveChildNodes(0, parentNode, nodeIndex, 1);

					if (undoRedoBuffer != null)
						undoRedoBuffer.NodesMove(parentNode, nodeIndex, childNode, 0, 1);

					// Do not try to place other sibling nodes here because 
					// shifting other node(s) will fail and exception will
					// be thrown there thus causing rollback for everything.
					insertPlacement = StructureNode.LinkLineData.Concat(insertPlacement, newNode.Placement.LinkLine.SaveState());
					newNode.Placement.LinkLine.RestoreState(insertPlacement, overlapCheck);

					// Push undo record before real changes.
					if (undoRedoBuffer != null)
						undoRedoBuffer.PlacementChange(newNode, StructureNode.LinkLineData.Empty, insertPlacement);

					node.Placement.LinkLine.RestoreState(remainderPlacement, overlapCheck);

					// Push undo record before real changes.
					if (undoRedoBuffer != null)
						undoRedoBuffer.PlacementChange(node, oldPlacement, remainderPlacement);

					// Actual modification step begins.
					parentNode.Insert(nodeIndex, newNode);

					if (undoRedoBuffer != null)
						undoRedoBuffer.NodeInsert(parentNode, nodeIndex, newNode);
				}
				else
				{
					// A childless node needs no bottom node, and newNode keeps whatever children
					// it already has.
					if (node.Count > 0)
					{
						if (undoRedoBuffer != null)
							undoRedoBuffer.OverlapCheck(node, StructureUndoRedoOverlapCheckOptions.WhenUndo |
								StructureUndoRedoOverlapCheckOptions.PushAwayLeft | StructureUndoRedoOverlapCheckOptions.PushAwayRight);

						StructureNode childNode = GetBottomNodeOfLinearTree(newNode);
						if (childNode == null)
						{
							throw new ArgumentException();
						}

						// Actual modification step begins.
						int childCount = node.Count;
						// Example: a node with three children moves all three, in order, to
						// indices 0 to 2 of the bottom node, and the move is recorded as one
						// NodesMove of count 3.
						childNode.MoveChildNodes(0, node, 0, childCount);

						if (undoRedoBuffer != null)
							undoRedoBuffer.NodesMove(node, 0, childNode, 0, childCount);
					}

					StructureNode.LinkLineData oldPlacement = newNode.Placement.LinkLine.SaveState();
					// newNode is placed at zero offset from its new parent, and the before and
					// after states are captured for the undo record.
					newNode.Placement.LinkLine.SetParentOffset(0, overlapCheck);
					StructureNode.LinkLineData newPlacement = newNode.Placement.LinkLine.SaveState();

					if (undoRedoBuffer != null)
						undoRedoBuffer.PlacementChange(newNode, oldPlacement, newPlacement);

					// Place the new node to the 1st node position.
					node.Insert(0, newNode);

					if (undoRedoBuffer != null)
						undoRedoBuffer.NodeInsert(node, 0, newNode);
				}

				// This step is shared by both modes. Siblings around newNode are shifted, the
				// shift is recorded for redo, and then the selection moves to newNode.
				newNode.Placement.PushAwaySiblings(overlapCheck);

				if (undoRedoBuffer != null)
					undoRedoBuffer.OverlapCheck(newNode, StructureUndoRedoOverlapCheckOptions.WhenRedo |
						StructureUndoRedoOverlapCheckOptions.PushAwayLeft | StructureUndoRedoOverlapCheckOptions.PushAwayRight);

				document.Selection = new StructureCursor(newNode);

				if (undoRedoBuffer != null)
					undoRedoBuffer.ControlState(new StructureUndoRedoControlState(document), StructureUndoRedoControlStateOptions.WhenRedo);

				if (undoRedoBuffer != null) undoRedoBuffer.CommitTransaction();
			}
			catch
			{
				if (undoRedoBuffer != null) undoRedoBuffer.RollbackTransaction();
				throw;
			}
		}

		/// <summary>
		/// A cursor that is neither a node nor a link line position has no removal rule, and the
		/// method throws.
		/// </summary>
		private bool _CanRemove(StructureCursor cursor)
		{
			if (cursor.IsNode)
			{
				return _CanRemove(cursor.Node);
			}

			if (cursor.IsLinkLine)
			{
				return _CanRemove(cursor.Node, cursor.LinkLinePosition);
			}

			throw new InvalidOperationException();
		}

		private bool _CanRemove(StructureNode node)
		{
			// Root node cannot be removed.
			return node.Parent != null && node != document.RootNode;
		}

		/// <summary>
		/// A link line position can be removed exactly when its node can. The position itself is
		/// not examined.
		/// </summary>
		private bool _CanRemove(StructureNode node, int linkLinePos)
		{
			return _CanRemove(node);
		}

		/// <summary>
		/// Only dispatches to a worker. Each branch opens its own transaction, so none is opened
		/// here.
		/// </summary>
		private void _Remove(StructureCursor cursor)
		{
			var undoRedoBuffer = undoRedoBufferController;
			var overlapCheck = undoRedoBuffer != null ? undoRedoBuffer.MoveRecorder : null;
			if (overlapCheck == null) overlapCheck = NullStructureNodeMoveRecorder.Instance;

			if (cursor.IsNode)
			{
				_Remove(cursor.Node, undoRedoBuffer, overlapCheck);
			}
			else if (cursor.IsLinkLine)
			{
				_Remove(cursor.Node, cursor.LinkLinePosition, undoRedoBuffer, overlapCheck);
			}
			else
			{
				throw new InvalidOperationException();
			}
		}

		/// <summary>
		/// Removes node alone and lifts its children into its place. With no children, the
		/// selection moves to a neighbour chosen by GetNewCursorAfterRemove. With one child, node's
		/// link line is put in front of the child's own. With several children and a non-empty link
		/// line, a new node carrying that line takes node's slot and the children go under it.
		/// Otherwise the children go straight into the parent at node's index.
		/// </summary>
		private void _Remove(StructureNode node, IStructureUndoRedoBufferController undoRedoBuffer, IStructureNodeMoveRecorder overlapCheck)
		{
			StructureNode parentNode = node.Parent;
			if (parentNode == null || node == document.RootNode)
			{
				throw new ArgumentException();
			}

			int atIndex = parentNode.GetChildNodeIndex(node);

			if (undoRedoBuffer != null)
				undoRedoBuffer.BeginTransaction();
			try
			{
				if (undoRedoBuffer != null)
					undoRedoBuffer.ControlState(new StructureUndoRedoControlState(document), StructureUndoRedoControlStateOptions.WhenUndo);

				if (undoRedoBuffer != null)
					undoRedoBuffer.OverlapCheck(node, StructureUndoRedoOverlapCheckOptions.WhenUndo |
						StructureUndoRedoOverlapCheckOptions.PushAwayLeft | StructureUndoRedoOverlapCheckOptions.PushAwayRight);

				parentNode.Remove(atIndex, 1);

				if (undoRedoBuffer != null)
					undoRedoBuffer.NodeRemove(parentNode, atIndex, node);

				StructureCursor resultCursor;

				int moveCount = node.Count;
				if (moveCount > 0)
				{
					StructureNode additionalNode = null;

					// This is the removed node's link line length. It is used at the end to keep
					// the cursor at the same depth on the node that replaces it.
					int linkLineSize = node.Placement.LinkLine.End.VerticalUnits;

					// This is the amount added to each lifted child's parent offset: node's PinX
					// plus its SubOffset. For example, PinX 20 and SubOffset 5 shift each child by
					// 25.
					int preOffsetDelta = node.Placement.PinX + node.Placement.SubOffset;
					if (moveCount > 1)
					{
						if (linkLineSize > 0)
						{
							additionalNode = document.CreateNode();

							// The new node carries the same link line as node. It is inserted in
							// node's slot so that the several children can still hang from the
							// same line end.
							StructureNode.LinkLineData additionalPlacement = node.Placement.LinkLine.FragmentToState(0, linkLineSize - 1, true, true);
							additionalNode.Placement.LinkLine.RestoreState(additionalPlacement, null);

							if (undoRedoBuffer != null)
								undoRedoBuffer.PlacementChange(additionalNode, additionalPlacement, additionalPlacement);

							parentNode.Insert(atIndex, additionalNode);

							if (undoRedoBuffer != null)
								undoRedoBuffer.NodeInsert(parentNode, atIndex, additionalNode);

							// From here the children go into additionalNode starting at index 0,
							// not into the original parent.
							parentNode = additionalNode;
							atIndex = 0;

							// Additional node placement must be preserved so it is subtracted from the delta.
							preOffsetDelta -= additionalNode.Placement.PinX + additionalNode.Placement.SubOffset;
						}
						// Example: with additionalNode at PinX 12 and SubOffset 3, a delta of 25
						// drops to 10, and each child's parent offset grows by 10. No recorder is
						// passed, and overlaps are resolved after all children have moved.
						for (int i = 0; i < moveCount; ++i)
						{
							StructureNode childNode = node[i];
							StructureNode.LinkLineData oldPlacement;
							StructureNode.LinkLineData newPlacement;
							using (childNode.SyncLock.AcquireWriter())
							{
								oldPlacement = childNode.Placement.LinkLine.SaveState();
								childNode.Placement.LinkLine.SetParentOffset(childNode.Placement.LinkLine.ParentOffset + preOffsetDelta, null);
								newPlacement = childNode.Placement.LinkLine.SaveState();
							}

							if (undoRedoBuffer != null)
								undoRedoBuffer.PlacementChange(childNode, oldPlacement, newPlacement);
						}
					}
					else /* moveCount == 1 */
					{
						// With a single child, only SubOffset is added to the child's offset, and
						// node's saved link line is placed in front of the child's own. For
						// example, SubOffset 4 turns a child offset of 6 into 10.
						StructureNode.LinkLineData refPlacement = node.Placement.LinkLine.SaveState();

						int refOffsetDelta = node.Placement.SubOffset;

						StructureNode childNode = node[0];
						StructureNode.LinkLineData oldPlacement;
						StructureNode.LinkLineData newPlacement;
						using (childNode.SyncLock.AcquireWriter())
						{
							oldPlacement = childNode.Placement.LinkLine.SaveState();
							newPlacement = StructureNode.LinkLineData.SetParentOffset(oldPlacement, oldPlacement.ParentOffset + refOffsetDelta);
							newPlacement = StructureNode.LinkLineData.Concat(refPlacement, newPlacement);
							childNode.Placement.LinkLine.RestoreState(newPlacement, null);
						}

						if (undoRedoBuffer != null)
							undoRedoBuffer.PlacementChange(childNode, oldPlacement, newPlacement);
					}

					// All children move in one call, keeping their order, to atIndex onward in
					// parentNode. parentNode is either the original parent or additionalNode at
					// index 0.
					parentNode.MoveChildNodes(atIndex, node, 0, moveCount);

					if (undoRedoBuffer != null)
						undoRedoBuffer.NodesMove(node, 0, parentNode, atIndex, moveCount);

					// Account the 'additionalNode' if exists.
					if (additionalNode != null)
					{
						additionalNode.Placement.PushAwaySiblings(overlapCheck);

						if (undoRedoBuffer != null)
							undoRedoBuffer.OverlapCheck(additionalNode, StructureUndoRedoOverlapCheckOptions.WhenRedo |
								StructureUndoRedoOverlapCheckOptions.PushAwayLeft | StructureUndoRedoOverlapCheckOptions.PushAwayRight);
					}
					else
					{
						// Without an additional node, the children sit directly among node's
						// former siblings, so only the outer ones push outward. Example: 3
						// children placed at atIndex 2 occupy indices 2 to 4, so firstNode is the
						// one at 2 and lastNode the one at 4.
						StructureNode firstNode = parentNode[atIndex];
						firstNode.Placement.PushAwayLeftSiblings(overlapCheck);

						if (undoRedoBuffer != null)
							undoRedoBuffer.OverlapCheck(firstNode, StructureUndoRedoOverlapCheckOptions.WhenRedo |
								StructureUndoRedoOverlapCheckOptions.PushAwayLeft);

						StructureNode lastNode = parentNode[atIndex + moveCount - 1];
						lastNode.Placement.PushAwayRightSiblings(overlapCheck);

						if (undoRedoBuffer != null)
							undoRedoBuffer.OverlapCheck(lastNode, StructureUndoRedoOverlapCheckOptions.WhenRedo |
								StructureUndoRedoOverlapCheckOptions.PushAwayRight);
							
					}
					// The cursor keeps the removed node's link line depth on the first lifted or
					// additional node when that node's line is longer. Otherwise the whole node is
					// selected.
					StructureNode resultNode = parentNode[atIndex];
					resultCursor = linkLineSize < resultNode.Placement.LinkLine.End.VerticalUnits ? new StructureCursor(resultNode, linkLineSize) : new StructureCursor(resultNode);
				}
				else
				{
					// With nothing to lift, the selection goes to the nearer remaining sibling, or
					// to the parent if there is none.
					resultCursor = GetNewCursorAfterRemove(parentNode, atIndex, new StructureCursor(node));
				}

				document.Selection = resultCursor;

				if (undoRedoBuffer != null)
					undoRedoBuffer.ControlState(new StructureUndoRedoControlState(document), StructureUndoRedoControlStateOptions.WhenRedo);

				if (undoRedoBuffer != null) undoRedoBuffer.CommitTransaction();
			}
			catch
			{
				if (undoRedoBuffer != null) undoRedoBuffer.RollbackTransaction();
				throw;
			}
		}

		/// <summary>
		/// Deletes one position from node's link line by moving the point after it onto it. If
		/// linkLinePos is at or past the line's end, there is no such position, and the whole node
		/// is removed through the node path instead, which has its own transaction.
		/// </summary>
		private void _Remove(StructureNode node, int linkLinePos, IStructureUndoRedoBufferController undoRedoBuffer, IStructureNodeMoveRecorder overlapCheck)
		{
			if (linkLinePos >= node.Placement.LinkLine.End.VerticalUnits)
			{
				_Remove(node, undoRedoBuffer, overlapCheck);
				return;
			}

			if (undoRedoBuffer != null)
				undoRedoBuffer.BeginTransaction();

			try
			{
				if (undoRedoBuffer != null)
					undoRedoBuffer.ControlState(new StructureUndoRedoControlState(document), StructureUndoRedoControlStateOptions.WhenUndo);

				if (undoRedoBuffer != null)
					undoRedoBuffer.OverlapCheck(node, StructureUndoRedoOverlapCheckOptions.WhenUndo |
						StructureUndoRedoOverlapCheckOptions.PushAwayLeft | StructureUndoRedoOverlapCheckOptions.PushAwayRight);

				StructureNode.LinkLineData oldPlacement, newPlacement;

				StructureNode.ILinkLine linkLine = node.Placement.LinkLine;

				oldPlacement = linkLine.SaveState();
				// Delete the 'current' link line pos, keep the previous link line pos.
				linkLine.MoveLinkLine(linkLinePos + 1, linkLine.HorizontalOffsetAt(linkLinePos + 1), linkLinePos, false, overlapCheck);
				newPlacement = linkLine.SaveState();

				if (undoRedoBuffer != null)
					undoRedoBuffer.PlacementChange(node, oldPlacement, newPlacement);

				node.Placement.PushAwaySiblings(overlapCheck);

				if (undoRedoBuffer != null)
					undoRedoBuffer.OverlapCheck(node, StructureUndoRedoOverlapCheckOptions.WhenRedo |
						StructureUndoRedoOverlapCheckOptions.PushAwayLeft | StructureUndoRedoOverlapCheckOptions.PushAwayRight);

				// The line is shorter now. The cursor stays at the same position if the line still
				// reaches it, and otherwise the node itself is selected.
				document.Selection = linkLinePos >= node.Placement.LinkLine.End.VerticalUnits ? new StructureCursor(node) : new StructureCursor(node, linkLinePos);

				if (undoRedoBuffer != null)
					undoRedoBuffer.ControlState(new StructureUndoRedoControlState(document), StructureUndoRedoControlStateOptions.WhenRedo);

				if (undoRedoBuffer != null) undoRedoBuffer.CommitTransaction();
			}
			catch
			{
				if (undoRedoBuffer != null) undoRedoBuffer.RollbackTransaction();
				throw;
			}
		}

		/// <summary>
		/// Same cursor dispatch as _CanRemove. A cursor of neither kind throws.
		/// </summary>
		private bool _CanRemoveTree(StructureCursor cursor)
		{
			if (cursor.IsNode)
			{
				return _CanRemoveTree(cursor.Node);
			}

			if (cursor.IsLinkLine)
			{
				return _CanRemoveTree(cursor.Node, cursor.LinkLinePosition);
			}

			throw new InvalidOperationException();
		}

		/// <summary>
		/// Any node with a parent that is not the root can be removed along with its subtree.
		/// </summary>
		private bool _CanRemoveTree(StructureNode node)
		{
			// Root node cannot be removed.
			return node.Parent != null && node != document.RootNode;
		}

		/// <summary>
		/// The link line position plays no part in this answer.
		/// </summary>
		private bool _CanRemoveTree(StructureNode node, int linkLinePos)
		{
			return _CanRemoveTree(node);
		}

		/// <summary>
		/// Picks the move recorder the same way as the other workers and passes it on together with
		/// the buffer.
		/// </summary>
		private void _RemoveTree(StructureCursor cursor)
		{
			var undoRedoBuffer = undoRedoBufferController;
			var overlapCheck = undoRedoBuffer != null ? undoRedoBuffer.MoveRecorder : null;
			if (overlapCheck == null) overlapCheck = NullStructureNodeMoveRecorder.Instance;

			if (!cursor.IsEmpty)
			{
				_RemoveTree(cursor, undoRedoBuffer, overlapCheck);
			}
			else
			{
				throw new InvalidOperationException();
			}
		}

		/// <summary>
		/// The whole subtree leaves the tree as one NodeRemove record. The children stay attached
		/// to node and are not moved or recorded separately.
		/// </summary>
		private void _RemoveTree(StructureCursor cursor, IStructureUndoRedoBufferController undoRedoBuffer, IStructureNodeMoveRecorder overlapCheck)
		{
			StructureNode node = cursor.Node;
			StructureNode parentNode = node.Parent;
			if (parentNode == null || node == document.RootNode)
			{
				throw new ArgumentException();
			}

			int atIndex = parentNode.GetChildNodeIndex(node);

			if (undoRedoBuffer != null)
				undoRedoBuffer.BeginTransaction();
			try
			{
				if (undoRedoBuffer != null)
					undoRedoBuffer.ControlState(new StructureUndoRedoControlState(document), StructureUndoRedoControlStateOptions.WhenUndo);

				if (undoRedoBuffer != null)
					undoRedoBuffer.OverlapCheck(node, StructureUndoRedoOverlapCheckOptions.WhenUndo |
						StructureUndoRedoOverlapCheckOptions.PushAwayLeft | StructureUndoRedoOverlapCheckOptions.PushAwayRight);

				parentNode.Remove(atIndex, 1);

				if (undoRedoBuffer != null)
					undoRedoBuffer.NodeRemove(parentNode, atIndex, node);

				// The original cursor is passed on so that a link line cursor keeps its depth when
				// the selection moves to a neighbour.
				StructureCursor cursorCopyResult = GetNewCursorAfterRemove(parentNode, atIndex, cursor);
				document.Selection = cursorCopyResult;

				if (undoRedoBuffer != null)
					undoRedoBuffer.ControlState(new StructureUndoRedoControlState(document), StructureUndoRedoControlStateOptions.WhenRedo);

				if (undoRedoBuffer != null) undoRedoBuffer.CommitTransaction();
			}
			catch
			{
				if (undoRedoBuffer != null) undoRedoBuffer.RollbackTransaction();
				throw;
			}
		}

		/// <summary>
		/// Requires a link line cursor strictly inside the line. For example, with
		/// End.VerticalUnits 4, positions 0 to 3 qualify and 4 does not.
		/// </summary>
		private bool _CanLinkLineToNode(StructureCursor cursor, object newNodeData)
		{
			return cursor.Node.Parent != null && cursor.Node != document.RootNode && cursor.IsLinkLine &&
				cursor.LinkLinePosition < cursor.Node.Placement.LinkLine.End.VerticalUnits;
		}

		/// <summary>
		/// Creates a new node and links it to the specified link line end
		/// so the node will join the same structure tree. The node can
		/// contain its own custom user data.
		/// </summary>
		/// <param name="cursor">Current active cursor.</param>
		/// <param name="newDataObject">User data object. Can be <c>null</c>.</param>
		/// <returns>Newly created and attached node.</returns>
		private StructureNode _LinkLineToNode(StructureCursor cursor, object newDataObject)
		{
			// Repeats the conditions of _CanLinkLineToNode, because _InsertSibling calls this
			// method directly without asking first.
			if (!cursor.IsLinkLine || cursor.LinkLinePosition >= cursor.Node.Placement.LinkLine.End.VerticalUnits)
			{
				throw new ArgumentException();
			}
			StructureNode parentNode = cursor.Node.Parent;
			if (parentNode == null || cursor.Node == document.RootNode)
			{
				throw new ArgumentException();
			}
			// The index is read before the tree changes. newNode later takes this slot.
			int atIndex = parentNode.GetChildNodeIndex(cursor.Node);

			var undoRedoBuffer = undoRedoBufferController;
			var overlapCheck = undoRedoBuffer != null ? undoRedoBuffer.MoveRecorder : null;
			if (overlapCheck == null) overlapCheck = NullStructureNodeMoveRecorder.Instance;

			// A null from CreateNode is treated as a failure before any transaction is opened.
			StructureNode newNode = document.CreateNode();
			if (newNode == null)
			{
				throw new InvalidOperationException();
			}

			using (newNode.SyncLock.AcquireWriter())
			{
				// null data leaves whatever Data CreateNode gave the new node.
				if (newDataObject != null)
				{
					newNode.Data = newDataObject;
				}

				if (undoRedoBuffer != null)
					undoRedoBuffer.BeginTransaction();
				try
				{
					if (undoRedoBuffer != null)
						undoRedoBuffer.ControlState(new StructureUndoRedoControlState(document), StructureUndoRedoControlStateOptions.WhenUndo);

					if (undoRedoBuffer != null)
						undoRedoBuffer.OverlapCheck(cursor.Node, StructureUndoRedoOverlapCheckOptions.WhenUndo |
							StructureUndoRedoOverlapCheckOptions.PushAwayLeft | StructureUndoRedoOverlapCheckOptions.PushAwayRight);

					StructureNode.LinkLineData oldPlacement;

					StructureNode.LinkLineData insertPlacement, remainderPlacement;

					oldPlacement = cursor.Node.Placement.LinkLine.SaveState();

					// newNode gets the fragment from 0 to the cursor position, and cursor.Node
					// keeps the fragment starting one past it. For example, at position 2,
					// cursor.Node's remainder starts at 3.
					insertPlacement = cursor.Node.Placement.LinkLine.FragmentToState(0, cursor.LinkLinePosition, true, true);
					remainderPlacement = cursor.Node.Placement.LinkLine.FragmentToState(cursor.LinkLinePosition + 1, true, true);

					// Do not try to place other sibling nodes here because 
					// shifting other node(s) will fail and exception will
					// be thrown there thus causing rollback for everything.
					newNode.Placement.LinkLine.RestoreState(insertPlacement, overlapCheck);

					// Push undo record before real changes.
					if (undoRedoBuffer != null)
						undoRedoBuffer.PlacementChange(newNode, StructureNode.LinkLineData.Empty, insertPlacement);

					// cursor.Node leaves the parent for index 0 of newNode before newNode is
					// inserted into the vacated slot, so the parent never holds both at once.
					newNode.MoveChildNodes(0, parentNode, atIndex, 1);

					if (undoRedoBuffer != null)
						undoRedoBuffer.NodesMove(parentNode, atIndex, newNode, 0, 1);

					cursor.Node.Placement.LinkLine.RestoreState(remainderPlacement, overlapCheck);

					// Push undo record before real changes.
					if (undoRedoBuffer != null)
						undoRedoBuffer.PlacementChange(cursor.Node, oldPlacement, remainderPlacement);

					// Actual modification step begins.
					parentNode.Insert(atIndex, newNode);

					if (undoRedoBuffer != null)
						undoRedoBuffer.NodeInsert(parentNode, atIndex, newNode);

					// Only newNode's neighbours are pushed. cursor.Node now sits under newNode.
					newNode.Placement.PushAwaySiblings(overlapCheck);

					if (undoRedoBuffer != null)
						undoRedoBuffer.OverlapCheck(newNode, StructureUndoRedoOverlapCheckOptions.WhenRedo |
							StructureUndoRedoOverlapCheckOptions.PushAwayLeft | StructureUndoRedoOverlapCheckOptions.PushAwayRight);

					document.Selection = new StructureCursor(newNode);

					if (undoRedoBuffer != null)
						undoRedoBuffer.ControlState(new StructureUndoRedoControlState(document), StructureUndoRedoControlStateOptions.WhenRedo);

					if (undoRedoBuffer != null) undoRedoBuffer.CommitTransaction();
				}
				catch
				{
					if (undoRedoBuffer != null) undoRedoBuffer.RollbackTransaction();
					throw;
				}
			}

			return newNode;
		}

		/// <summary>
		/// Walks down through nodes with exactly one child and returns the first node that has
		/// none. It returns null as soon as it meets a node with two or more children. Examples:
		/// A→B→C with C childless gives C; a childless tree gives itself; A→B with B holding X and
		/// Y gives null. Each step holds only the reader lock of the node it inspects.
		/// </summary>
		private StructureNode GetBottomNodeOfLinearTree(StructureNode tree)
		{
			int childCount;
			while (true)
			{
				using (tree.SyncLock.AcquireReader())
				{
					if ((childCount = tree.Count) != 1)
					{
						break;
					}
					tree = tree[0];
				}
			}
			if (childCount != 0)
			{
				return null;
			}
			return tree;
		}

		/// <summary>
		/// Picks the selection after a node has left parentNode at atIndex. The candidates are the
		/// sibling now before atIndex and the one now at atIndex, and the one nearer horizontally
		/// to the removed item wins. If neither exists, parentNode itself is selected. On the
		/// chosen sibling, the cursor keeps the removed cursor's depth when that sibling's link
		/// line is longer, and otherwise selects the whole node.
		/// </summary>
		private StructureCursor GetNewCursorAfterRemove(StructureNode parentNode, int atIndex, StructureCursor nodeCursor)
		{
			// The depth to keep is the full line length for a node cursor, or the position for a
			// link line cursor inside the line.
			int offsetIndex = nodeCursor.Node.Placement.LinkLine.End.VerticalUnits;
			if (nodeCursor.IsLinkLine && nodeCursor.LinkLinePosition < offsetIndex)
			{
				offsetIndex = nodeCursor.LinkLinePosition;
			}
			StructureCursor resultCursor = StructureCursor.Empty;
			if (atIndex > 0)
			{
				StructureNode node = parentNode[atIndex - 1];
				resultCursor = node.Placement.LinkLine.End.VerticalUnits > offsetIndex ? new StructureCursor(node, offsetIndex) : new StructureCursor(node);
			}

			if (atIndex < parentNode.Count)
			{
				StructureNode node = parentNode[atIndex];
				StructureCursor tmpCursor = node.Placement.LinkLine.End.VerticalUnits > offsetIndex ? new StructureCursor(node, offsetIndex) : new StructureCursor(node);

				if (resultCursor.IsEmpty)
				{
					resultCursor = tmpCursor;
				}
				else
				{
					int horzOffset = nodeCursor.Node.Placement.LinkLine.HorizontalOffsetAt(offsetIndex);
					int leftHorzOffset = resultCursor.IsLinkLine ? resultCursor.Node.Placement.LinkLine.HorizontalOffsetAt(resultCursor.LinkLinePosition) : resultCursor.Node.Placement.PinX + resultCursor.Node.Placement.Right;
					int rightHorzOffset = tmpCursor.IsLinkLine ? tmpCursor.Node.Placement.LinkLine.HorizontalOffsetAt(tmpCursor.LinkLinePosition) : tmpCursor.Node.Placement.PinX + tmpCursor.Node.Placement.Left;

					// leftHorzOffset becomes the gap from the left candidate's right side to the
					// removed item's left side. rightHorzOffset becomes the gap from the removed
					// item's right side to the right candidate's left side. For a link line
					// cursor, both gaps are measured from the single line point.
					leftHorzOffset = (nodeCursor.IsLinkLine ? horzOffset : horzOffset + nodeCursor.Node.Placement.Left) - leftHorzOffset;
					rightHorzOffset -= nodeCursor.IsLinkLine ? horzOffset : horzOffset + nodeCursor.Node.Placement.Right;
					// Examples: gaps of left 8 and right 3 pick the right sibling. Left 8 and
					// right -2 also pick the right. Left -1 and right 5 keep the left. When both
					// gaps are negative, the right sibling wins only if its gap is the smaller
					// one.
					if (rightHorzOffset < 0)
					{
						if (leftHorzOffset > 0 || rightHorzOffset < leftHorzOffset)
						{
							resultCursor = tmpCursor;
						}
					}
					else
					{
						if (leftHorzOffset > 0 && rightHorzOffset < leftHorzOffset)
						{
							resultCursor = tmpCursor;
						}
					}
				}
			}
			// This happens only when the parent has no children left.
			if (resultCursor.IsEmpty)
			{
				resultCursor = new StructureCursor(parentNode);
			}
			return resultCursor;
		}

		/// <summary>
		/// Never null, because the constructor rejects null.
		/// </summary>
		private readonly StructureDocument document;

		/// <summary>
		/// May be null. Each worker reads it into a local and checks that local before every
		/// record.
		/// </summary>
		private readonly IStructureUndoRedoBufferController undoRedoBufferController;

		/// <summary>
		/// Filled in by the Clipboard getter on first use.
		/// </summary>
		private IStructureClipboardController clipboard;
	}
}
