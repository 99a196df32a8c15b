namespace MELMEREN.Windows.Forms {
	using System;
	using MELMEREN.Threading;
#if DEBUG
	using MELMEREN.Diagnostics;
#endif
	using MELMEREN.UndoManagement;

	public class DefaultStructureUndoRedoBuffer : IStructureUndoRedoBufferController {
		private readonly IUndoRedoStorage storage;
		private IUndoRedoStorageTransaction currentTransaction;
		private readonly WeakReference focusId = new WeakReference(null);
		private readonly NodeMoveRecorder nodeRecorder;
		private EventHandler focusLostListener;

		public DefaultStructureUndoRedoBuffer()
			: this(new ReaderWriterLock()) {
		}

		public DefaultStructureUndoRedoBuffer(IReaderWriterLock syncLock)
			: this(new DefaultUndoRedoStorage(syncLock)) {
		}

		public DefaultStructureUndoRedoBuffer(IUndoRedoStorage storage) {
			if (storage == null) throw new ArgumentNullException("storage");
			this.storage = storage;
			this.nodeRecorder = new NodeMoveRecorder(this);
		}


		public IReaderWriterLock SyncLock {
			get { return storage.SyncLock; }
		}

		public void Undo() {
			storage.Undo(null);
		}

		public void Redo() {
			storage.Redo(null);
		}

		public bool CanUndo {
			get { return storage.CanUndo; }
		}

		public bool CanRedo {
			get { return storage.CanRedo; }
		}

		public object GetPositionSnapshot() {
			return storage.GetPositionSnapshot(false);
		}

		public bool IsPositioned(object snapshotObject) {
			return storage.IsPositioned(snapshotObject);
		}

		event EventHandler canUndoChanged;

		public event EventHandler CanUndoChanged {
			add {
				if (value != null) {
					EventHandler firstInvokee;
					firstInvokee = this.canUndoChanged;
					this.canUndoChanged += value;
					if (firstInvokee == null) {
						storage.CanUndoChanged += new EventHandler(storage_CanUndoChanged);
					}
				}
			}
			remove {
				if (value != null) {
					this.canUndoChanged -= value;
					if (this.canUndoChanged == null) {
						storage.CanUndoChanged -= new EventHandler(storage_CanUndoChanged);
					}
				}
			}
		}

		event EventHandler canRedoChanged;

		public event EventHandler CanRedoChanged {
			add {
				if (value != null) {
					EventHandler firstInvokee;
					firstInvokee = this.canRedoChanged;
					this.canRedoChanged += value;
					if (firstInvokee == null) {
						storage.CanRedoChanged += new EventHandler(storage_CanRedoChanged);
					}
				}
			}
			remove {
				if (value != null) {
					this.canRedoChanged -= value;
					if (this.canRedoChanged == null) {
						storage.CanRedoChanged -= new EventHandler(storage_CanRedoChanged);
					}
				}
			}
		}

		event EventHandler positionChanged;

		public event EventHandler PositionChanged {
			add {
				if (value != null) {
					EventHandler firstInvokee;
					firstInvokee = this.positionChanged;
					this.positionChanged += value;
					if (firstInvokee == null) {
						storage.PositionChanged += new EventHandler(storage_PositionChanged);
					}
				}
			}
			remove {
				if (value != null) {
					this.positionChanged -= value;
					if (this.positionChanged == null) {
						storage.PositionChanged -= new EventHandler(storage_PositionChanged);
					}
				}
			}
		}

		public void TakeFocus(object id, EventHandler focusLostListener) {
			if (id == null) throw new ArgumentNullException("id");
			if (focusLostListener == null) throw new ArgumentNullException("focusLostListener");
			using (SyncLock.AcquireWriter()) {
				object currentFocus = GetCurrentFocusID();
				if (currentFocus != null && id != currentFocus) throw new InvalidOperationException("Focus is currently being held.");
				ChangeFocus(id, focusLostListener);
			}
		}

		public void ReleaseFocus(object id) {
			if (id == null) throw new ArgumentNullException("id");
			using (SyncLock.AcquireWriter()) {
				object currentFocus = GetCurrentFocusID();
				if (currentFocus != null && id != currentFocus) throw new InvalidOperationException("Specified ID object is not holding the focus.");
				ChangeFocus(null, null);
			}
		}

		public bool Focused(object id) {
			bool retVal;
			using (SyncLock.AcquireReader()) {
				retVal = id == GetCurrentFocusID();
			}
			return retVal;
		}

		public void Clear() {
			storage.Clear();
		}

		public bool InTransaction {
			get {
				bool inTransaction;
				using (SyncLock.AcquireReader()) {
					inTransaction = (currentTransaction != null);
				}
				return inTransaction;
			}
		}

		public void BeginTransaction() {
			using (SyncLock.AcquireWriter()) {
				currentTransaction = ((currentTransaction != null) ? currentTransaction.BeginTransaction() : storage.BeginTransaction());
			}
		}

		public void CommitTransaction() {
			using (SyncLock.AcquireWriter()) {
				if (currentTransaction == null) throw new InvalidOperationException();
				IUndoRedoStorageTransaction parentTransaction = currentTransaction.ParentTransaction;
				currentTransaction.Commit(null);
				currentTransaction = parentTransaction;
			}
		}

		public void RollbackTransaction() {
			using (SyncLock.AcquireWriter()) {
				if (currentTransaction == null) throw new InvalidOperationException();
				IUndoRedoStorageTransaction parentTransaction = currentTransaction.ParentTransaction;
				currentTransaction.Rollback(null);
				currentTransaction = parentTransaction;
			}
		}

		public IStructureNodeMoveRecorder MoveRecorder {
			get { return this.nodeRecorder; }
		}

		///////////////////////////////////////////////////////////////////////////////
		// Thread Sync Access Methods
		///////////////////////////////////////////////////////////////////////////////
		public void DataChange(StructureNode node, object oldData, object newData) {
			using (SyncLock.AcquireWriter()) {
				Add(new DataChangeOperation(node, oldData, newData));
			}
		}

		public void NodeInsert(StructureNode parentNode, int atIndex, StructureNode childNode) {
			using (SyncLock.AcquireWriter()) {
				Add(new NodeInsertOperation(parentNode, atIndex, childNode));
			}
		}

		public void NodeRemove(StructureNode parentNode, int atIndex, StructureNode childNode) {
			using (SyncLock.AcquireWriter()) {
				Add(new NodeRemoveOperation(parentNode, atIndex, childNode));
			}
		}

		public void NodesMove(StructureNode srcNode, int srcIndex, StructureNode destNode, int destIndex, int count) {
			using (SyncLock.AcquireWriter()) {
				Add(new NodesMoveOperation(srcNode, srcIndex, destNode, destIndex, count));
			}
		}

		public void PlacementChange(StructureNode node, StructureNode.LinkLineData oldLinkLineData, StructureNode.LinkLineData newLinkLineData) {
			if (!oldLinkLineData.Equals(newLinkLineData)) {
				using (SyncLock.AcquireWriter()) {
					Add(new PlacementChangeOperation(node, oldLinkLineData, newLinkLineData));
				}
			}
		}

		public void OverlapCheck(StructureNode node, StructureUndoRedoOverlapCheckOptions options) {
			if ((options & StructureUndoRedoOverlapCheckOptions.Whenever) != 0) {
				using (SyncLock.AcquireWriter()) {
					Add(new OverlapCheckOperation(node, options));
				}
			}
		}

		public void ControlState(StructureUndoRedoControlState state, StructureUndoRedoControlStateOptions options) {
			using (SyncLock.AcquireWriter()) {
				Add(new ControlStateOperation(state, options));
			}
		}

		///////////////////////////////////////////////////////////////////////////////
		// NodeMovePlacementInfo
		///////////////////////////////////////////////////////////////////////////////
		private struct NodeMovePlacementInfo {
			public int ParentOffset, LinkLineVerticalUnit;
			public StructureNode.LinkLineNode[] LinkLineNodes;
			public int Left, Right, Height;
			public int SubOffset;

			public NodeMovePlacementInfo(StructureNode node)
				: this(node.Placement.LinkLine.ParentOffset, node.Placement.LinkLine.VerticalUnit, node.Placement.LinkLine.ToArray(), node.Placement.Left, node.Placement.Right, node.Placement.Height, node.Placement.SubOffset) {
			}

			public NodeMovePlacementInfo(int parentOffset, int linkLineVertUnit, StructureNode.LinkLineNode[] linkLineNodes, int left, int right, int height, int subOffset) {
				this.ParentOffset = parentOffset;
				this.LinkLineVerticalUnit = linkLineVertUnit;
				this.LinkLineNodes = linkLineNodes;
				this.Left = left;
				this.Right = right;
				this.Height = height;
				this.SubOffset = subOffset;
			}
		} // NodeMovePlacementInfo

		///////////////////////////////////////////////////////////////////////////////
		// NodeMovePlacementPair
		///////////////////////////////////////////////////////////////////////////////
		private class NodeMovePlacementPair {
			public static readonly NodeMovePlacementPair[] EmptyPairs = new NodeMovePlacementPair[0];

			public readonly StructureNode Node;
			public readonly NodeMovePlacementInfo OldPlacement;
			public readonly NodeMovePlacementInfo NewPlacement;

			public NodeMovePlacementPair(StructureNode node, NodeMovePlacementInfo oldPlacement, NodeMovePlacementInfo newPlacement) {
				this.Node = node;
				this.OldPlacement = oldPlacement;
				this.NewPlacement = newPlacement;
			}
		} // NodeMovePlacementPair

		///////////////////////////////////////////////////////////////////////////////
		// NodeMoveRecorder
		///////////////////////////////////////////////////////////////////////////////
		private class NodeMoveRecorder : IStructureNodeMoveRecorder {
			private class NodeMoveRecord {
				public readonly StructureNode Node;
				public NodeMovePlacementInfo OriginalPlacement;

				public NodeMoveRecord(StructureNode node) {
					this.Node = node;
					this.Reset();
				}

				public void Reset() {
					this.OriginalPlacement = new NodeMovePlacementInfo(this.Node);
				}
			}


			private readonly DefaultStructureUndoRedoBuffer buffer;
			private readonly System.Collections.Generic.List<NodeMoveRecord> originalPlacements = new System.Collections.Generic.List<NodeMoveRecord>();


			public NodeMoveRecorder(DefaultStructureUndoRedoBuffer buffer) {
				this.buffer = buffer;
			}


			public void PlacementChanging(StructureNode node) {
				if (node == null) throw new ArgumentNullException("node");
				using (buffer.SyncLock.AcquireWriter()) {
					for (int i = 0, count = this.originalPlacements.Count; i < count; i++) {
						NodeMoveRecord nodeMoveRecord = this.originalPlacements[i];
						if (nodeMoveRecord.Node == node) return;
					}
					this.originalPlacements.Add(new NodeMoveRecord(node));
				}
			}

			public void PlacementChanged(StructureNode node) {
				if (node == null) throw new ArgumentNullException("node");
			}

			public void Clear() {
				using (buffer.SyncLock.AcquireWriter()) {
					this.originalPlacements.Clear();
				}
			}

			public NodeMovePlacementPair[] ToArray() {
				using (buffer.SyncLock.AcquireReader()) {
					if (this.originalPlacements.Count == 0) return NodeMovePlacementPair.EmptyPairs;
					NodeMovePlacementPair[] pairs = new NodeMovePlacementPair[this.originalPlacements.Count];
					for (int i = 0, count = this.originalPlacements.Count; i < count; i++) {
						NodeMoveRecord nodeMoveRecord = this.originalPlacements[i];
						pairs[i] = new NodeMovePlacementPair(
							nodeMoveRecord.Node,
							nodeMoveRecord.OriginalPlacement,
							new NodeMovePlacementInfo(nodeMoveRecord.Node));
					}
					return pairs;
				}
			}
		} // NodeMoveRecorder

		///////////////////////////////////////////////////////////////////////////////
		// Undo/Redo Operations
		///////////////////////////////////////////////////////////////////////////////
		private void Add(IUndoRedoStorageOperation operation) {
			if (currentTransaction != null) {
				currentTransaction.Add(operation);
			}
			else {
				IUndoRedoStorageTransaction localTransaction = storage.BeginTransaction();
				localTransaction.Add(operation);
				localTransaction.Commit(null);
			}
		}

		private class DataChangeOperation : AbstractUndoRedoStorageOperation {
			private readonly StructureNode node;
			private readonly object oldData, newData;

			public DataChangeOperation(StructureNode node, object oldData, object newData) {
				if (node == null) throw new ArgumentNullException("node");
				this.node = node;
				this.oldData = oldData;
				this.newData = newData;
			}

			public override void Perform(object invoker) {
				this.node.Data = this.newData;
			}

			public override void Rollback(object invoker) {
				this.node.Data = this.oldData;
			}
		}

		private abstract class AbstractNodeInsertRemoveOperation : AbstractUndoRedoStorageOperation {
			private readonly StructureNode parentNode;
			private readonly int atIndex;
			private readonly StructureNode node;

			public AbstractNodeInsertRemoveOperation(StructureNode parentNode, int atIndex, StructureNode node) {
				if (parentNode == null) {
					throw new ArgumentNullException("parentNode");
				}
				if (atIndex < 0 || atIndex > parentNode.Count) {
					throw new ArgumentOutOfRangeException("atIndex");
				}
				if (node == null) {
					throw new ArgumentNullException("node");
				}
				this.parentNode = parentNode;
				this.atIndex = atIndex;
				this.node = node;
			}

			protected void Insert() {
				this.parentNode.Insert(atIndex, new StructureNode[1] { node });
			}
			protected void Remove() {
				this.parentNode.Remove(this.atIndex, 1);
			}
		}

		private class NodeInsertOperation : AbstractNodeInsertRemoveOperation {
			public NodeInsertOperation(StructureNode parentNode, int atIndex, StructureNode node)
				: base(parentNode, atIndex, node) {
				if (atIndex >= parentNode.Count) throw new ArgumentOutOfRangeException("atIndex");
			}

			public override void Perform(object invoker) {
				this.Insert();
			}

			public override void Rollback(object invoker) {
				this.Remove();
			}
		}

		private class NodeRemoveOperation : AbstractNodeInsertRemoveOperation {
			public NodeRemoveOperation(StructureNode parentNode, int atIndex, StructureNode node) : base(parentNode, atIndex, node) {
			}

			public override void Perform(object invoker) {
				this.Remove();
			}

			public override void Rollback(object invoker) {
				this.Insert();
			}
		}

		private class NodesMoveOperation : AbstractUndoRedoStorageOperation {
			private readonly StructureNode srcNode;
			private readonly int srcIndex;
			private readonly StructureNode destNode;
			private readonly int destIndex;
			private readonly int count;

			public NodesMoveOperation(StructureNode srcNode, int srcIndex, StructureNode destNode, int destIndex, int count) {
				if (srcNode == null) throw new ArgumentNullException("srcNode");
				int srcNodeCount = srcNode.Count;
				if (srcIndex < 0 || srcIndex > srcNodeCount) throw new ArgumentOutOfRangeException("srcIndex");
				if (destNode == null) throw new ArgumentNullException("destNode");
				if (destIndex < 0 || destIndex > destNode.Count - count) throw new ArgumentOutOfRangeException("destIndex");
				if (count < 0 || srcIndex > srcNodeCount) throw new ArgumentOutOfRangeException("count");

				this.srcNode = srcNode;
				this.srcIndex = srcIndex;
				this.destNode = destNode;
				this.destIndex = destIndex;
				this.count = count;
			}

			public override void Perform(object invoker) {
				this.destNode.MoveChildNodes(this.destIndex, this.srcNode, this.srcIndex, count);
			}

			public override void Rollback(object invoker) {
				this.srcNode.MoveChildNodes(this.srcIndex, this.destNode, this.destIndex, count);
			}
		}

		private class PlacementChangeOperation : AbstractUndoRedoStorageOperation {
			private readonly StructureNode node;
			private readonly StructureNode.LinkLineData oldLinkLineData, newLinkLineData;

			public PlacementChangeOperation(StructureNode node, StructureNode.LinkLineData oldLinkLineData, StructureNode.LinkLineData newLinkLineData) {
				if (node == null) throw new ArgumentNullException("node");
				this.node = node;
				this.oldLinkLineData = oldLinkLineData;
				this.newLinkLineData = newLinkLineData;
			}

			public override void Perform(object invoker) {
				this.node.Placement.LinkLine.RestoreState(this.newLinkLineData, null);
			}

			public override void Rollback(object invoker) {
				this.node.Placement.LinkLine.RestoreState(this.oldLinkLineData, null);
			}
		}

		private class OverlapCheckOperation : AbstractUndoRedoStorageOperation {
			private readonly StructureNode node;
			private readonly StructureUndoRedoOverlapCheckOptions options;

			public OverlapCheckOperation(StructureNode node, StructureUndoRedoOverlapCheckOptions options) {
				if (node == null) throw new ArgumentNullException("node");
				if ((options & StructureUndoRedoOverlapCheckOptions.Whenever) == 0) throw new ArgumentOutOfRangeException("options", "At least one of WhenUndo or WhenRedo constants should be included.");
				this.node = node;
				this.options = options;
			}

			public override void Perform(object invoker) {
				if ((options & StructureUndoRedoOverlapCheckOptions.WhenRedo) != 0) {
					OverlapCheck();
				}
			}

			public override void Rollback(object invoker) {
				if ((options & StructureUndoRedoOverlapCheckOptions.WhenUndo) != 0) {
					OverlapCheck();
				}
			}

			private void OverlapCheck() {
				if ((options & StructureUndoRedoOverlapCheckOptions.PushAwayLeft) != 0) {
					if ((options & StructureUndoRedoOverlapCheckOptions.PushAwayRight) != 0) {
						node.Placement.PushAwaySiblings(NullStructureNodeMoveRecorder.Instance);
					}
					else {
						node.Placement.PushAwayLeftSiblings(NullStructureNodeMoveRecorder.Instance);
					}
				}
				else if ((options & StructureUndoRedoOverlapCheckOptions.PushAwayRight) != 0) {
					node.Placement.PushAwayRightSiblings(NullStructureNodeMoveRecorder.Instance);
				}
			}
		}

		private class ControlStateOperation : AbstractUndoRedoStorageOperation {
			private readonly StructureUndoRedoControlState state;
			private readonly StructureUndoRedoControlStateOptions options;

			public ControlStateOperation(StructureUndoRedoControlState state, StructureUndoRedoControlStateOptions options) {
				this.state = state;
				this.options = options;
			}

			public override void Perform(object invoker) {
				if (options == StructureUndoRedoControlStateOptions.WhenRedo) {
					SetState();
				}
			}

			public override void Rollback(object invoker) {
				if (options == StructureUndoRedoControlStateOptions.WhenUndo) {
					SetState();
				}
			}

			private void SetState() {
				this.state.Document.Selection = this.state.Cursor;
			}
		}

		///////////////////////////////////////////////////////////////////////////////
		// Focus
		///////////////////////////////////////////////////////////////////////////////
		private object GetCurrentFocusID() {
			object currentFocusID = this.focusId.Target;
			if (currentFocusID == null) {
				ChangeFocus(null, null);
			}
			return currentFocusID;
		}

		private void ChangeFocus(object id, EventHandler focusLostListener) {
			EventHandler _focusLostListener = this.focusLostListener;
			this.focusLostListener = focusLostListener;
			this.focusId.Target = id;
			if (_focusLostListener != null) _focusLostListener(this, EventArgs.Empty);
		}


		///////////////////////////////////////////////////////////////////////////////
		// Event Handlers
		///////////////////////////////////////////////////////////////////////////////
		private void storage_CanUndoChanged(object sender, EventArgs e) {
			EventHandler evHandler = this.canUndoChanged;
			if (evHandler != null) evHandler(this, e);
		}

		private void storage_CanRedoChanged(object sender, EventArgs e) {
			EventHandler evHandler = this.canRedoChanged;
			if (evHandler != null) evHandler(this, e);
		}

		private void storage_PositionChanged(object sender, EventArgs e) {
			EventHandler evHandler = this.positionChanged;
			if (evHandler != null) evHandler(this, e);
		}
	} // DefaultStructureUndoRedoBuffer
} // MELMEREN.Windows.Forms
