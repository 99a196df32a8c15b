/*
 * Declares the contracts of a structure editor working on StructureNode, StructureCursor and
 * StructureDocument: clipboard, measuring registry, editing controller, undo/redo buffer and its
 * recorders. Four of them expose an IReaderWriterLock through SyncLock, and the undo controller
 * inherits it. IStructureController ties the parts together by handing out its Document,
 * UndoRedoBufferController and Clipboard. Editing and clipboard operations come in pairs, a bool
 * Can* query beside the method that acts, and changes are announced through plain EventHandler
 * events.
 */
using System;
using MELMEREN.Threading;

namespace MELMEREN.Windows.Forms {
	#region Clipboard
	/// <summary>
	/// Put and Get each have a query, CanPut and CanGet; CanGetChanged is the event tied to CanGet.
	/// </summary>
	public interface IStructureClipboardController {
		#region Thread Safe Support
		IReaderWriterLock SyncLock {
			get ;
		}
		#endregion Thread Safe Support
		bool CanPut( StructureCursor cursor );
		void Put( StructureCursor cursor );

		bool CanGet( );
		StructureNode Get( );
		event EventHandler CanGetChanged;
	}
	#endregion Clipboard
	#region MeasuringController =============================================
	public interface IStructureMeasuringController {
		IReaderWriterLock SyncLock {
			get;
		}
		StructureMeasuringRange MeasureNeeded( StructureNode node );
		/// <summary>
		/// Unlike MeasureNeeded, which takes the node from the caller, this one returns a range and
		/// gives the node through its out parameter.
		/// </summary>
		StructureMeasuringRange FindMeasureNeeded( out StructureNode node );
		/// <summary>
		/// Register and Unregister take the same node-and-range pair.
		/// </summary>
		void RegisterMeasure( StructureNode node, StructureMeasuringRange range );
		void UnregisterMeasure( StructureNode node, StructureMeasuringRange range );
		void Reset();
		event EventHandler Changed;
	}
	#endregion MeasuringController ==========================================
	#region StructureController
	public interface IStructureController {
		IReaderWriterLock SyncLock {
			get ;
		}
		StructureDocument Document {
			get ;
		}
		IStructureUndoRedoBufferController UndoRedoBufferController {
			get ;
		}
		IStructureClipboardController Clipboard {
			get ;
		}
		/// <summary>
		/// Each Insert method has a Can twin taking the same cursor and new node, for left, right,
		/// above and below.
		/// </summary>
		bool CanInsertLeft( StructureCursor cursor, StructureNode newNode );
		void InsertLeft( StructureCursor cursor, StructureNode newNode );
		bool CanInsertRight( StructureCursor cursor, StructureNode newNode );
		void InsertRight( StructureCursor cursor, StructureNode newNode );
		bool CanInsertAbove( StructureCursor cursor, StructureNode newNode );
		void InsertAbove( StructureCursor cursor, StructureNode newNode );
		bool CanInsertBelow( StructureCursor cursor, StructureNode newNode );
		void InsertBelow( StructureCursor cursor, StructureNode newNode );

		bool CanRemove( StructureCursor cursor );
		void Remove( StructureCursor cursor );
		bool CanRemoveTree( StructureCursor cursor );
		void RemoveTree( StructureCursor cursor );
		/// <summary>
		/// Unlike the inserts, the link takes raw node data as an object and returns the
		/// StructureNode it produces.
		/// </summary>
		bool CanLinkLineToNode( StructureCursor cursor, object newNodeData );
		StructureNode LinkLineToNode( StructureCursor cursor, object newNodeData );
	}
	#endregion StructureController
	#region StructureCustomUndoRedo Interface ===============================
	/// <summary>
	/// Perform and Rollback both receive the buffer controller, so a custom step acts through it in
	/// either direction.
	/// </summary>
	public interface IStructureCustomUndoRedoBufferOperation {
		void Perform( IStructureUndoRedoBufferController controller );
		void Rollback( IStructureUndoRedoBufferController controller );
	}
	#endregion StructureCustomUndoRedo Interface ============================
	#region IStructureNodeMoveRecorder ======================================
	/// <summary>
	/// Receives a node in two calls, one named for before a placement change and one for after.
	/// </summary>
	public interface IStructureNodeMoveRecorder {
		void PlacementChanging( StructureNode node );
		void PlacementChanged( StructureNode node );
	}
	#endregion IStructureNodeMoveRecorder ===================================
	#region StructureUndoRedoBuffer =========================================
	public interface IStructureUndoRedoBuffer {
		IReaderWriterLock SyncLock {
			get ;
		}
		void Undo();
		void Redo();
		bool CanUndo { get; }
		bool CanRedo { get; }
		/// <summary>
		/// The snapshot is an untyped object that IsPositioned takes back, so callers never look
		/// inside it.
		/// </summary>
		object GetPositionSnapshot();
		bool IsPositioned( object     snapshotObject );
		event EventHandler CanUndoChanged;
		event EventHandler CanRedoChanged;
		event EventHandler PositionChanged;
	}
	/// <summary>
	/// Adds to the read side focus ownership keyed by an id object, transactions, and one recording
	/// method for each kind of change.
	/// </summary>
	public interface IStructureUndoRedoBufferController: IStructureUndoRedoBuffer {
		/// <summary>
		/// TakeFocus also takes an EventHandler listener; ReleaseFocus and Focused take the same
		/// id.
		/// </summary>
		void TakeFocus( object id, EventHandler focusLostListener );
		void ReleaseFocus( object id );
		bool Focused( object id );
		void Clear();
		bool InTransaction { get ; }
		/// <summary>
		/// BeginTransaction pairs with CommitTransaction or RollbackTransaction, and InTransaction
		/// reports whether one is open.
		/// </summary>
		void BeginTransaction();
		void CommitTransaction();
		void RollbackTransaction();
		IStructureNodeMoveRecorder MoveRecorder { get ; }
		/// <summary>
		/// Inserts and removals are recorded with parent, index and child; moves also record a
		/// destination and a count.
		/// </summary>
		void DataChange( StructureNode node, object oldData, object newData );
		void NodeInsert( StructureNode parentNode, int atIndex, StructureNode childNode );
		void NodeRemove( StructureNode parentNode, int atIndex, StructureNode childNode );
		void NodesMove( StructureNode srcNode, int srcIndex, StructureNode destNode, int destIndex, int count );
		void PlacementChange( StructureNode node, StructureNode.LinkLineData oldLinkLineData, StructureNode.LinkLineData newLinkLineData );
		void OverlapCheck( StructureNode node, StructureUndoRedoOverlapCheckOptions options );
		void ControlState( StructureUndoRedoControlState state, StructureUndoRedoControlStateOptions options );
	}
	#endregion StructureUndoRedoBuffer ======================================
}
