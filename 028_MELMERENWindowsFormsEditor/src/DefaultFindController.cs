/*
 * Provides find, replace and replace-all for a TextEditor, using a shared find window and a nested
 * operator that does the text work. The controller handles Ctrl+F, Ctrl+H and F3 in the editor,
 * fills the window's search text from the selection or the word at the caret, and passes requests
 * to the window's operator. The operator turns the window's settings into a Regex (exact text, its
 * own regular-expression syntax, or wildcards), caches it, and searches line by line from the
 * caret. When it reaches the end of the document it wraps around. It remembers where the first
 * match of a cycle was found, so repeated searches stop once they come back to it. Caret or
 * selection changes in the editor clear that remembered point, so the next search starts a new
 * cycle.
 */
using System;
using System.Windows.Forms;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using MELMEREN.XUtility;
using MELMEREN.SourceCode;
using MELMEREN.TextDocument;
using MELMEREN.Localization;

namespace MELMEREN.Windows.Forms.Editor {
	/// <summary>
	/// 対象テキストエディタに対して検索および置換動作を定義します。
	/// </summary>
	public class DefaultFindController : DisposableObject, IFindController, IKeyboardController {
		/// <summary>
		/// ポリモーフィックではない処理を行うプライベートな検索オペレータ。
		/// </summary>
		private class PrivateFindOperator : IFindOperator {
			/// <summary>
			/// Where the current find cycle began. It is valid only while stopCoordinatesActive is
			/// true. DoOperation sets it after a successful find, and CancelStopCoordinates clears
			/// it.
			/// </summary>
			private TextCoordinates stopCoordinates = TextCoordinates.Zero;
			private bool stopCoordinatesActive = false;
			private enum Operation {
				FindNext,
				Replace,
				ReplaceAll,
			};

			/// <summary>
			/// Holds the compiled Regex through a weak reference, so it can be collected.
			/// BuildPattern rebuilds it when Target is null. The fields below record the settings
			/// that the cached regex was built from.
			/// </summary>
			private WeakReference matcherCache = new WeakReference(null);
			private string matcherTemplate = string.Empty;
			private bool ignoreCase = true;
			private FindMethod method = FindMethod.Exact;
			/// <summary>
			/// searchUp and wholeWord are written only by BuildPattern. GetMatch, GetMatchSection,
			/// Search and DoOperation read them, so they always reflect the last pattern that was
			/// built.
			/// </summary>
			private bool searchUp = false;
			private bool wholeWord = false;

			public void CancelStopCoordinates() {
				this.stopCoordinatesActive = false;
				this.stopCoordinates = TextCoordinates.Zero;
			}

			/// <summary>
			/// Takes writer locks in this order: controller, selection, cursor, document, text.
			/// Then it runs the operation. Replace and ReplaceAll use the same nesting, so keep the
			/// order identical in all three methods.
			/// </summary>
			public bool FindNext(IFindWindow window, TextEditor editor) {
				if (editor != null) {
					DocumentController controller = editor.Controller;
					if (controller != null) {
						using (controller.SyncLock.AcquireWriter()) {
							using (controller.Selection.SyncLock.AcquireWriter()) {
								using (controller.TextCursor.SyncLock.AcquireWriter()) {
									using (controller.Document.SyncLock.AcquireWriter()) {
										using (controller.Document.Text.SyncLock.AcquireWriter()) {
											this.DoOperation(editor, controller, window, Operation.FindNext);
										}
									}
								}
							}
						}
					}
				}
				return false;
			}

			/// <summary>
			/// Returns false when there is no editor or controller. Otherwise it returns true
			/// unless the controller is read-only. No locks are taken.
			/// </summary>
			public bool ReplaceAllowed(IFindWindow window, TextEditor editor) {
				if (editor != null) {
					DocumentController controller = editor.Controller;
					if (controller != null) {
						return !controller.ReadOnly;
					}
				}
				return false;
			}

			public bool Replace(IFindWindow window, TextEditor editor) {
				if (editor != null) {
					DocumentController controller = editor.Controller;
					if (controller != null) {
						using (controller.SyncLock.AcquireWriter()) {
							using (controller.Selection.SyncLock.AcquireWriter()) {
								using (controller.TextCursor.SyncLock.AcquireWriter()) {
									using (controller.Document.SyncLock.AcquireWriter()) {
										using (controller.Document.Text.SyncLock.AcquireWriter()) {
											// The read-only state is checked inside the locks. If
											// it is read-only, the method beeps instead of
											// editing.
											if (controller.ReadOnly) {
												XApplicationUtility.Beep();
											} else {
												this.DoOperation(editor, controller, window, Operation.Replace);
											}
										}
									}
								}
							}
						}
					}
				}
				return false;
			}

			public bool ReplaceAll(IFindWindow window, TextEditor editor) {
				if (editor != null) {
					DocumentController controller = editor.Controller;
					if (controller != null) {
						using (controller.SyncLock.AcquireWriter()) {
							using (controller.Selection.SyncLock.AcquireWriter()) {
								using (controller.TextCursor.SyncLock.AcquireWriter()) {
									using (controller.Document.SyncLock.AcquireWriter()) {
										using (controller.Document.Text.SyncLock.AcquireWriter()) {
											if (controller.ReadOnly) {
												XApplicationUtility.Beep();
											} else {
												this.DoOperation(editor, controller, window, Operation.ReplaceAll);
											}
										}
									}
								}
							}
						}
					}
				}
				return false;
			}

			/// <summary>
			/// Escapes every regex metacharacter so the text matches literally. For example, "a.b"
			/// becomes "a\.b".
			/// </summary>
			private string TranslateExact(string pattern) {
				return Regex.Escape(pattern);
			}

			/// <summary>
			/// The recursive overload returns either pattern.Length or the index of a ')' or '}'
			/// that closed no group. A stray closer like that is escaped here as a literal, and
			/// scanning resumes after it. For example, "a)b": the overload appends "a" and returns
			/// 1, this loop appends "\)", and the next call appends "b". tag numbers the capture
			/// groups, starting at 1.
			/// </summary>
			private string TranslateRegularExpressions(string pattern) {
				int tag = 1;
				StringBuilder sb = new StringBuilder();
				int i = 0;
				do {
					i = this.TranslateRegularExpressions(sb, pattern, i, ref tag);
					if (i < pattern.Length) {
						sb.Append(Regex.Escape(pattern[i].ToString()));
						i++;
					}
				} while (i < pattern.Length);
				return sb.ToString();
			}

			/// <summary>
			/// j marks the start of the pending run of literal characters. That run is escaped and
			/// flushed whenever an operator character is emitted or a level ends.
			/// </summary>
			private int TranslateRegularExpressions(StringBuilder sb, string pattern, int i, ref int tag) {
				int j = i;
				for (; i < pattern.Length; i++) {
					string part;
					int start = i;
					switch (pattern[i]) {
						case '.':
						case '*':
						case '+':
						case '?':
						case '|':
						case '^':
						case '$':
							part = pattern[i].ToString();
							break;
						// A backslash passes through together with the next character, so
						// sequences like "\d" keep their regex meaning. A backslash at the very
						// end becomes an escaped backslash, which matches a literal one.
						case '\\':
							if (i + 1 < pattern.Length) {
								part = pattern.Substring(i, 2);
								i++;
							} else {
								part = @"\\";
							}
							break;
						// A closer ends the current nesting level. It flushes the literal run and
						// returns the closer's index to the caller, which then appends the
						// matching group end.
						case ')':
						case '}':
							sb.Append(Regex.Escape(pattern.Substring(j, start - j)));
							return i;
						// The escaped substring includes the '(' itself, and an escaped ")" is
						// appended afterwards. So "(a*)" becomes "\(a*\)": parentheses match
						// literal parentheses, while their contents are still translated. If the
						// inner level stopped at a '}', stepping back one lets this level handle
						// that '}' as well.
						case '(':
							sb.Append(Regex.Escape(pattern.Substring(j, start - j + 1)));
							i = TranslateRegularExpressions(sb, pattern, i + 1, ref tag);
							sb.Append(Regex.Escape(")"));
							if (i < pattern.Length && pattern[i] != ')') {
								i--;
							}
							j = i + 1;
							continue;
						// Braces open a numbered capture group. For example, "{a+}b" becomes
						// "(?<1>a+)b", and the replacement text can then refer to it as \1.
						case '{':
							sb.Append(Regex.Escape(pattern.Substring(j, start - j)));
							sb.AppendFormat(CultureInfo.InvariantCulture, "(?<{0}>", tag++);
							i = TranslateRegularExpressions(sb, pattern, i + 1, ref tag);
							sb.Append(')');
							if (i < pattern.Length && pattern[i] != '}') {
								i--;
							}
							j = i + 1;
							continue;
						// Turns a bracket class into an escaped character class, with a leading
						// '^' meaning negation. Without a closing ']', or when the class is empty,
						// the characters stay in the literal run and are escaped as text.
						case '[':
							int end = pattern.IndexOf(']', i);
							if (end < 0) {
								continue;
							} else {
								i++;
								bool except = pattern[i] == '^';
								if (except) {
									i++;
								}
								if (end == i) {
									continue;
								}
								part = Regex.Escape(pattern.Substring(i, end - i));
								part = string.Format(CultureInfo.InvariantCulture, except ? "[^{0}]" : "[{0}]", part);
								i = end;
							}
							break;
						// Any other character joins the pending literal run.
						default:
							continue;
					}
					// Flushes the literal text before the operator. j then moves past every
					// character consumed so far.
					sb.Append(Regex.Escape(pattern.Substring(j, start - j)));
					sb.Append(part);
					j = i + 1;
				}
				// Flushes the trailing literal text. Returning pattern.Length tells the caller
				// that the input is used up.
				sb.Append(Regex.Escape(pattern.Substring(j)));
				return pattern.Length;
			}

			/// <summary>
			/// Maps '*' to ".*", '?' to ".", '#' to a digit, and "[...]" or "[!...]" to a class;
			/// everything else is escaped. For example, "a*.txt" becomes "a.*\.txt".
			/// </summary>
			private string TranslateWildcards(string pattern) {
				StringBuilder sb = new StringBuilder();
				int j = 0;
				for (int i = 0; i < pattern.Length; i++) {
					string part;
					int start = i;
					switch (pattern[i]) {
						case '*':
							part = ".*";
							break;
						case '?':
							part = ".";
							break;
						case '#':
							part = @"\d";
							break;
						case '[':
							int end = pattern.IndexOf(']', i);
							if (end < 0) {
								continue;
							} else {
								i++;
								bool except = pattern[i] == '!';
								if (except) {
									i++;
								}
								if (end == i) {
									continue;
								}
								part = Regex.Escape(pattern.Substring(i, end - i));
								part = string.Format(CultureInfo.InvariantCulture, except ? "[^{0}]" : "[{0}]", part);
								i = end;
							}
							break;
						default:
							continue;
					}
					sb.Append(Regex.Escape(pattern.Substring(j, start - j)));
					sb.Append(part);
					j = i + 1;
				}
				sb.Append(Regex.Escape(pattern.Substring(j)));
				return sb.ToString();
			}

			/// <summary>
			/// Rebuilds the regex only when the cached one was collected or any window setting
			/// differs from the recorded one. An empty pattern clears the cache and returns null,
			/// and DoOperation beeps. Any change in settings also cancels the stop point, so a new
			/// cycle begins.
			/// </summary>
			private Regex BuildPattern(IFindWindow window) {
				Regex regex = (Regex) this.matcherCache.Target;
				string pattern = window.FindWhat;
				FindMethod method = window.Method;
				// This local is the negation of window.MatchCase. It is the value that switches on
				// IgnoreCase and that is compared with ignoreCase.
				bool matchCase = !window.MatchCase;
				bool searchUp = window.SearchUp;
				bool wholeWord = window.MatchWholeWord;
				bool differs = pattern != this.matcherTemplate || matchCase != this.ignoreCase || searchUp != this.searchUp
					|| wholeWord != this.wholeWord || method != this.method;
				if (regex == null || differs) {
					if (pattern.Length == 0) {
						this.matcherCache.Target = null;
						return null;
					}
					if (differs) {
						this.CancelStopCoordinates();
					}
					RegexOptions options = RegexOptions.Singleline;
					if (matchCase) {
						options |= RegexOptions.IgnoreCase;
					}
					if (searchUp) {
						// RightToLeft makes the regex scan backward through the range, so the
						// match nearest before the start position is found first.
						options |= RegexOptions.RightToLeft;
					}
					string translated;
					switch (method) {
						case FindMethod.Exact:
							translated = this.TranslateExact(pattern);
							break;
						case FindMethod.RegularExpressions:
							translated = this.TranslateRegularExpressions(pattern);
							break;
						case FindMethod.Wildcards:
							translated = this.TranslateWildcards(pattern);
							break;
						default:
							translated = this.TranslateExact(pattern);
							break;
					}
					regex = new Regex(translated, options);
					this.matcherCache.Target = regex;
					this.matcherTemplate = pattern;
					this.ignoreCase = matchCase;
					this.searchUp = searchUp;
					this.wholeWord = wholeWord;
					this.method = method;
				}
				return regex;
			}

			/// <summary>
			/// Rejects a match when it has a letter or digit on both sides of its start boundary,
			/// or on both sides of its end boundary. For example, "cat" inside "concat" is at index
			/// 3; 'n' and 'c' are both letters, so the result is false. A zero-length match is
			/// never a whole word.
			/// </summary>
			private bool IsWholeWord(string text, int index, int length) {
				if (length == 0) {
					return false;
				}
				if (index > 0 && char.IsLetterOrDigit(text, index - 1) && char.IsLetterOrDigit(text, index)) {
					return false;
				}
				length += index;
				if (length < text.Length && char.IsLetterOrDigit(text, length - 1) && char.IsLetterOrDigit(text, length)) {
					return false;
				}
				return true;
			}

			/// <summary>
			/// Limits the search to the columns between from and stopIndex, in the search
			/// direction. A reversed range yields Match.Empty, which is unsuccessful.
			/// </summary>
			private Match GetMatch(Regex regex, string text, int from, int stopIndex) {
				if (!this.searchUp) {
					if (from > stopIndex) {
						return Match.Empty;
					} else {
						return this.GetMatchSection(regex, text, from, stopIndex - from);
					}
				} else {
					if (stopIndex > from) {
						return Match.Empty;
					} else {
						return this.GetMatchSection(regex, text, stopIndex, from - stopIndex);
					}
				}
			}

			/// <summary>
			/// Searching down covers from the start position to the end of the line. Searching up
			/// covers column 0 up to the start position.
			/// </summary>
			private Match GetMatch(Regex regex, string text, int from) {
				if (!this.searchUp) {
					return this.GetMatchSection(regex, text, from, text.Length - from);
				} else {
					return this.GetMatchSection(regex, text, 0, from);
				}
			}

			/// <summary>
			/// With whole-word matching, NextMatch keeps skipping candidates that fail IsWholeWord
			/// inside the same range.
			/// </summary>
			private Match GetMatchSection(Regex regex, string text, int startAt, int length) {
				Match match = regex.Match(text, startAt, length);
				while (this.wholeWord && match.Success && !this.IsWholeWord(text, match.Index, match.Length)) {
					match = match.NextMatch();
				}
				return match;
			}

			/// <summary>
			/// Only the regular-expression method expands \N. N must be from 1 to Groups.Count−1,
			/// otherwise nothing is emitted, so "\0" disappears. A digit run too long for int.Parse
			/// is caught and also emits nothing. A backslash without digits is kept. For example,
			/// with "{a+}" matching "aa", "x\1y" gives "xaay".
			/// </summary>
			private string GetReplaceWith(Match match, string replaceWith) {
				if (this.method != FindMethod.RegularExpressions) {
					return replaceWith;
				}
				StringBuilder sb = new StringBuilder();
				int i = 0;
				while (i < replaceWith.Length) {
					char ch = replaceWith[i];
					switch (ch) {
						case '\\':
							i++;
							int start = i;
							while (i < replaceWith.Length && char.IsDigit(replaceWith, i)) {
								i++;
							}
							if (start < i) {
								try {
									int index = int.Parse(replaceWith.Substring(start, i - start), CultureInfo.InvariantCulture);
									if (0 < index && index < match.Groups.Count) {
										sb.Append(match.Groups[index].Value);
									}
								} catch {
								}
							} else {
								sb.Append('\\');
							}
							break;
						default:
							sb.Append(ch);
							i++;
							break;
					}
				}
				return sb.ToString();
			}

			/// <summary>
			/// Walks lines from testCoords in the search direction. If the first pass reaches the
			/// document edge, it wraps to the other end and sets stop. The second pass ends at
			/// stopCoords. stop is passed by reference so a ReplaceAll loop remembers that the wrap
			/// already happened. stopExact decides whether a match exactly at stopCoords counts as
			/// past the end. On failure it outputs Zero and Match.Empty.
			/// </summary>
			private bool Search(Regex regex, ITextLineCollection lines, ref bool stop, TextCoordinates testCoords,
					TextCoordinates stopCoords, bool stopExact,
					out TextCoordinates resultMatchCoords, out Match resultMatch) {
				for (;;) {
					while (this.searchUp ? testCoords.Line >= 0 : testCoords.Line < lines.Count) {
						ITextLine line = lines[testCoords.Line];
						int length = line.Length;
						if (this.searchUp) {
							// An int.MaxValue column, used for line changes, is clamped to the
							// line length. A negative column moves to the end of the previous
							// line.
							if (testCoords.Character > length) {
								testCoords.Character = length;
							} else if (testCoords.Character < 0) {
								testCoords = new TextCoordinates(testCoords.Line - 1, int.MaxValue);
								continue;
							}
						} else {
							// A column past the line end moves to the start of the next line.
							if (testCoords.Character < 0) {
								testCoords.Character = 0;
							} else if (testCoords.Character > length) {
								testCoords = new TextCoordinates(testCoords.Line + 1, 0);
								continue;
							}
						}
						Match localMatch;
						// On the stop line, the match range ends at the stop column.
						if (stop && testCoords.Line == stopCoords.Line) {
							localMatch = this.GetMatch(regex, line.Contents, testCoords.Character, stopCoords.Character);
						} else {
							localMatch = this.GetMatch(regex, line.Contents, testCoords.Character);
						}
						if (localMatch.Success) {
							TextCoordinates localMatchCoords = new TextCoordinates(testCoords.Line, localMatch.Index);
							if (stop) {
								if (this.searchUp) {
									if (stopExact ? localMatchCoords <= stopCoords : localMatchCoords < stopCoords) {
										break;
									}
								} else {
									if (stopExact ? localMatchCoords >= stopCoords : localMatchCoords > stopCoords) {
										break;
									}
								}
							}
							resultMatchCoords = localMatchCoords;
							resultMatch = localMatch;
							return true;
						}
						// When a line has no match, the search moves to the neighbouring line.
						// Once the stop point is passed, the search gives up.
						testCoords = this.searchUp
							? new TextCoordinates(testCoords.Line - 1, int.MaxValue)
							: new TextCoordinates(testCoords.Line + 1, 0);
						if (stop) {
							if (this.searchUp ? testCoords <= stopCoords : testCoords >= stopCoords) {
								break;
							}
						}
					}
					if (stop) {
						break;
					}
					// Wraps to the other end of the document for the second pass.
					testCoords = this.searchUp
						? new TextCoordinates(lines.Count - 1, int.MaxValue)
						: TextCoordinates.Zero;
					stop = true;
				}
				resultMatchCoords = TextCoordinates.Zero;
				resultMatch = Match.Empty;
				return false;
			}

			/// <summary>
			/// Builds the regex, then runs one find or replace step from the caret, or loops for
			/// replace-all. The stop point is held in an Anchor attached to the document for the
			/// length of the operation and read back through Coordinates after edits. The finally
			/// block detaches it.
			/// </summary>
			private void DoOperation(TextEditor editor, DocumentController controller, IFindWindow window, Operation operation) {
				string replaceWith = window.ReplaceWith;
				Regex regex = this.BuildPattern(window);
				if (regex == null) {
					XApplicationUtility.Beep();
					return;
				}
				ITextLineCollection lines = controller.Document.Text.Lines;
				bool stopCoordsActive = this.stopCoordinatesActive;
				TextCoordinates testCoords = controller.TextCursor.Coordinates;
				Anchor stopCoordsAnchor = new Anchor(stopCoordsActive ? this.stopCoordinates : testCoords);
				stopCoordsAnchor.Document = controller.Document;
				try {
					// 選択範囲がある場合は、置き換え可能かどうかを見る。
					bool matched = stopCoordsActive;
					// For Replace and ReplaceAll with the caret inside the selection, the selected
					// text is replaced only when the regex matches exactly at the selection start.
					// Only the matched length is replaced. The search then continues from the
					// selection start.
					if (!controller.Selection.IsEmpty) {
						TextCoordinates start = controller.Selection.Start;
						TextCoordinates end = controller.Selection.End;
						if (operation != Operation.FindNext && start <= testCoords && testCoords <= end) {
							ITextLine line = lines[start.Line];
							Match match = this.GetMatchSection(regex, line.Contents, start.Character,
								(end.Line == start.Line ? end.Character : line.Length) - start.Character);
							if (match.Success && match.Index == start.Character) {
								// 選択範囲が検索対象と一致した場合、置き換えを行う。
								controller.ProcessText(start, new TextCoordinates(start.Line, match.Index + match.Length), this.GetReplaceWith(match, replaceWith));
								end = controller.TextCursor.Coordinates;
								controller.Selection.Select(start, end);
								controller.ScrollToCursor();
							}
						}
						testCoords = start;
						matched = true;
					}
					if (matched) {
						// 既に一致している場合は測定開始位置をずらす。
						testCoords = this.searchUp
							? (testCoords.Character > 0 ? new TextCoordinates(testCoords.Line, testCoords.Character - 1) : new TextCoordinates(testCoords.Line - 1, int.MaxValue))
							: (testCoords.Character < int.MaxValue ? new TextCoordinates(testCoords.Line, testCoords.Character + 1) : new TextCoordinates(testCoords.Line + 1, 0));
					}
					// stopAtStart is true when the start already lies before the stop point in the
					// search direction. In that case no wrap is needed to reach it, and Search
					// starts with stop set.
					if (operation == Operation.ReplaceAll) {
						// すべて置換
						bool stopAtStart = this.searchUp
							? testCoords > stopCoordsAnchor.Coordinates
							: testCoords < stopCoordsAnchor.Coordinates;
						controller.Selection.Deselect();
						// Each pass resumes beyond the inserted text in the search direction, so
						// replacement text is never searched again.
						while (this.Search(regex, lines, ref stopAtStart, testCoords, stopCoordsAnchor.Coordinates, true, out testCoords, out Match match)) {
							controller.ProcessText(testCoords, new TextCoordinates(testCoords.Line, testCoords.Character + match.Length),
								this.GetReplaceWith(match, replaceWith));
							TextCoordinates start = testCoords;
							testCoords = controller.TextCursor.Coordinates;
							controller.Selection.Select(start, testCoords);
							controller.ScrollToCursor();
							// Searching up resumes at the start of the replaced range. Searching
							// down resumes at the cursor, after the inserted text. For an empty
							// match, one extra column is skipped so the same zero-length match is
							// not found again at the same position.
							if (this.searchUp) {
								testCoords = match.Length == 0 ? new TextCoordinates(start.Line, start.Character - 1) : start;
							} else if (match.Length == 0) {
								testCoords = new TextCoordinates(testCoords.Line, testCoords.Character + 1);
							}
						}
						this.CancelStopCoordinates();
						return;
					} else {
						// Find and Replace perform a single search. stopExact follows whether a
						// cycle is active, so coming back to the first match of a cycle reports
						// "not found".
						TextCoordinates stopCoordsValue = stopCoordsAnchor.Coordinates;
						bool stopAtStart = this.searchUp
							? testCoords > stopCoordsValue
							: testCoords < stopCoordsValue;
						if (this.Search(regex, lines, ref stopAtStart, testCoords, stopCoordsValue, this.stopCoordinatesActive, out testCoords, out Match match)) {
							TextCoordinates selectEnd = new TextCoordinates(testCoords.Line, testCoords.Character + match.Length);
							// With no active cycle, the match just found becomes the stop point
							// for the following searches.
							if (!stopCoordsActive) {
								stopCoordsValue = testCoords;
							}
							controller.SetTextCursor(testCoords);
							controller.Selection.Select(testCoords, selectEnd);
							controller.ScrollToCursor();
							// Stored after the cursor and selection calls. If those calls raise
							// the events that this controller handles by cancelling, the new stop
							// point still survives.
							this.stopCoordinates = stopCoordsValue;
							this.stopCoordinatesActive = true;
						} else {
							string caption = operation == Operation.FindNext
								? LocalizationManager.GetString("MELMEREN.Windows.Forms.Editor.FindWindow.Caption_FIND")
								: LocalizationManager.GetString("MELMEREN.Windows.Forms.Editor.FindWindow.Caption_REPLACE");
							// The message box is owned by the find window when it is visible,
							// otherwise by the editor. The cycle is then cancelled so the next
							// search starts afresh.
							MessageBox.Show(
								window != null && window.Visible ? (IWin32Window) window : editor,
								LocalizationManager.GetString("MELMEREN.Windows.Forms.Editor.FindWindow.PatternNotFoundMessage"),
								caption,
								MessageBoxButtons.OK,
								MessageBoxIcon.Information);
							this.CancelStopCoordinates();
						}
					}
				} finally {
					stopCoordsAnchor.Document = null;
				}
				// Not reached for an empty pattern or after ReplaceAll, since both return earlier.
				window.FocusDefaultControl();
			}
		}

		/// <summary>
		/// Shared by every controller created with the one-argument constructor. Both are created
		/// on first access.
		/// </summary>
		private static FindWindow defaultWindow;
		private static IFindOperator defaultFindOperator;

		/// <summary>
		/// 既定の検索ウィンドウを取得します。
		/// </summary>
		public static FindWindow DefaultWindow {
			// On creation, registers an ApplicationExit handler that disposes the window, and
			// attaches the shared operator.
			get {
				if (defaultWindow == null) {
					defaultWindow = new FindWindow();
					Application.ApplicationExit += application_ApplicationExit;
					defaultWindow.FindOperator = DefaultFindOperator;
				}
				return defaultWindow;
			}
		}

		/// <summary>
		/// Unsubscribes and then disposes the window. A later access to DefaultWindow would create
		/// a new one.
		/// </summary>
		private static void application_ApplicationExit(object sender, EventArgs e) {
			Application.ApplicationExit -= application_ApplicationExit;
			if (defaultWindow != null) {
				defaultWindow.Dispose();
				defaultWindow = null;
			}
		}

		/// <summary>
		/// 既定のポリモーフィックではない検索オペレータを取得します。
		/// </summary>
		public static IFindOperator DefaultFindOperator {
			get {
				if (defaultFindOperator == null) {
					defaultFindOperator = new PrivateFindOperator();
				}
				return defaultFindOperator;
			}
		}

		private readonly TextEditor textEditor;
		private readonly IFindWindow window;

		/// <summary>
		/// <see cref="DefaultFindController"/> の新しいインスタンスを初期化します。
		/// </summary>
		/// <param name="textEditor">対象のテキストエディタ。</param>
		public DefaultFindController(TextEditor textEditor)
			: this(textEditor, DefaultWindow) {
		}

		/// <summary>
		/// <see cref="DefaultFindController"/> の新しいインスタンスを初期化します。
		/// </summary>
		/// <param name="textEditor">対象のテキストエディタ。</param>
		/// <param name="window">使用する検索ウィンドウ。</param>
		/// <exception cref="ArgumentNullException"><paramref name="textEditor"/> または <paramref name="window"/> の値が null 参照です。</exception>
		public DefaultFindController(TextEditor textEditor, IFindWindow window) {
			// Subscribes to editor focus, caret and selection changes. Any caret or selection
			// movement cancels the operator's stop point.
			if (textEditor == null) {
				throw new ArgumentNullException("textEditor");
			} else if (window == null) {
				throw new ArgumentNullException("window");
			} else {
				this.textEditor = textEditor;
				this.window = window;
				this.textEditor.GotFocus += this.textEditor_GotFocus;
				this.textEditor.Controller.TextCursor.CoordinatesChanged += this.textCaret_CoordinatesChanged;
				this.textEditor.Controller.Selection.Changed += this.selection_CoordinatesChanged;
			}
		}

		/// <summary>
		/// キーボードのコントローラを取得します。
		/// </summary>
		public IKeyboardController KeyboardController {
			get { return this; }
		}

		/// <summary>
		/// 置き換え可能かどうかを取得します。
		/// </summary>
		public bool ReplaceAllowed {
			get {
				// False when the window has no operator. Otherwise the operator decides.
				return this.window.FindOperator is IFindOperator fo && fo.ReplaceAllowed(this.window, this.textEditor);
			}
		}

		/// <summary>
		/// 検索ウィンドウを表示して検索を行います。
		/// </summary>
		public void Find() {
			this.ShowWindow(false);
		}

		/// <summary>
		/// 検索ウィンドウを表示して検索と置き換えを行います。
		/// </summary>
		public void Replace() {
			this.ShowWindow(true);
		}

		/// <summary>
		/// 次に一致するまで検索を行います。
		/// </summary>
		public void FindNext() {
			if (this.window.FindOperator is IFindOperator fo) {
				fo.FindNext(this.window, this.textEditor);
			}
		}

		/// <summary>
		/// Reports F3, Ctrl+F and Ctrl+H as keys this controller handles.
		/// </summary>
		bool IKeyboardController.IsAwaited(TextEditor editor, Keys keyData) {
			switch (keyData) {
				case Keys.F3:
				case Keys.F | Keys.Control:
				case Keys.H | Keys.Control:
					return true;
				default:
					return false;
			}
		}

		bool IKeyboardController.IsAwaited(TextEditor editor, char charCode, Keys modifierKeys) {
			return false;
		}

		KeyboardProcessResult IKeyboardController.ProcessDown(TextEditor editor, Keys keyData, bool alreadyProcessed) {
			// Keys that are already handled, and keys in single-line editors, are ignored. Ctrl+H
			// falls through to NoAction when replacing is not allowed, leaving the key to other
			// controllers.
			if (!alreadyProcessed && !this.textEditor.SingleLine) {
				switch (keyData) {
					case Keys.F | Keys.Control:
						this.Find();
						return KeyboardProcessResult.Processed;
					case Keys.H | Keys.Control:
						if (this.ReplaceAllowed) {
							this.Replace();
							return KeyboardProcessResult.Processed;
						}
						break;
					case Keys.F3:
						this.FindNext();
						return KeyboardProcessResult.Processed;
				}
			}
			return KeyboardProcessResult.NoAction;
		}

		KeyboardProcessResult IKeyboardController.ProcessUp(TextEditor editor, Keys keyData, bool alreadyProcessed) {
			return KeyboardProcessResult.NoAction;
		}

		KeyboardProcessResult IKeyboardController.ProcessChar(TextEditor editor, char charCode, Keys modifierKeys, bool alreadyProcessed) {
			return KeyboardProcessResult.NoAction;
		}

		/// <summary>
		/// Fills FindWhat under reader locks before showing the window. With no selection, it uses
		/// the word at the caret: the right boundary first, then the left boundary from there. A
		/// selection on one line is copied, and a selection over several lines gives an empty
		/// string. A null document returns without showing the window.
		/// </summary>
		private void ShowWindow(bool replaceMode) {
			DocumentController controller = this.textEditor.Controller;
			if (controller != null) {
				using (controller.SyncLock.AcquireReader()) {
					Document document = controller.Document;
					if (document == null) {
						return;
					}
					ISelection selection = controller.Selection;
					using (selection.SyncLock.AcquireReader()) {
						using (document.SyncLock.AcquireReader()) {
							using (document.Text.SyncLock.AcquireReader()) {
								if (selection.IsEmpty) {
									TextCoordinates caret = controller.TextCursor.Coordinates;
									IWordBoundaryStrategy strategy = controller.WordBoundaryStrategy;
									if (strategy != null) {
										TextCoordinates ed = strategy.GetWordBoundaryOnRight(document, caret, WordBoundaryOptions.IncludeAll);
										TextCoordinates st = strategy.GetWordBoundaryOnLeft(document, ed, WordBoundaryOptions.IncludeStart);
										this.window.FindWhat = document.Text.Substring(st, ed);
									}
								} else {
									TextCoordinates st = selection.Start;
									TextCoordinates ed = selection.End;
									this.window.FindWhat = st.Line == ed.Line ? controller.Substring(st, ed) : string.Empty;
								}
							}
						}
					}
				}
			}
			// ReplaceMode is switched on only when replacing is allowed, even if replace mode was
			// requested.
			this.window.ReplaceMode = replaceMode && this.ReplaceAllowed;
			this.window.Editor = this.textEditor;
			this.window.Focus();
		}

		private void CancelStopCoords() {
			if (this.window.FindOperator is IFindOperator fo) {
				fo.CancelStopCoordinates();
			}
		}

		private void textEditor_GotFocus(object sender, EventArgs e) {
			// The editor becomes the window's target only while the window is visible; otherwise
			// the target is cleared.
			this.window.Editor = this.window.Visible ? this.textEditor : null;
		}

		private void textCaret_CoordinatesChanged(object sender, TextPointCoordinatesEventArgs e) {
			this.CancelStopCoords();
		}

		private void selection_CoordinatesChanged(object sender, EventArgs e) {
			this.CancelStopCoords();
		}
	}
}
