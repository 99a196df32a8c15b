/*
 * Mirrors the icon list of an IconCode as rows of glyphs in the editor and keeps the two in step
 * in both directions. The constructor builds the rows and then listens to the icon collection.
 * Changes to the icon list are copied into glyph rows by Members_Inserted and Members_Removed.
 * Glyph edits go back into the list through AddGlyphCommand and RemoveGlyphCommand, which also
 * record undo steps. A shared SyncBoolObject marks who started each change, so neither side echoes
 * the other's edits. After every updater pass, UpdaterUpdated marks the icons that are comments
 * and attaches parser errors to the icons they cover.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using MELMEREN.Tools.Utility;
using MELMEREN.Windows.Forms.Editor;
using System.ComponentModel.Design;
using MELMEREN.Windows.Forms;
using MELMEREN.SourceCode;
using MELMEREN.Baltie4.IconCode;
using System.ComponentModel;
using System.Reflection;

namespace MELMEREN.Baltie4.Editor.Glyphs.Data
{
	/// <summary>
	/// Row region that shows the icons of an <see cref="MELMEREN.Baltie4.IconCode.IconCode" /> in BaltieEditorControl
	/// and keeps glyphs and icon commands synchronized.
	/// </summary>
	public class IconCodeRowRegion : CodeObjectRowRegion
    {
		private MELMEREN.Baltie4.IconCode.IconCode iconCode;
		private bool enableUpdater;
		/// <summary>
		/// Counts the Members_Inserted calls in progress, nested ones included. The finally in that
		/// handler keeps the count balanced even when it throws.
		/// </summary>
		internal int inMembersInsertedLoop = 0;

		/// <summary>
		/// Gets <see cref="IconCode" /> this region is loading.
		/// </summary>
		/// <value>Owned <see cref="IconCode" />.</value>
		public MELMEREN.Baltie4.IconCode.IconCode IconCode
		{
			get { return iconCode; }
		}

		protected override void Dispose(bool disposing)
		{
			// Unsubscribing mirrors the constructor. The static UpdaterEnabledChanged event would
			// otherwise keep this region reachable after disposal.
			base.Dispose(disposing);

			if (disposing)
			{
				if (iconCode != null)
				{
					AbstractIconCodeUpdater.UpdaterEnabledChanged -= new EventHandler(OnUpdaterEnabledChanged);

					IconCode.Icons.Inserted -= new CollectionChangeHandler(Members_Inserted);
					IconCode.Icons.Removed -= new CollectionChangeHandler(Members_Removed);
					IconCode.Updater.Updated -= new EventHandler(IconCode_Updater_Updated);
				}

				iconCode = null;
			}
		}

		private void OnUpdaterEnabledChanged(object sender, EventArgs e)
		{
			if (AbstractIconCodeUpdater.UpdaterEnabled)
			{
				// When the updater is switched off, UpdaterUpdated runs directly and clears the
				// joined flags and syntax errors it had set.
				IconCode.Updater.Invalidate();
			}
			else
				UpdaterUpdated();
		}

		/// <summary>
		/// Each <see cref="MELMEREN.Baltie4.IconCode.IconCodeParser" /> <see cref="MELMEREN.Baltie4.IconCode.IconCommand" />s
		/// can be inserted on any place.
		/// </summary>
		/// <param name="glyph">Inserted Glyph.</param>
		/// <param name="x">Position to insert <paramref name="glyph" /> into.</param>
		/// <returns>
		/// Method always returns true, because <see cref="MELMEREN.Baltie4.IconCode.IconCodeParser" />
		/// <see cref="MELMEREN.Baltie4.IconCode.IconCommand" />s can be inserted any place.
		/// </returns>
		/// <seealso cref="CanInsertGlyph" />
		public override bool CanInsertGlyph(Glyph glyph, int x)
		{
			return true;
		}

		private bool showSyntaxErrors = true;

		public override void AddGlyphCommand(Glyph value)
		{
			// Skips glyphs that were added because of a change started by this command or by this
			// region, so an icon already in the list is not inserted again.
			if (sync.ParentResponsible != value.IconCommand && 
				sync.ParentResponsible != this)
			{
				CodeLoaderInfo.CommandToGlyph.Add(value.IconCommand, value);

				// Places the command after the command of the glyph just before it in the same
				// row. For example, in a row [A, B, X], X's command goes after B's.
				int localIdx = value.Index;

				if (localIdx > 0)
				{
					IconCommand placeToInsert = value.GlyphCollection[localIdx - 1].IconCommand;
					// The check keeps a command from being inserted after itself.
					if (placeToInsert != value.IconCommand)
					{
						try
						{
							sync.BeginAction(value.IconCommand);
							IconCode.Icons.InsertAfter(placeToInsert, value.IconCommand);

						}
						finally
						{
							sync.EndAction();
						}

						// The undo step is recorded only after the insert has succeeded, and only
						// when the editor has a command manager.
						if (CodeLoaderInfo.BaltieEditorControl.CommandManager != null)
						{
							CodeLoaderInfo.BaltieEditorControl.UndoRedoEngine.AddCommand(
								new AddIntoIconCollectionCommand(CodeLoaderInfo.BaltieEditorControl.CommandManager,
								null, IconCode.Icons, value.IconCommand, placeToInsert));
						}
					}
				}
				else
				{
					int localRowId = value.Row;
					// A glyph at the start of its row follows the last command of the row above.
					// On the region's real first row it becomes the first command instead, which
					// InsertAfter(null, …) gives.
					int realRow = GetRealRow(value, localRowId);

					if (realRow == 0)
					{
						try
						{
							sync.BeginAction(value.IconCommand);
							IconCode.Icons.InsertAfter(null, value.IconCommand);
						}
						finally
						{
							sync.EndAction();
						}

						if (CodeLoaderInfo.BaltieEditorControl.CommandManager != null)
						{
							CodeLoaderInfo.BaltieEditorControl.UndoRedoEngine.AddCommand(
								new AddIntoIconCollectionCommand(CodeLoaderInfo.BaltieEditorControl.CommandManager,
								null, IconCode.Icons, value.IconCommand, null));
						}
					}
					else
					{
						GlyphCollection prevLine = CodeLoaderInfo.RowCollection[localRowId - 1];
						IconCommand placeToInsert = prevLine[prevLine.Count - 1].IconCommand;

						if (placeToInsert != value.IconCommand)
						{
							try
							{
								sync.BeginAction(value.IconCommand);
								IconCode.Icons.InsertAfter(placeToInsert, value.IconCommand);
							}
							finally
							{
								sync.EndAction();
							}

							if (CodeLoaderInfo.BaltieEditorControl.CommandManager != null)
							{
								CodeLoaderInfo.BaltieEditorControl.UndoRedoEngine.AddCommand(
								  new AddIntoIconCollectionCommand(CodeLoaderInfo.BaltieEditorControl.CommandManager,
								  null, IconCode.Icons, value.IconCommand, placeToInsert));
							}
						}
					}
				}
			}
		}

		internal override void RemoveAllGlyphs()
		{
			// With this region as the owner, neither Clear nor the removal of the rows below goes
			// back through Members_Removed or RemoveGlyphCommand.
			sync.BeginAction(this);

			// One removal undo step is recorded per command before Clear, last first, so undo (the
			// steps in the opposite order) puts each command back after its predecessor.
			for (IconCommand ic = IconCode.Icons.LastCommand; ic != null; ic = ic.PreviosCommand)
			{
				CodeLoaderInfo.CommandToGlyph.Remove(ic);
				CodeLoaderInfo.BaltieEditorControl.UndoRedoEngine.AddCommand(
					new RemoveFromIconCollectionCommand(CodeLoaderInfo.BaltieEditorControl.CommandManager,
					null, IconCode.Icons, ic));
			}
			IconCode.Icons.Clear();

			// The region keeps its start row, emptied, as a region of no icons starts.
			if (HasRows)
			{
				while (LastGlyphCollection != StartRow)
					CodeLoaderInfo.RowCollection.Remove(LastGlyphCollection);
				// The loop above keeps the start row, so it must not be removed here; emptying it
				// is enough.
				StartRow.Clear();
			}

			sync.EndAction();
		}


		/// <summary>
		/// If true, does not cause table to reload and calls some icon code code to update
		/// comment dependencies on code.
		/// </summary>
		public bool EnableUpdater
		{
			get { return enableUpdater; }
			set
			{
				// The equality check keeps exactly one Updated subscription, whichever way the
				// value is toggled.
				if (value != enableUpdater)
				{
					enableUpdater = value;

					if (value)
					{
						IconCode.Updater.Updated += new EventHandler(IconCode_Updater_Updated);
					}
					else
					{
						IconCode.Updater.Updated -= new EventHandler(IconCode_Updater_Updated);
					}
				}
			}
		}

		public override bool ShowToggleMarker
		{
			get { return false; }
		}

		/// <summary>
		/// Gets/sets if syntax errors will be displayed or not.
		/// </summary>
		[DefaultValue(true)]
		public bool ShowSyntaxErrors
		{
			get { return showSyntaxErrors; }
			set
			{
				if (showSyntaxErrors != value)
				{
					showSyntaxErrors = value;

					// Re-runs the marking pass so the icons gain or lose their errors at once.
					// This may be marshalled to the UI thread.
					IconCode_Updater_Updated(this, EventArgs.Empty);
				}
			}
		}

		public override void RemoveGlyphCommand(Glyph value)
		{
			if (sync.ParentResponsible != this && sync.ParentResponsible != value.IconCommand && iconCode != null) //Means an icon command is removed via StartRow directly
			{
				CodeLoaderInfo.CommandToGlyph.Remove(value.IconCommand);

				// Unlike AddGlyphCommand, this records the undo step before the removal, while the
				// command is still in the list.
				if (CodeLoaderInfo.BaltieEditorControl.CommandManager != null)
				{
					CodeLoaderInfo.BaltieEditorControl.UndoRedoEngine.AddCommand(
						new RemoveFromIconCollectionCommand(CodeLoaderInfo.BaltieEditorControl.CommandManager,
						null, IconCode.Icons, value.IconCommand));
				}
				try
				{
					// The removal runs under an action owned by the command, which is the same
					// owner AddGlyphCommand and Members_Removed check against.
					sync.BeginAction(value.IconCommand);
					IconCode.Icons.Remove(value.IconCommand);
				}
				finally
				{
					sync.EndAction();
				}
			}
		}

		/// <summary>
		/// Raises on creation of IconCode property.
		/// </summary>
		protected virtual void OnCreateIconCode()
		{

		}

		/// <summary>
		/// Creates new instance of IconCodeRowRegion.
		/// </summary>
		/// <param name="codeLoaderInfo">Dependence BaltieEditorCodeLoaderInfo.</param>
		/// <param name="startRow">Starting row where region starts.</param>
		/// <param name="iconCode">IconCode that is read.</param>
		/// <param name="owner">Owner region ofo this region.</param>
		/// <param name="sync">Object that synchronizes changes between glyphs and icon code.</param>
		/// <exception cref="ArgumentNullException">iconCode is null.</exception>
		public IconCodeRowRegion(BaltieEditorCodeLoaderInfo codeLoaderInfo, GlyphCollection startRow, MELMEREN.Baltie4.IconCode.IconCode iconCode,
			ICodeObject owner, SyncBoolObject sync)
            : base(codeLoaderInfo, startRow, owner, sync)
		{
			// The whole build runs as an action owned by this region, so the glyphs added below
			// are not pushed back into the icon list.
			this.sync.BeginAction(this);

			if (iconCode == null)
				throw new ArgumentNullException("iconCode");

			this.iconCode = iconCode;

			OnCreateIconCode();

			if (iconCode.Icons.Count > 0)
			{
				GlyphCollection cur = startRow;
				int row = cur.Row;

				// The new row is opened only when the next command arrives, so a trailing
				// EndOfLineCommand leaves no empty row. For example, [A, EOL, B] gives [A, EOL] in
				// the start row and [B] in a new row directly below it.
				bool hasNewLine = false;

				foreach (IconCommand command in iconCode.Icons)
				{
					if (hasNewLine)
					{
						cur = new GlyphCollection();
						CodeLoaderInfo.RowCollection.Insert(++row, cur);

						AssignGlyphCollection(cur);

						hasNewLine = false;
					}

					Glyph g = GlyphFactory.CreateInstance(command);
					cur.Add(g);

					CodeLoaderInfo.CommandToGlyph.Add(command, g);

					if (command is EndOfLineCommand)
					{
						hasNewLine = true;
					}
				}
			}

			// The collection events are attached only after the initial rows exist.
			this.iconCode.Icons.Inserted += new CollectionChangeHandler(Members_Inserted);
			this.iconCode.Icons.Removed += new CollectionChangeHandler(Members_Removed);

			EnableUpdater = true;
			// Runs the first marking pass before the build action ends.
			UpdaterUpdated();

			this.sync.EndAction();

			AbstractIconCodeUpdater.UpdaterEnabledChanged += new EventHandler(OnUpdaterEnabledChanged);
		}

		protected override void Members_Inserted(object sender, CollectionChangeArgs e)
		{
			try
			{
				inMembersInsertedLoop++;

				if (e == null)
					throw new ArgumentNullException("e");

				if (e.Item is IconCommand)
				{
					if (sync == null)
						throw new ArgumentNullException("sync");

					// While sync.SyncRoot is true the change is ignored here, because it came from
					// the glyph side.
					if (!sync.SyncRoot)
					{
						try
						{
							IconCommand icon = (IconCommand)e.Item;

							if (icon == null)
								throw new ArgumentNullException("e.Item");

							sync.BeginAction(icon);

							Glyph g = GlyphFactory.CreateInstance(icon);

							if (CodeLoaderInfo == null)
								throw new ArgumentNullException("CodeLoaderInfo");

							if (CodeLoaderInfo.CommandToGlyph == null)
								throw new ArgumentNullException("CodeLoaderInfo.CommandToGlyph");

							// A command already mapped is reported through the thread-exception
							// handler rather than thrown. The glyph is still placed, but the map
							// keeps the old entry.
							if (CodeLoaderInfo.CommandToGlyph.Contains(icon))
							{
								System.Windows.Forms.Application.OnThreadException(new InvalidOperationException(
									"Cannot insert command twice. This is error in application."));
							}
							else
							{
								CodeLoaderInfo.CommandToGlyph.Add(icon, g);
							}

							if (iconCode == null)
								throw new ArgumentNullException("this.iconCode");

							if (iconCode.Icons == null)
								throw new ArgumentNullException("this.iconCode.Icons");

							int insertPos;
							// The first command always goes to position 0 of the start row. If the
							// region has no rows yet, a first line is created for it.
							if (icon == iconCode.Icons.FirstCommand)
							{
								GlyphCollection startRow = StartRow;

								if (!HasRows)
								{
									startRow = AddFirstLine();
								}

								insertPos = 0;

								if (startRow == null)
									throw new ArgumentNullException("collection");

								if (startRow.RowRegion != this)
									throw new ArgumentOutOfRangeException("collection.RowRegion != this",
										"Collection must own this RowRegion");

								startRow.Insert(insertPos, g);
							}
							else
							{
								Glyph prevGlyph = (Glyph)CodeLoaderInfo.CommandToGlyph[icon.PreviosCommand];

								if (prevGlyph == null || prevGlyph.GlyphCollection == null)
								{
									throw new ArgumentOutOfRangeException("prevGlyph == null || prevGlyph.GlyphCollection == null",
										"GlyphCollection cannot be null!");
								}

								// A command after an end of line belongs at the start of the next
								// row. That row is created when none follows, or when the
								// following row belongs to another region while the previous row's
								// RegionOnNextRow is this region.
								if (prevGlyph.IconCommand is EndOfLineCommand)
								{
									insertPos = 0;

									if (prevGlyph.GlyphCollection == null)
										throw new ArgumentNullException("prevGlyph.GlyphCollection");

									int prevRowId = prevGlyph.GlyphCollection.Row;
									GlyphCollection dest;

									if (prevRowId + 1 >= CodeLoaderInfo.RowCollection.Count ||
										(CodeLoaderInfo.RowCollection[prevRowId + 1].RowRegion != this &&
											prevGlyph.GlyphCollection.RowRegion.RegionOnNextRow == this))
									{
										dest = new GlyphCollection();
										CodeLoaderInfo.RowCollection.Insert(prevRowId + 1, dest);
									}

									dest = CodeLoaderInfo.RowCollection[prevRowId + 1];
									if (dest == null)
										throw new ArgumentOutOfRangeException("CodeLoaderInfo.RowCollection[(prevRowId + 1)]");

									// If the next row is not this region's, the glyph stays in the
									// previous row right after the end-of-line glyph.
									if (dest.RowRegion != this)
									{
										insertPos = prevGlyph.Index + 1;
										prevGlyph.GlyphCollection.Insert(insertPos, g);
									}
									else
									{
										dest.Insert(insertPos, g);
									}
								}
								else
								{
									insertPos = prevGlyph.Index + 1;
									prevGlyph.GlyphCollection.Insert(insertPos, g);
								}
							}

							// An end of line inserted before other glyphs splits the row. For
							// example, inserting it at index 1 of [A, B, C] gives [A, EOL] and
							// moves B and C into a new row below. The i-- is needed because
							// RemoveAt shifts the rest left.
							if (icon is EndOfLineCommand && g.GlyphCollection.Count > insertPos + 1 && RegionOnNextRow == this)
							{
								GlyphCollection next = new GlyphCollection();
								CodeLoaderInfo.RowCollection.Insert(g.Row + 1, next);

								for (int i = insertPos + 1; i < g.GlyphCollection.Count; i++)
								{
									Glyph item = g.GlyphCollection[i];

									// Each move is split into a removal owned by this region and
									// an add owned by the next row's region, matching the owners
									// the glyph-side handlers check.
									sync.BeginAction(this);
									g.GlyphCollection.RemoveAt(i);
									sync.EndAction();

									sync.BeginAction(next.RowRegion);
									next.Add(item);
									sync.EndAction();

									i--;
								}
							}
						}
						finally
						{
							sync.EndAction();
						}
					}
				}
				else
				{
					base.Members_Inserted(sender, e);
				}
			}
			finally
			{
				// Runs even when an exception leaves the handler.
				inMembersInsertedLoop--;
			}
		}

		protected override void Members_Removed(object sender, CollectionChangeArgs e)
		{
			if (e.Item is IconCommand)
			{
				if (!sync.SyncRoot)
				{
					try
					{
						sync.BeginAction(e.Item);

						Glyph g = (Glyph)CodeLoaderInfo.CommandToGlyph[e.Item];
						if (g != null)
						{
							GlyphCollection colection = g.GlyphCollection;

							int row = colection.Row;

							Glyph g2 = (Glyph)CodeLoaderInfo.CommandToGlyph[e.Item];
							colection.Remove(g2);
							CodeLoaderInfo.CommandToGlyph.Remove(e.Item);

							// A row left empty is removed from the editor.
							if (colection.Count == 0)
							{
								CodeLoaderInfo.RowCollection.RemoveAt(row);
							}
							else if (e.Item is EndOfLineCommand && row + 1 < CodeLoaderInfo.RowCollection.Count)
							{
								GlyphCollection next = CodeLoaderInfo.RowCollection[row + 1];

								if (next.RowRegion == this)
								{
									for (int i = 0; i < next.Count; i++)
									{
										Glyph item = next[i];

										sync.BeginAction(next.RowRegion);
										next.RemoveAt(i);
										sync.EndAction();

										sync.BeginAction(this);
										colection.Add(item);
										sync.EndAction();

										if (item is EndOfLineGlyph)
											break;

										i--;
									}

									// The next row is dropped only if every glyph moved up.
									if (next.Count == 0)
									{
										CodeLoaderInfo.RowCollection.RemoveAt(row + 1);
									}
								}
							}
						}
					}
					finally
					{
						sync.EndAction();
					}
				}
			}
			else
			{
				base.Members_Removed(sender, e);
			}
		}

		/// <summary>
		/// Raises on IconCode.Updater.Updated event.
		/// </summary>
		protected virtual void IconCode_Updater_Updated(object sender, EventArgs e)
		{
			// Updater events can arrive off the UI thread, so the work is queued to the control,
			// and this call returns before it runs.
			if (CodeLoaderInfo.BaltieEditorControl.InvokeRequired)
			{
				try
				{
					CodeLoaderInfo.BaltieEditorControl.BeginInvoke(new System.Windows.Forms.MethodInvoker(UpdaterUpdated));
				}
				catch (InvalidOperationException)
				{
					// An editor closed while the update ran has no window left to take it.
					if (CodeLoaderInfo.BaltieEditorControl.IsHandleCreated)
						throw;
				}
				return;
			}

			UpdaterUpdated();
		}

		private void UpdaterUpdated()
		{
			try
			{
				// With the global updater disabled, all joined flags and this type's syntax errors
				// are cleared, and the marking below then starts from a clean state.
				if (!AbstractIconCodeUpdater.UpdaterEnabled && CodeLoaderInfo != null && CodeLoaderInfo.BaltieEditorControl != null)
				{
					CodeLoaderInfo.BaltieEditorControl.BeginUpdate();

					if (iconCode != null)
					{
						foreach (IconCommand item in iconCode.Icons)
						{
							item.SetJoined(false, false);
							item.ClearSyntaxErrors(GetType());
						}
					}

					CodeLoaderInfo.BaltieEditorControl.EndUpdate();
				}

				// Without an updater there are no comments or errors to apply.
				if (iconCode == null || iconCode.Updater == null)
					return;

				if (CodeLoaderInfo != null && CodeLoaderInfo.BaltieEditorControl != null)
				{
					CodeLoaderInfo.BaltieEditorControl.BeginUpdate();

					InlineCodeCommand[] comments = iconCode.Updater.InlineCommentCommands;
					int commentsCount = (comments == null ? 0 : comments.Length);

					IconCodeParserError[] errors = iconCode.Updater.Errors;
					int errorsCount = (errors == null ? 0 : errors.Length);

					IconCommand cur = iconCode.Icons.FirstCommand;
					StickRegions();

					// Errors are cleared for every icon first, so only the current parser results
					// remain after the pass.
					foreach (IconCommand command in iconCode.Icons)
					{
						command.ClearSyntaxErrors(GetType());
					}

					bool shouldStopAfterEndBlock;
					// The virtual end-of-block glyph takes errors that reach past the last icon.
					Glyph endGlyph = GetVirtualEndOfBlockGlyph(out shouldStopAfterEndBlock);

					if (endGlyph != null)
						endGlyph.IconCommand.ClearSyntaxErrors(GetType());

					// The first pass handles errors bound to an inline command, using their line
					// and character region. It also sends any other error that reaches past the
					// list to the end glyph. For example, with 5 icons, an error over 3..7 walks j
					// = 3, 4, 5 and lands on the end glyph. An error over 3..5 stops at j = 5
					// without reaching it, because RegionEnd is exclusive.
					for (int errorId = 0; errorId < errorsCount; errorId++)
					{
						IconCodeParserError error = errors[errorId];

						if (error.InlineCommand != null)
						{
							if (ShowSyntaxErrors)
							{
								error.InlineCommand.AddSyntaxError(new SyntaxError(GetType(),
									error.Error.ErrorText, error.Error.Region.Start.Line,
									error.Error.Region.Start.Character, error.Error.Region.End.Line,
									error.Error.Region.End.Character));
							}
						}
						else
						{
							int j = error.Error.RegionStart;
							do
							{
								if (j >= iconCode.Icons.Count)
								{
									if (endGlyph != null && ShowSyntaxErrors)
									{
										endGlyph.IconCommand.AddSyntaxError(new SyntaxError(GetType(), error.Error.ErrorText,
											0, 0, 0, int.MaxValue));
									}

									break;
								}

								j++;
							} while (j < error.Error.RegionEnd);
						}
					}

					int iconIndex = 0;
					int commentId = 0;
					int errorId2 = 0;
					IconCodeParserError currentError = null;

					// parst the error to next icon index
					do
					{
						currentError = (errorId2 < errorsCount ? errors[errorId2] : null);
						errorId2++;
					} while (currentError != null && currentError.InlineCommand != null);
					// avoid reference errors that have been stored in IconCodeParser itself
					while (cur != null)
					{
						InlineCodeCommand inlineCommand = cur as InlineCodeCommand;
						if (inlineCommand != null)
						{
							// Comments are matched in the array's order. An inline command counts
							// as a comment only if it is the next expected entry, so the array has
							// to follow icon order.
							if (commentId < commentsCount && inlineCommand == comments[commentId])
							{
								inlineCommand.IsComment = true;
								commentId++;
							}
							else
							{
								inlineCommand.IsComment = false;
							}
						}

						// Errors are taken in array order and matched when their RegionStart
						// equals the current index, so the array is expected to be sorted by
						// start. For example, an error over 2..4 is added to icons 2 and 3.
						while (currentError != null && currentError.Error.RegionStart == iconIndex)
						{
							int currentIndex = iconIndex;
							IconCommand cur2 = cur;

							// while errors still are referencing current icon
							do
							{
								if (ShowSyntaxErrors)
								{
									cur2.AddSyntaxError(new SyntaxError(GetType(),
										currentError.Error.ErrorText, 0, 0, 0, int.MaxValue));
								}

								currentIndex++;
								// The error stops at RegionEnd or at the end of the list,
								// whichever comes first.
								cur2 = cur2.FollowingCommand;
							} while (cur2 != null && currentIndex < currentError.Error.RegionEnd);

							// parst the error to next icon index
							do
							{
								currentError = (errorId2 < errorsCount ? errors[errorId2++] : null);
							} while (currentError != null && currentError.InlineCommand != null);
						}

						cur = cur.FollowingCommand;
						iconIndex++;
					}
				}
			}
			catch (Exception exc)
			{
				// Any failure in the pass surfaces as an ApplicationException that wraps the
				// original.
				throw new ApplicationException(exc.Message, exc);
			}
			finally
			{
				// Closes the BeginUpdate that opened the marking pass, even if that pass threw.
				if (CodeLoaderInfo != null && CodeLoaderInfo.BaltieEditorControl != null)
					CodeLoaderInfo.BaltieEditorControl.EndUpdate();
			}
		}

		private void StickRegions()
		{
			GlyphCollection startRow = StartRow;

			// The updater's StickRegions is called only when the start row holds at least one
			// glyph.
			if (iconCode != null && startRow != null && startRow.Count > 0)
			{
				iconCode.Updater.StickRegions();
			}
		}

		/// <summary>
		/// This region never creates nested regions for items inside it; CanCreateRegion below
		/// agrees by returning false.
		/// </summary>
		protected override RowRegion CreateRegion(ICodeObject item, GlyphCollection startRow)
		{
			return null;
		}

		protected override bool CanCreateRegion(ICodeObject o)
		{
			return false;
		}
	}
}
