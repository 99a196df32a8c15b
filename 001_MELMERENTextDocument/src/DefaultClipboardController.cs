/*
 * Connects a document controller to the system clipboard. Copy writes the selection twice: as
 * plain Unicode text, and in a private binary format that also records the folds inside the
 * selection. Paste prefers the private format and falls back to plain text, inserts through the
 * controller inside an undo transaction, and recreates the recorded folds through the folding
 * strategy. Each ControllerInstance caches the last reported CanCopy and CanPaste values. It
 * raises a change event only when a document, read-only, selection or clipboard notification
 * actually moves one of them. Instances subscribe in their constructor and must be disposed to
 * detach from the controller and from the shared clipboard notifier.
 */
using MELMEREN.SourceCode;
using MELMEREN.Tools;
using MELMEREN.Windows.Forms;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace MELMEREN.TextDocument {
	public sealed class DefaultClipboardController : IClipboardController {
		/// <summary>
		/// The controller keeps no state of its own, so one shared instance serves every document;
		/// all per-document state lives in the object CreateInstance returns.
		/// </summary>
		public static readonly DefaultClipboardController Instance = new DefaultClipboardController();

		DefaultClipboardController() {
		}

		public IClipboardControllerInstance CreateInstance(DocumentController controller) {
			if (controller == null) {
				throw new ArgumentNullException("controller");
			}
			return new ControllerInstance(controller);
		}

		class ControllerInstance : IClipboardControllerInstance, IDisposable {
			readonly DocumentController controller;
			bool lastEventCanCopy;
			bool lastEventCanPaste;

			public ControllerInstance(DocumentController controller) {
				if (controller == null) {
					throw new ArgumentNullException("controller");
				}
				this.controller = controller;
				// Seeding the cached flags with the current values means the first change event
				// fires only on a real transition, not on the first notification.
				using (this.controller.SyncLock.AcquireReader()) {
					lastEventCanCopy = CanCopy;
					lastEventCanPaste = CanPaste;
				}
				EventHandler onDocChanged = controller_Changed;
				this.controller.DocumentChanged += onDocChanged;
				this.controller.ReadOnlyChanged += onDocChanged;
				this.controller.Selection.Changed += onDocChanged;
				// Clipboard changes made by other programs can alter CanPaste, so the instance
				// listens to the shared notifier as well as to the controller.
				ClipboardChangeNotifier.Instance.AddChangeListener(CheckForCanPasteChange);
			}

			public void Dispose() {
				// Clearing the handlers before detaching means later checks find no subscribers.
				this.canCopyChanged = null;
				this.canPasteChanged = null;
				// A delegate built from the same method on the same instance compares equal to the
				// one added in the constructor, which is what lets these removals succeed.
				EventHandler onDocChanged = controller_Changed;
				controller.DocumentChanged -= onDocChanged;
				controller.ReadOnlyChanged -= onDocChanged;
				controller.Selection.Changed -= onDocChanged;
				ClipboardChangeNotifier.Instance.RemoveChangeListener(CheckForCanPasteChange);
			}

			public bool CanCopy {
				get {
					bool result;
					using (controller.SyncLock.AcquireReader()) {
						// Copy is possible only with a document and a non-empty selection.
						result = controller.Document != null && !controller.Selection.IsEmpty;
					}
					return result;
				}
			}

			public bool CanPaste {
				get {
					using (controller.SyncLock.AcquireReader()) {
						// A read-only document reports false here, while Paste itself throws in
						// that state.
						if (controller.ReadOnly) {
							return false;
						}
						System.Windows.Forms.IDataObject data;
						// Any failure to read the clipboard counts as "cannot paste" rather than
						// propagating.
						try {
							data = ClipboardUtility.GetDataObject();
						} catch (Exception) {
							return false;
						}
						if (data == null) {
							return false;
						}
						// Either format is enough, since Paste falls back to plain text when the
						// private data is missing or cannot be decoded.
						return data.GetDataPresent(DataFormats.UnicodeText) || data.GetDataPresent(typeof(ClipboardData));
					}
				}
			}

			/// <summary>
			/// Returns true only when the data actually reached the clipboard; alreadyProcessed set
			/// to true, or an empty selection, leaves the clipboard untouched and returns false.
			/// Locks are taken outer to inner: controller, selection, document, folding manager,
			/// fold list, then each fold.
			/// </summary>
			public bool Copy(bool alreadyProcessed) {
				if (!alreadyProcessed) {
					using (controller.SyncLock.AcquireReader()) {
						using (controller.Selection.SyncLock.AcquireReader()) {
							if (!controller.Selection.IsEmpty) {
								var document = controller.Document;
								var start = controller.Selection.Start;
								var end = controller.Selection.End;
								var data = new DataObject();
								string text = controller.Substring(start, end);
								
								var foldInfos = new List<ClipboardData.FoldInfo>();
								using (document.SyncLock.AcquireReader()) {
									using (document.FoldingManager.SyncLock.AcquireReader()) {
										using (document.FoldingManager.Folds.SyncLock.AcquireReader()) {
											var strategy = controller.FoldingStrategy;
											var folds = document.FoldingManager.Folds;
											// The two nearest-index lookups bound the stretch of
											// the start-ordered fold index that lies between the
											// selection start and end.
											int idx = folds.StartIndex.FindNearest(start, true);
											int endIdx = folds.StartIndex.FindNearest(end, false);
											while (idx < endIdx) {
												var fold = folds.StartIndex[idx++] as FoldMarker;
												using (fold.SyncLock.AcquireReader()) {
													var foldEnd = fold.End;
													// A fold that starts inside the selection but ends
													// after it is skipped, so only whole folds are
													// copied.
													if (foldEnd <= end) {
														// Without a folding strategy every enclosed fold is
														// kept; with one, the strategy decides for each
														// fold.
														if (strategy == null || strategy.ClipboardCopyFold(document, start, end, fold)) {
															// Patch maps positions from the selection start to
															// zero, so stored folds are relative to the copied
															// text; Paste applies the opposite mapping, from
															// zero to its insertion point.
															foldInfos.Add(
																new ClipboardData.FoldInfo(
																	fold.GetType(),
																	TextCoordinates.Patch(fold.Start, TextCoordinates.Zero, start, TextCoordinates.Zero),
																	TextCoordinates.Patch(foldEnd, TextCoordinates.Zero, start, TextCoordinates.Zero)
																)
															);
														}
													}
												}
											}
										}
									}
								}

								// Both formats go on the same data object, so other programs see
								// plain text while this editor can also restore the folds.
								data.SetData(DataFormats.UnicodeText, text);
								data.SetData(ClipboardData.DataFormat, ClipboardData.Encode(new ClipboardData(text, foldInfos.ToArray())));
								try {
									// An ExternalException while setting the clipboard turns into
									// a false result instead of propagating.
									ClipboardUtility.SetDataObject(data, true, true);
									return true;
								} catch (ExternalException) {}
							}
						}
					}
				}
				return false;
			}

			/// <summary>
			/// Inserts at the cursor when nothing is selected, otherwise replaces the selection.
			/// Returns true only after a committed transaction. Clipboard read errors, missing
			/// text, a ProcessText failure or any exception during the edit all give false, the
			/// last two after a rollback. A read-only controller throws InvalidOperationException
			/// instead.
			/// </summary>
			public bool Paste(IUndoRedoBufferController undoRedoBufferCtl, bool hideSelection, bool alreadyProcessed) {
				if (!alreadyProcessed) {
					using (controller.SyncLock.AcquireWriter()) {
						using (controller.Selection.SyncLock.AcquireWriter()) {
							if (controller.ReadOnly) {
								throw new InvalidOperationException("DocumentController set to readonly mode.");
							}
							string text;
							ClipboardData.FoldInfo[] folds;
							IDataObject data;
							try {
								data = ClipboardUtility.GetDataObject();
								ClipboardData clipboardData = null;
								// The private format wins when present; if it cannot be decoded,
								// Decode returns null and the plain text copy is used instead.
								if (data.GetDataPresent(ClipboardData.DataFormat)) {
									clipboardData = ClipboardData.Decode((byte[])data.GetData(ClipboardData.DataFormat));
								}
								if (clipboardData != null) {
									text = clipboardData.Text;
									folds = clipboardData.Folds;
								} else if (data.GetDataPresent(DataFormats.UnicodeText)) {
									text = (string)data.GetData(DataFormats.UnicodeText);
									folds = null;
								} else {
									return false;
								}
								if (text == null) {
									return false;
								}
							} catch (Exception) {
								return false;
							}
							text = controller.MakeValidForInsert(text);
							var document = controller.Document;
							// A null undo controller is replaced by the null-object controller, so
							// the code below needs no null checks.
							undoRedoBufferCtl = undoRedoBufferCtl ?? NullUndoRedoBufferController.Instance;
							using (undoRedoBufferCtl.SyncLock.AcquireWriter()) {
								using (document.SyncLock.AcquireWriter()) {
									// Breaking continuous insert buffers on both sides of the
									// transaction keeps the pasted text from joining an adjacent
									// run of inserts.
									undoRedoBufferCtl.BreakContinuousInsertBuffers();
									undoRedoBufferCtl.BeginTransaction();
									try {
										ProcessResult result;
										TextCoordinates newStart;
										TextCoordinates newEnd;
										if (controller.Selection.IsEmpty) {
											var coords = controller.TextCursor.Coordinates;
											result = controller.ProcessText(coords, coords, text, ProcessTextOptions.Default, out newStart, out newEnd);
										} else {
											result = controller.ProcessText(controller.Selection.Start, controller.Selection.End, text, ProcessTextOptions.Default, out newStart, out newEnd);
										}
										if (result != ProcessResult.Failure) {
											// Folds are restored only on full Success; any other
											// non-failure result still commits the inserted text
											// but drops the folds.
											if (result == ProcessResult.Success && folds != null && folds.Length > 0) {
												var strategy = controller.FoldingStrategy;
												if (strategy != null) {
													using (document.FoldingManager.SyncLock.AcquireWriter()) {
														using (document.FoldingManager.Folds.SyncLock.AcquireWriter()) {
															int i = 0;
															int count = folds.Length;
															while (i < count) {
																var foldInfo = folds[i++];
																// Stored positions are mapped from zero to newStart;
																// a fold whose mapped end passes the end of the
																// inserted text is dropped.
																var start = TextCoordinates.Patch(foldInfo.Start, TextCoordinates.Zero, TextCoordinates.Zero, newStart, true);
																var end = TextCoordinates.Patch(foldInfo.End, TextCoordinates.Zero, TextCoordinates.Zero, newStart, true);
																if (end <= newEnd) {
																	// The strategy may return null to refuse a fold.
																	var fold = strategy.ClipboardPasteFold(document, newStart, foldInfo.FoldType, start, end);
																	if (fold != null) {
																		document.FoldingManager.Folds.Add(fold);
																		// If recording the fold for undo fails, the fold is
																		// removed again before rethrowing, so the fold list
																		// never keeps a fold the transaction does not know
																		// about; the outer catch then rolls back and Paste
																		// returns false.
																		try {
																			undoRedoBufferCtl.Folding(fold, start, end);
																		} catch {
																			document.FoldingManager.Folds.Remove(fold);
																			throw;
																		}
																	}
																}
															}
														}
													}
												}
											}
											undoRedoBufferCtl.CommitTransaction(controller);
											undoRedoBufferCtl.BreakContinuousInsertBuffers();
											return true;
										}
										// ProcessText reported failure, so the transaction is
										// discarded.
										undoRedoBufferCtl.RollbackTransaction(controller);
									} catch {
										// Any exception during the edit is swallowed after the
										// rollback, so callers only ever see false.
										undoRedoBufferCtl.RollbackTransaction(controller);
									}
								}
							}
						}
					}
				}
				return false;
			}

			public event EventHandler CanCopyChanged {
				// Add and remove lock on the instance, so concurrent subscriptions cannot lose
				// each other's handlers.
				[MethodImpl(MethodImplOptions.Synchronized)]
				add {
					this.canCopyChanged += value;
				}

				[MethodImpl(MethodImplOptions.Synchronized)]
				remove {
					this.canCopyChanged -= value;
				}
			}

			public event EventHandler CanPasteChanged {
				[MethodImpl(MethodImplOptions.Synchronized)]
				add {
					this.canPasteChanged += value;
				}

				[MethodImpl(MethodImplOptions.Synchronized)]
				remove {
					this.canPasteChanged -= value;
				}
			}

			void FireCanCopyChanged() {
				// The handler is copied to a local, so an unsubscribe between the null check and
				// the call cannot cause a null invocation.
				var handler = this.canCopyChanged;
				if (handler != null) {
					handler(this, EventArgs.Empty);
				}
			}

			void FireCanPasteChanged() {
				var handler = this.canPasteChanged;
				if (handler != null) {
					handler(this, EventArgs.Empty);
				}
			}

			void CheckForCanCopyChange() {
				// The cached flag is flipped only when the freshly computed value differs, so the
				// event reports transitions, not every notification.
				if (CanCopy != lastEventCanCopy) {
					lastEventCanCopy = !lastEventCanCopy;
					FireCanCopyChanged();
				}
			}

			void CheckForCanPasteChange() {
				if (CanPaste != lastEventCanPaste) {
					lastEventCanPaste = !lastEventCanPaste;
					FireCanPasteChanged();
				}
			}

			/// <summary>
			/// Document, read-only and selection changes all feed both checks; each check raises
			/// its event only if its own value moved.
			/// </summary>
			void controller_Changed(object sender, EventArgs e) {
				CheckForCanCopyChange();
				CheckForCanPasteChange();
			}


			EventHandler canCopyChanged;
			EventHandler canPasteChanged;

			/// <summary>
			/// Reads the fields in exactly the order Encode writes them after the version number:
			/// the text, the fold count, then for each fold its type name and its start and end
			/// line and character. Type resolution throws when the named type cannot be loaded, and
			/// a negative count throws on array creation; Decode turns both into null.
			/// </summary>
			static void DecodeVersion0(BinaryReader reader, out string text, out ClipboardData.FoldInfo[] folds) {
				text = reader.ReadString();
				int count = reader.ReadInt32();
				folds = new ClipboardData.FoldInfo[count];
				for (int i = 0; i < count; i++) {
					string typeName = reader.ReadString();
					var type = Type.GetType(typeName, true);
					TextCoordinates start, end;
					start.Line = reader.ReadInt32();
					start.Character = reader.ReadInt32();
					end.Line = reader.ReadInt32();
					end.Character = reader.ReadInt32();
					folds[i] = new ClipboardData.FoldInfo(type, start, end);
				}
			}

			[Serializable]
			class ClipboardData {
				public static readonly Type DataFormat = typeof(ClipboardData);
				public static byte[] Encode(ClipboardData data) {
					if (data == null) {
						throw new ArgumentNullException("data");
					}
					using (var ms = new MemoryStream()) {
						var writer = new BinaryWriter(ms);
						// Version 0 header; Decode rejects any other value.
						writer.Write((ushort)0);
						writer.Write(data.Text);
						int foldCount = data.Folds.Length;
						writer.Write(foldCount);
						for (int i = 0; i < foldCount; i++) {
							var fold = data.Folds[i];
							var typeName = fold.FoldType.AssemblyQualifiedName;
							// Remove the version and public key from the assembly qualified name.
							int firstComma, secondComma;
							if ((firstComma = typeName.IndexOf(',')) < 0) {
								secondComma = firstComma = typeName.Length;
							} else {
								if ((secondComma = typeName.IndexOf(',', firstComma + 1)) < 0) {
									secondComma = firstComma;
								}
							}
							typeName = string.Format(
								System.Globalization.CultureInfo.InvariantCulture,
								"{0},{1}",
								typeName.Substring(0, firstComma).Trim(),
								firstComma < secondComma ? typeName.Substring(firstComma + 1, secondComma - firstComma - 1).Trim() : string.Empty
							);
							writer.Write(typeName);
							writer.Write(fold.Start.Line);
							writer.Write(fold.Start.Character);
							writer.Write(fold.End.Line);
							writer.Write(fold.End.Character);
						}
						// Closing the writer flushes it; MemoryStream.ToArray still works after
						// the stream has been closed.
						writer.Close();
						ms.Close();
						return ms.ToArray();
					}
				}

				// Returns null on error.
				public static ClipboardData Decode(byte[] data) {
					if (data == null) {
						return null;
					}
					using (var ms = new MemoryStream(data)) {
						var reader = new BinaryReader(ms);
						try {
							string text;
							FoldInfo[] folds;
							ushort version = reader.ReadUInt16();
							if (version == 0) {
								DecodeVersion0(reader, out text, out folds);
							} else {
								throw new InvalidOperationException();
							}
							// Trailing bytes after a complete version 0 record mark the data as
							// invalid.
							if (ms.Position != ms.Length) {
								throw new InvalidOperationException();
							}
							return new ClipboardData(text, folds);
						} catch {
							return null;
						}
					}
				}

				public ClipboardData() : this(string.Empty, FoldInfo.Empty) {
				}

				public readonly FoldInfo[] Folds = FoldInfo.Empty;
				public readonly string     Text;

				public ClipboardData(string text, FoldInfo[] folds) {
					this.Text = text;
					this.Folds = folds;
				}

				[Serializable]
				public struct FoldInfo {
					public static readonly FoldInfo[] Empty = new FoldInfo[0];
					public readonly Type           FoldType;
					public readonly TextCoordinates Start;
					public readonly TextCoordinates End;

					/// <summary>
					/// The fold type is required because Encode writes its assembly-qualified name.
					/// </summary>
					public FoldInfo(Type foldType, TextCoordinates start, TextCoordinates end) {
						if (foldType == null) {
							throw new ArgumentNullException("foldType");
						}
						FoldType = foldType;
						Start = start;
						End = end;
					}
				}
			}
		}
	}
}
