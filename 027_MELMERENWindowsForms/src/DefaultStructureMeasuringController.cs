/*
 * Keeps the set of structure-document nodes that still need measuring, each tagged as needing only
 * itself (Single) or its whole subtree (Tree), all guarded by the document's reader/writer lock.
 * UnregisterMeasure marks a node and raises Changed when the mark grows. RegisterMeasure clears a
 * mark, and clearing a Tree mark with Single passes the Tree mark down to each direct child. Reset
 * starts over with the root marked Tree.
 */
#region Using directives

#endregion

namespace MELMEREN.Windows.Forms {
	public class DefaultStructureMeasuringController : IStructureMeasuringController {
		readonly StructureDocument document;
		/// <summary>
		/// Maps a node to its StructureMeasuringRange; a node with no entry needs no measuring.
		/// </summary>
		readonly System.Collections.Hashtable invalidated;

		public DefaultStructureMeasuringController(StructureDocument document) {
			if(document == null) {
				throw new System.ArgumentNullException("document");
			}
			this.document = document;
			this.invalidated = new System.Collections.Hashtable();
			// Marks the whole document as needing measuring from the start; the null check above
			// must come first because Reset reads the document's lock and root.
			Reset();
		}

		#region IStructureMeasuringController Members

		public MELMEREN.Threading.IReaderWriterLock SyncLock {
			get {
				return document.SyncLock;
			}
		}

		public StructureMeasuringRange MeasureNeeded(StructureNode node) {
			if(node != null) {
				using(this.SyncLock.AcquireReader()) {
					object val = this.invalidated[node];
					if(val != null) {
						return (StructureMeasuringRange)val;
					}
				}
			}
			return StructureMeasuringRange.None;
		}

		/// <summary>
		/// Returns whichever pending entry the hashtable enumerates first, so the order is not
		/// defined; when nothing is pending, node is null and the result is None.
		/// </summary>
		public StructureMeasuringRange FindMeasureNeeded(out StructureNode node) {
			using(this.SyncLock.AcquireReader()) {
				foreach(System.Collections.DictionaryEntry entry in this.invalidated) {
					node		= (StructureNode)entry.Key;
					return (StructureMeasuringRange)entry.Value;
				}
			}
			node = null;
			return StructureMeasuringRange.None;
		}

		public void RegisterMeasure(StructureNode node, StructureMeasuringRange range) {
			if(node == null) 
				return;

			using(this.SyncLock.AcquireWriter()) {
				switch(range) {
					// The node itself has been measured. If it was marked Tree, each direct child
					// is marked Tree before the node's own mark is removed, so the subtree work
					// moves down one level.
					case StructureMeasuringRange.Single: {
						object val = this.invalidated[node];
						if(val != null) {
							if((StructureMeasuringRange)val == StructureMeasuringRange.Tree) {
								using(node.SyncLock.AcquireReader()) {
									int count = node.Count;
									for(int i = 0; i < count; i++) {
										this.UnregisterMeasure(node[i], StructureMeasuringRange.Tree);
									}
								}
							}
							this.invalidated.Remove(node);
						}
					} break;
					case StructureMeasuringRange.Tree: {
						// The whole subtree has been measured, so only this node's entry is
						// removed.
						this.invalidated.Remove(node);
					} break;
				}
			}
		}

		public void UnregisterMeasure(StructureNode node, StructureMeasuringRange range) {
			if(node == null) 
				return;

			using(this.SyncLock.AcquireWriter()) {
				switch(range) {
					case StructureMeasuringRange.Single: {
						object val = this.invalidated[node];
						// A node already marked Tree keeps that mark, since Tree covers Single;
						// Changed fires only when the mark is new.
						if(val == null || (StructureMeasuringRange)val == StructureMeasuringRange.None) {
							this.invalidated[node] = StructureMeasuringRange.Single;
							InvokeChanged(System.EventArgs.Empty);
						}
					} break;
					case StructureMeasuringRange.Tree: {
						object val = this.invalidated[node];
						// Tree replaces a missing or Single mark, and Changed fires only on that
						// change.
						if(val == null || (StructureMeasuringRange)val != StructureMeasuringRange.Tree) {
							this.invalidated[node] = StructureMeasuringRange.Tree;
							InvokeChanged(System.EventArgs.Empty);
						}
					} break;
				}
			}
		}

		public void Reset() {
			using(this.SyncLock.AcquireWriter()) {
				this.invalidated.Clear();
				// Marking the root raises Changed once, and Reset then raises it a second time.
				UnregisterMeasure(this.document.RootNode, StructureMeasuringRange.Tree);
				InvokeChanged(System.EventArgs.Empty);
			}
		}

		public event System.EventHandler Changed;

		/// <summary>
		/// Copying the delegate to a local means a handler removed between the check and the call
		/// cannot leave a null to invoke. Within this class it is called while the writer lock is
		/// held, so handlers run under that lock.
		/// </summary>
		protected void InvokeChanged(System.EventArgs e) {
			System.EventHandler _changed = this.Changed;
			if(_changed != null) {
				_changed(this, e);
			}
		}

		#endregion
	}
}
