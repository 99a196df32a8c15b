/*
 * Drives find, replace, replace-all and match counting over the glyphs of a Baltie editor,
 * searching either for literal text inside glyphs that carry string values or for runs of glyphs
 * equal to a pattern sequence. CreateMatcher picks one of two IMatchFunctions strategies from the
 * provider's search type. InternalFindNext walks glyphs from the provider's current coordinates
 * and asks that strategy for a match, while DoMatching runs the loop, the replacement, the
 * highlighting and the user messages. Search state (a character offset, a stop point and wrap
 * flags) lives in instance fields that persist between calls, so successive Find or Replace calls
 * resume where the last one stopped and wrap once to the document start. Replacements run inside
 * one undo operation and a BeginUpdate/EndUpdate pair.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using MELMEREN.Baltie4.Editor.Glyphs.Design;
using MELMEREN.Baltie4.IconCode;
using MELMEREN.IDE;
using MELMEREN.Localization;
using MELMEREN.SourceCode;
using MELMEREN.XUtility;

namespace MELMEREN.Baltie4.Editor.Glyphs.Data
{
    /// <summary>
    /// This class is used to perform all find and replace operations.
    /// </summary>
    public class FindAndReplaceEngine : IFindAndReplaceController
    {
        #region internal classes
        /// <summary>
        /// Snapshot of one hit: the glyph where the match starts, the strategy that found it, every
        /// glyph it covers, and the character range inside the text for string matches.
        /// </summary>
        private class FindResult
        {
            public readonly Glyph Glyph;
            public readonly IMatchFunctions Matcher;
            public readonly Glyph[] EfectedGlyphs;
            public readonly int SelectionLength;
            /// <summary>
            /// For glyph-sequence matches both selection values are -1, because that matcher
            /// reports no character range.
            /// </summary>
            public readonly int SelectionIndex;

            public FindResult(Glyph glyph, IMatchFunctions matchs, Glyph[] efectedGlyphs, int selectionIndex, int selectionLength)
            {
                this.Glyph = glyph;

                this.SelectionIndex = selectionIndex;
                this.SelectionLength = selectionLength;

                this.Matcher = matchs;
                this.EfectedGlyphs = efectedGlyphs;
            }
        }
        /// <summary>
        /// Search strategy interface. The startIndex passed by ref carries a character offset into
        /// a glyph's text; on return it holds the match start, or -1 when there is no offset to
        /// resume from.
        /// </summary>
        private interface IMatchFunctions
        {
            bool MatchFunction(Glyph glyph, IFindAndReplaceProvider provider, out Glyph[] efectedGlyphs, ref int startIndex, out int length);
            /// <summary>
            /// Replaces the matched glyphs and returns the glyphs that now stand in their place;
            /// startIndex is updated so the caller can resume after the replacement.
            /// </summary>
            Glyph[] ReplaceFunction(Glyph[] glyph, IFindAndReplaceProvider provider, ref int startIndex, int length, bool processAll);

            void HighlightGlyphs(FindAndReplaceEngine.FindResult result);
        }
        /// <summary>
        /// Literal text search inside glyphs implementing IHasStringValue; each call looks at one
        /// glyph's text only, so a match never spans two glyphs.
        /// </summary>
        private class StringMatchFunctions : IMatchFunctions
        {
            private readonly FindAndReplaceEngine engine;

            public StringMatchFunctions(FindAndReplaceEngine engine)
            {
                this.engine = engine;
            }

            /// <summary>
            /// True when the match does not cut into a word at either edge. Example: "cat" in
            /// "concat" sits at index 3, where 'n' before it and 'c' at its start are both letters,
            /// so the result is false.
            /// </summary>
            private bool IsWholeWord(string text, int index, int length)
            {
                if (length == 0)
                {
                    return false;
                }

                if (index > 0 && Char.IsLetterOrDigit(text, index - 1) && Char.IsLetterOrDigit(text, index))
                {
                    return false;
                }
                // length now holds the exclusive end offset: the check compares the last matched
                // character with the one after it, and is skipped at the end of the text.
                length += index;
                if (length < text.Length && Char.IsLetterOrDigit(text, length - 1) && Char.IsLetterOrDigit(text, length))
                {
                    return false;
                }

                return true;
            }
            public void HighlightGlyphs(FindAndReplaceEngine.FindResult result)
            {
                result.Glyph.Editor.ResetSelection();
                result.Glyph.Editor.SetSelection(result.EfectedGlyphs, false);
                (result.Glyph as IHasStringValue).SetTextHighlightSelection(result.SelectionIndex, result.SelectionLength);
            }

            /// <summary>
            /// The cache is static, so it is shared by every StringMatchFunctions instance. The
            /// regex is held weakly so the garbage collector may drop it; the three option fields
            /// record which settings built it.
            /// </summary>
            private static WeakReference cachedRegex = new WeakReference(null);
            private static bool cachedMatchCase;
            private static string cachedFindWhat;
            private static bool cachedWholeWord;
            private Regex BuildPattern(IFindAndReplaceProvider provider)
            {
                // The regex is rebuilt when it has been collected or when case sensitivity, search
                // text or the whole-word setting differ from those that built the cached one.
                if (cachedRegex.Target == null ||
                    cachedMatchCase != provider.MatchCase ||
                    cachedFindWhat != provider.FindWhatString ||
                    cachedWholeWord != provider.MatchWholeWord)
                {
                    RegexOptions options = RegexOptions.Singleline;
                    if (!provider.MatchCase)
                    {
                        options |= RegexOptions.IgnoreCase;
                    }

                    String pattern;
                    // The search text is escaped into a literal pattern; whole-word matching is
                    // not part of the pattern and is enforced afterwards by IsWholeWord.
                    pattern = TranslateExact(provider.FindWhatString, provider.MatchWholeWord);

                    Regex regex = new Regex(pattern, options);
                    cachedRegex.Target = regex;
                    cachedMatchCase = provider.MatchCase; cachedFindWhat = provider.FindWhatString; cachedWholeWord = provider.MatchWholeWord;
                    return regex;
                }

                // The weak target can be collected between the check above and this read, so null
                // can come back here; MatchFunction loops until it gets a regex.
                return (Regex)cachedRegex.Target;
            }

            bool IMatchFunctions.MatchFunction(Glyph glyph, IFindAndReplaceProvider provider, out Glyph[] efectedGlyphs, ref int startIndex, out int length)
            {
                if (provider == null)
                {
                    throw new ArgumentNullException("provider");
                }
                length = -1;

                // A text match always covers exactly the one glyph being examined.
                efectedGlyphs = new Glyph[] { glyph };

                if (!(glyph is IHasStringValue))
                {
                    return false;
                }

                IHasStringValue hasStringValue = glyph as IHasStringValue;
                if (hasStringValue == null)
                {
                    return false;
                }

                IStringValue stringValue = hasStringValue.GetEditingStringValue();
                if (stringValue == null)
                {
                    return false;
                }

                string text = stringValue.Value;
                if (text == null || text.Length == 0)
                {
                    return false;
                }
                // this is what we are looking for. The cached regex may be collected meanwhile, so retry.
                Regex regex;
                do
                {
                    regex = BuildPattern(provider);
                }
                while (regex == null);

                Match match = Match.Empty;
                int start = startIndex;

                // -1 means no previous offset, so the search starts at the first character.
                if (start == -1)
                {
                    start = 0;
                }

                // An offset at or past the end of the text means this glyph has no further
                // occurrences, and both outputs are reset to -1.
                if (start >= text.Length)
                {
                    length = -1;
                    startIndex = -1;
                    return false;
                }

                // With whole-word matching on, hits that cut into a word are skipped by searching
                // again from the end of the rejected hit. Example: for "at" in "cat at", the hit
                // at 1 is rejected and the one at 4 is accepted.
                do
                {
                    match = regex.Match(text, start, text.Length - start);
                    if (match != null && match.Success)
                    {
                        start = match.Index + match.Length;
                        length = match.Length;
                        startIndex = match.Index;
                    }
                    else
                    {
                        length = -1;
                        startIndex = -1;
                    }
                }
                while (provider.MatchWholeWord && match.Success && !IsWholeWord(text, match.Index, match.Length));

                if (!match.Success)
                {
                    return false;
                }

                return true;
            }

            /// <summary>
            /// Splices ReplaceWithString over the range [startIndex, startIndex + length) in each
            /// glyph's editing value and records an undo command holding the old and new text.
            /// </summary>
            Glyph[] IMatchFunctions.ReplaceFunction(Glyph[] glyphs, IFindAndReplaceProvider provider, ref int startIndex, int length, bool processAll)
            {
                if (glyphs == null)
                {
                    return new Glyph[] { };
                }

                foreach (Glyph item in glyphs)
                {
                    // This cast assumes every glyph passed in implements IHasStringValue, as the
                    // glyphs returned by MatchFunction do.
                    IHasStringValue hasStringValue = (IHasStringValue)item;

                    IStringValue csValue = hasStringValue.GetEditingStringValue();
                    if (csValue != null)
                    {
                        string originalValue = csValue.Value;

                        // Example: value "foo bar", startIndex 0, length 3 and replacement "x"
                        // give "x bar".
                        string str = csValue.Value.Remove(startIndex, length);
                        csValue.Value = str.Insert(startIndex, provider.ReplaceWithString);

                        provider.BaltieEditorControl.UndoRedoEngine.AddCommand(new ValueChangeCommand(provider.BaltieEditorControl.CommandManager,
                            "", csValue, originalValue, csValue.Value));

                        // A single replacement highlights the inserted text so the user sees it;
                        // replace-all clears the highlight instead.
                        if (!processAll)
                        {
                            hasStringValue.SetTextHighlightSelection(startIndex, provider.ReplaceWithString.Length);
                        }
                        else
                        {
                            hasStringValue.SetTextHighlightSelection(-1, -1);
                        }
                        // Leaves startIndex on the last inserted character, e.g. 0 + (1 - 1) = 0
                        // for "x", so the caller's increment resumes right after it. With an empty
                        // replacement the index drops to one before the removed range, and from 0
                        // it becomes -1, which callers also map back to 0.
                        startIndex = startIndex + (provider.ReplaceWithString.Length - 1);
                    }
                }
                return glyphs;
            }

            /// <summary>
            /// Escapes regex metacharacters so the user's text is matched literally; the whole-word
            /// flag is not used here.
            /// </summary>
            private static string TranslateExact(string pattern, bool matchWholeWord)
            {
                string exactPattern = Regex.Escape(pattern);

                return exactPattern;
            }

            private Match GetMatchSection(Regex regex, string text, int startAt, int length)
            {
                Match m = regex.Match(text, startAt, length);
                return m.NextMatch();
            }
        }
        /// <summary>
        /// Glyph-sequence search: a match is a run of consecutive glyphs, in editor order, that
        /// each match the corresponding glyph of FindWhatGlyphs.
        /// </summary>
        private class GlyphsMatchFunctions : IMatchFunctions
        {
            private readonly FindAndReplaceEngine engine;

            public GlyphsMatchFunctions(FindAndReplaceEngine engine)
            {
                this.engine = engine;
            }

            public void HighlightGlyphs(FindAndReplaceEngine.FindResult result)
            {
                result.Glyph.Editor.ResetSelection();
                result.Glyph.Editor.SetSelection(result.EfectedGlyphs, false);
            }

            #region IMatchFunctions Members

            bool IMatchFunctions.MatchFunction(Glyph glyph, IFindAndReplaceProvider provider, out Glyph[] efectedGlyphs, ref int startIndexx, out int lengthx)
            {
                if (provider == null)
                {
                    throw new ArgumentNullException("provider");
                }

                lengthx = -1;
                // This matcher never reports a character range, so InternalFindNext moves
                // CurrentCoordinates past the matched glyph.
                startIndexx = -1;
                efectedGlyphs = null;

                int counter = 0;
                Glyph[] findGlyphs = provider.FindWhatGlyphs;

                if (findGlyphs == null || findGlyphs.Length == 0)
                {
                    return false;
                }

                int findGlyphsLength = findGlyphs.Length;

                // The options are built from the provider's settings; IconTypeOnly and MatchCase
                // are applied inside Glyph.Matchs.
                IconCommandMatchSettings matchSettings = new IconCommandMatchSettings(IconCommandMatchOptions.None);

                if (provider.MatchIconTypeOnly)
                {
                    matchSettings.Options |= IconCommandMatchOptions.MatchIconTypeOnly;
                }
                if (provider.MatchCase)
                {
                    matchSettings.Options |= IconCommandMatchOptions.MatchCase;
                }

                if (glyph != null)
                {
                    // The run must begin at the given glyph: the first mismatch returns false, and
                    // a wider search comes from the caller trying each glyph in turn.
                    foreach (Glyph item in new GlyphEnumerator(provider.BaltieEditorControl, glyph))
                    {
                        if (item != null && item.Matchs(findGlyphs[counter], matchSettings))
                        {
                            // Once the last pattern glyph matches, the walk is repeated from the
                            // start glyph to collect every glyph up to and including this one.
                            // Example: a pattern of 3 yields 3 affected glyphs, possibly across
                            // rows.
                            if (counter == findGlyphsLength - 1)
                            {
                                FastArray<Glyph> enumeratedGlyphs = new FastArray<Glyph>(counter + 1);
                                foreach (Glyph g in new GlyphEnumerator(provider.BaltieEditorControl, glyph))
                                {
                                    enumeratedGlyphs.Add(g);
                                    if (g == item)
                                    {
                                        break;
                                    }
                                }
                                efectedGlyphs = enumeratedGlyphs.ToArray();
                                return true;
                            }
                            else
                            {
                                counter++;
                            }
                        }
                        else
                        {
                            // A null item or any mismatching glyph ends the attempt for this start
                            // glyph.
                            return false;
                        }
                    }
                }
                return false;
            }
            Glyph[] IMatchFunctions.ReplaceFunction(Glyph[] glyphs, IFindAndReplaceProvider provider, ref int startIndexx, int length, bool processAll)
            {
                // The first part is just for compatibility checks
                foreach (Glyph glyph in glyphs)
                {
                    // A match that holds a glyph which cannot be removed, or a method header
                    // glyph, is not replaced; null is returned and nothing changes.
                    if (!glyph.CanRemove ||
                        glyph is MELMEREN.Baltie4.Editor.Glyphs.SourceCodeMethodHeaderGlyph)
                    {
                        return null;
                    }
                }

                if (glyphs == null)
                {
                    throw new ArgumentNullException("glyphs");
                }

                Glyph startGlyph = glyphs[0];
                Glyph lastGlyph = glyphs[glyphs.Length - 1];
                // The neighbour after the match and the glyph at the stop point are captured
                // before any edit, because removals and inserts shift indexes and rows.
                Glyph glyphAfterLast = startGlyph.Editor.FindNextGlyph(lastGlyph);

                // This glyphs may move around completely
                GlyphCollection currentCollectionOne = startGlyph.GlyphCollection;
                Glyph stopAtGlyphBeforeReplacement = provider.BaltieEditorControl.FindNearestGlyph(engine.stopCoordinates);

                // Position is used to track new collection and new glyph indexer
                // if new glyphs are placed.
                int position = startGlyph.Index;

                // Here we store initial glyph row
                int currentRow = startGlyph.Row;

                // Index in 'replaceWithGlyphs' array
                int replaceWithGlyphsIndex = 0;

                // Array which contains al inserted glyphs
                FastArray<Glyph> insertedGlyphs = new FastArray<Glyph>((provider.ReplaceWithGlyphs.Length > 0) ? provider.ReplaceWithGlyphs.Length : 1);

                // This cycle will replace all - replced glyphs will need row changes
                while (replaceWithGlyphsIndex < provider.ReplaceWithGlyphs.Length)
                {
                    // Matched glyphs are removed one by one, and each replacement clone goes into
                    // the slot that removal freed at position. Example: matching [A,B,C] and
                    // replacing with [X] removes A and inserts X; the leftover loop then removes B
                    // and C.
                    if (glyphs.Length > replaceWithGlyphsIndex)
                    {
                        glyphs[replaceWithGlyphsIndex].Remove();
                    }

                    // Clones are inserted so the replacement pattern glyphs owned by the provider
                    // are never placed in the editor themselves.
                    Glyph glyph = provider.ReplaceWithGlyphs[replaceWithGlyphsIndex].Clone();
                    insertedGlyphs.Add(glyph);
                    currentCollectionOne.Insert(position, glyph);

                    position++;

                    // The new glyph is a new line or more. All glyphs after it will move
                    // to next or more rows
                    if (DefaultCommandVisitor.Instance.IsEndOfLineCommand(glyph.IconCommand))
                    {
                        // If the glyph is a new line command we must create new row
                        GlyphCollection newRow = new GlyphCollection();
                        // An end-of-line glyph splits the row: a new row is inserted below, and
                        // everything after the inserted glyph moves into it.
                        provider.BaltieEditorControl.Rows.Insert(currentCollectionOne.Row + 1, newRow);

                        while (currentCollectionOne.Count > position)
                        {
                            Glyph g = currentCollectionOne[position];
                            g.Remove();
                            newRow.Add(g);
                        }
                        // Insertion continues at the start of the new row, so later replacement
                        // glyphs follow the line break.
                        position = 0;
                        currentCollectionOne = newRow;
                    }
                    replaceWithGlyphsIndex++;
                }
                // This part removes left-over glyphs. If replaced glyphs count is lower than the
                // replaced count we need to remove some glyphs (replaced replaced count)
                while (replaceWithGlyphsIndex < glyphs.Length)
                {
                    // Removes the matched glyphs that had no counterpart because the replacement
                    // was shorter than the match.
                    glyphs[replaceWithGlyphsIndex].Remove();
                    replaceWithGlyphsIndex++;
                }

                // Generate result
                Glyph[] result = insertedGlyphs.ToArray();

                Glyph lastinsertedGlyph = null;

                // If some glyphs are insered...
                if (result.Length > 0)
                {
                    lastinsertedGlyph = result[result.Length - 1];
                    // The check on last is enough. The last row command is moved somewhere else
                    // and structure doesn't have to be checked for bugs
                    lastinsertedGlyph.Editor.CheckValidRowEndOfLine(lastinsertedGlyph);
                }

                // If last inserted glyph is null or the row is different that the
                // row of startglyph at the begging than we need to check the structure
                // since that structure possibly woon't be valid
                if ((lastinsertedGlyph != null && lastinsertedGlyph.Row != currentRow) || lastinsertedGlyph == null)
                {
                    // When nothing was inserted, or the insertion ended on another row, the
                    // original row's line ending is checked as well.
                    provider.BaltieEditorControl.CheckValidRowEndOfLine(currentRow);
                }

                // The search resumes at the glyph that followed the match. If there was none, it
                // resumes one past the last inserted glyph, or one past the editor's last glyph
                // when nothing was inserted.
                if (glyphAfterLast == null)
                {
                    glyphAfterLast = lastinsertedGlyph;
                    if (glyphAfterLast == null)
                    {
                        glyphAfterLast = provider.BaltieEditorControl.FindLastGlyph();
                    }
                    provider.CurrentCoordinates = new Point(glyphAfterLast.Index + 1, glyphAfterLast.Row);
                }
                else
                {
                    provider.CurrentCoordinates = new Point(glyphAfterLast.Index, glyphAfterLast.Row);
                }

                // A stop glyph with no Editor was removed by this replacement, so the stop point
                // is moved to the first inserted glyph, or to the resume glyph when nothing was
                // inserted.
                if (stopAtGlyphBeforeReplacement.Editor == null)
                {
                    if (result.Length == 0)
                    {
                        stopAtGlyphBeforeReplacement = glyphAfterLast;
                    }
                    else
                    {
                        stopAtGlyphBeforeReplacement = result[0];
                    }
                }

                // Stop coordinates are re-read from the anchor glyph because the edit may have
                // moved it to another index or row.
                engine.stopCoordinates = new Point(stopAtGlyphBeforeReplacement.Index, stopAtGlyphBeforeReplacement.Row);

                return result;
            }
            private void Calc(Glyph[] glyphs, out int rows, out int colLastRow)
            {
                rows = 1;
                colLastRow = 0;

                foreach (Glyph item in glyphs)
                {
                    colLastRow++;

                    if (DefaultCommandVisitor.Instance.IsEndOfLineCommand(item.IconCommand))
                    {
                        rows++;
                    }

                }
            }
            #endregion
        }
        #endregion

        /// <summary>
        /// Character offset in the current glyph's text where the last match began; -1 means no
        /// offset, so the next glyph is searched from its first character.
        /// </summary>
        private int startIndex;

        private Point startCoordinates = new Point(0, 0);

        // We will often need these resources, so we will chache them for better performance
        private static readonly String specifiedGlyphsWasNotFound;
        private static readonly String specifiedTextWasNotFound;
        private static readonly String reachedStartingPoint;
        private static readonly String occurranceReplaced;
        
        /// <summary>
        /// Position, as glyph index X and row Y, at which a search that has wrapped to the document
        /// start ends.
        /// </summary>
        private Point stopCoordinates;

        /// <summary>
        /// Set by InternalFindNext when a wrapped search reaches the stop point; it keeps
        /// DoMatching from wrapping a second time.
        /// </summary>
        private bool finished;
        /// <summary>
        /// True once the search has wrapped to (0,0); matches are then compared against
        /// stopCoordinates.
        /// </summary>
        private bool justReached;
        /// <summary>
        /// Records that at least one match occurred since the state was cleared; it decides between
        /// the "reached starting point" and "not found" messages.
        /// </summary>
        private bool found;

        /// <summary>
        /// Set before the wrap-around recursion so the nested DoMatching call does not replace the
        /// current selection a second time.
        /// </summary>
        private bool skipReplacement;

        /// <summary>
        /// Resolves CurrentCoordinates to a glyph, moving to the first glyph of the next non-empty
        /// row when X is past the row's end. Example: (5,2) on a row of 5 glyphs moves to (0,3).
        /// Returns null past the last row.
        /// </summary>
        private Glyph GetStartGlyph(IFindAndReplaceProvider provider)
        {
            BaltieEditorControl editor = provider.BaltieEditorControl;
            Point glyphIndex = provider.CurrentCoordinates;

            if (editor.Rows.Count <= glyphIndex.Y)
            {
                return null;
            }

            while (editor.Rows[glyphIndex.Y].Count <= glyphIndex.X)
            {
                glyphIndex.Y++;
                glyphIndex.X = 0;

                if (editor.Rows.Count <= glyphIndex.Y)
                {
                    return null;
                }
            }
            return editor.Rows[glyphIndex.Y][glyphIndex.X];
        }

        /// <summary>
        /// Walks glyphs from the start glyph in editor order and returns the first match as a
        /// FindResult, or null at the end of the document or at the stop point after a wrap.
        /// </summary>
        private FindAndReplaceEngine.FindResult InternalFindNext(IFindAndReplaceProvider provider, bool replace)
        {
            Glyph startGlyph = GetStartGlyph(provider);

            if (startGlyph == null)
            {
                return null;
            }
            GlyphEnumerator t = new GlyphEnumerator(provider.BaltieEditorControl, startGlyph);

            IMatchFunctions matcher = CreateMatcher(provider);

            foreach (Glyph glyph in t)
            {
                Glyph[] effectedGlyphs;
                int selectionLength;

                if (matcher.MatchFunction(glyph, provider, out effectedGlyphs, ref startIndex, out selectionLength))
                {
                    Point coordinates = new Point(glyph.Index, glyph.Row);
                    // After a wrap, a match at or beyond the stop point means the whole document
                    // has been covered: the caret is parked at the stop point and the search
                    // reports nothing.
                    if (justReached)
                    {
                        if (coordinates.Y > stopCoordinates.Y ||
                            coordinates.Y == stopCoordinates.Y && coordinates.X >= stopCoordinates.X)
                        {
                            provider.CurrentCoordinates = stopCoordinates;
                            justReached = false;
                            finished = true;
                            return null;
                        }
                    }

                    // With no character offset (a glyph match or none left), the caret moves to
                    // the next glyph; otherwise it stays on this glyph so further text hits in it
                    // can be found.
                    if (startIndex == -1)
                    {
                        coordinates.X++;
                        provider.CurrentCoordinates = coordinates;
                    }
                    else
                    {
                        provider.CurrentCoordinates = coordinates;
                    }

                    FindResult result = new FindResult(glyph, matcher, effectedGlyphs, startIndex, selectionLength);

                   
                    return result;
                }
                else
                {
                    // A glyph with no match resets the offset, so the next glyph is searched from
                    // its first character.
                    startIndex = -1;
                }
            }
            return null;
        }

        /// <summary>
        /// A new strategy object is made for each call; string matchers still share the static
        /// regex cache.
        /// </summary>
        private IMatchFunctions CreateMatcher(IFindAndReplaceProvider provider)
        {
            if (provider == null)
            {
                throw new ArgumentNullException("provider");
            }
            IMatchFunctions matcher;
            switch (provider.FindAndReplaceType)
            {
                case FindAndReplaceType.Strings:
                    matcher = new StringMatchFunctions(this);
                    break;
                case FindAndReplaceType.Glyphs:
                    matcher = new GlyphsMatchFunctions(this);
                    break;
                default:
                    throw new ArgumentOutOfRangeException("provider.FindAndReplaceType", provider.FindAndReplaceType, String.Empty);
            }
            return matcher;
        }

        /// <summary>
        /// Makes the current position the new end point of a wrapped search and clears the offset
        /// and wrap state, so the next search starts fresh from here.
        /// </summary>
        public void CancelStopCoordinates(IFindAndReplaceProvider provider)
        {
            if (provider == null)
            {
                throw new ArgumentNullException("provider");
            }
            stopCoordinates = provider.CurrentCoordinates;
            justReached = false;
            found = false;
            startIndex = -1;
        }

        public void Find(IFindAndReplaceProvider provider)
        {
            if (provider == null)
            {
                throw new ArgumentNullException("provider");
            }
            // Find-only run: no replacement, stops at the first hit.
            DoMatching(provider, false, false, 0, 0);
        }



        public int CountMatches(IFindAndReplaceProvider provider)
        {
            return CountMatches(provider, new CancelEventArgs(false));
        }



        /// <summary>
        /// Counts matches in the whole document, independent of the current position and of the
        /// stored search state. Returns -1 as soon as the caller sets e.Cancel.
        /// </summary>
        public int CountMatches(IFindAndReplaceProvider provider, CancelEventArgs e)
        {
            if (provider == null)
            {
                throw new ArgumentNullException("provider");
            }
            if (e.Cancel)
            {
                return -1;
            }
            IMatchFunctions matcher = CreateMatcher(provider);

            int foundCounter = 0;

            Glyph[] glyphs = null;

            int sellen = 0;
            int selind = 0;

            foreach (Glyph glyph in new GlyphEnumerator(provider.BaltieEditorControl))
            {
                if (e.Cancel)
                {
                    return -1;
                }
                // Each hit sets selind to its start, and the increment resumes one character
                // later. Example: "aa" in "aaa" is found at 0 and then at 1, so it counts 2.
                for (selind = 0, sellen = 0; matcher.MatchFunction(glyph, provider, out glyphs, ref selind, out sellen); selind++)
                {
                    if (e.Cancel)
                    {
                        return -1;
                    }

                    foundCounter++;

                    // The glyph matcher always reports -1, so a glyph counts at most one match as
                    // a sequence start.
                    if (selind == -1 || sellen == -1)
                    {
                        break;
                    }
                }
            }

            return foundCounter;
        }

        /// <summary>
        /// The localized messages are loaded once for all engine instances.
        /// </summary>
        static FindAndReplaceEngine()
        {
            specifiedTextWasNotFound = LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.Data.FindAndReplaceEngine.SpecifiedStringWasNotFound");
            specifiedGlyphsWasNotFound = LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.Data.FindAndReplaceEngine.SpecifiedSGlyphsWasNotFound");
            reachedStartingPoint = LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.Data.FindAndReplaceEngine.ReachedStartingPoint");
            occurranceReplaced = LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.Data.FindAndReplaceEngine.OccurranceReplaced");
        }

        /// <summary>
        /// Central find and replace loop. Each recursion level, one per wrap to the document start,
        /// begins its own update and undo operation when replacing, and innerLevel records how many
        /// must be ended.
        /// </summary>
        private void DoMatching(IFindAndReplaceProvider provider, bool replace, bool processAll, int foundCounter, int innerLevel)
        {
            bool endUndoOperation = false;
            if (replace)
            {
                provider.BaltieEditorControl.BeginUpdate();
                provider.BaltieEditorControl.UndoRedoEngine.BeginUndoRedoOperation();
            }
            do
            {
                // For a single Replace, the current selection is first replaced if it still holds
                // the occurrence the previous Find highlighted.
                if (!skipReplacement &&
                    replace &&
                    !processAll)
                {
                    IMatchFunctions matcher = CreateMatcher(provider);

                    Glyph[] selected = provider.BaltieEditorControl.GetSelectedGlyphs();

                    if (selected != null)
                    {
                        // startIndex still holds the start of that highlighted occurrence, so
                        // matching from it finds the same text again.
                        if (startIndex == -1)
                        {
                            startIndex = 0;
                        }


                        Glyph[] efected;
                        int length;

                        if (matcher.MatchFunction(selected[0], provider, out efected, ref startIndex, out length))
                        {
                            // The selection qualifies only if the match found from its first glyph
                            // ends on its last selected glyph.
                            if (efected[efected.Length - 1] == selected[selected.Length - 1])
                            {
                                // These are selected glyphs now new startIndex will be there
                                Glyph[] result = matcher.ReplaceFunction(efected, provider, ref startIndex, length, processAll);

                                provider.BaltieEditorControl.SetSelection(result, false);
                                if (startIndex != -1)
                                {
                                    // ReplaceFunction leaves the index on the last inserted character,
                                    // so together with the increment that follows, the search resumes
                                    // just after the inserted text.

                                }
                            }
                        }
                    }
                }
                // So because we have aready replaced current strings move to next glyph
                skipReplacement = false;

                // Advances past the current hit: -1 starts at offset 0, otherwise the search
                // begins one character after the previous match start.
                if (startIndex == -1)
                {
                    startIndex = 0;
                }
                else
                {
                    startIndex++;
                }

                FindResult result2 = InternalFindNext(provider, replace);

                if (result2 != null)
                {
                    foundCounter++;
                    found = true;

                    // Find or single Replace stops at the first hit, activates the glyph,
                    // highlights it and scrolls it into view; replace-all replaces it at once and
                    // keeps looping.
                    if (!processAll)
                    {
                        result2.Glyph.Editor.ActiveGlyph = result2.Glyph;
                        result2.Matcher.HighlightGlyphs(result2);
                        result2.Glyph.EnsureVisible();
                    }
                    else
                    {
                        result2.Matcher.ReplaceFunction(result2.EfectedGlyphs, provider, ref startIndex, result2.SelectionLength, processAll);

                        // Puts the offset on the last inserted character, the value the string
                        // ReplaceFunction also computes, so overlapping the inserted text is
                        // avoided; for glyph matches it stays -1.
                        if (startIndex != -1)
                        {
                            startIndex = result2.SelectionIndex + provider.ReplaceWithString.Length - 1;
                        }
                    }
                }
                else
                {
                    // At the end of the document, if it has not wrapped yet and did not start at
                    // the origin, the search restarts at (0,0). The nested call finishes the whole
                    // operation, including ending every undo level.
                    if (!finished && !justReached &&
                        provider.CurrentCoordinates != new Point(0, 0))
                    {
                        provider.CurrentCoordinates = new Point(0, 0);
                        justReached = true;
                        skipReplacement = true;
                        DoMatching(provider, replace, processAll, foundCounter, innerLevel + 1);
                        processAll = false;
                        return;
                    }
                    else
                    {
                        if (!endUndoOperation)
                        {
                            if (replace)
                            {
                                endUndoOperation = true;
                                // Ends innerLevel + 1 undo operations and updates, one per nesting
                                // level, e.g. two after one wrap.
                                do
                                {
                                    provider.BaltieEditorControl.UndoRedoEngine.EndUndoRedoOperation();
                                    provider.BaltieEditorControl.EndUpdate();

                                } while (--innerLevel >= 0);

                                // Lets pending repaints run before the modal message box appears.
                                Application.DoEvents();
                            }
                        }
                        finished = false;

                        startIndex = -1;

                        IXApplicationService applicationService = (IXApplicationService)XServiceManager.Services[typeof(IXApplicationService)];

                        // A hit seen earlier means the search has come back round, so the count of
                        // replacements (for replace-all) or "reached starting point" is shown
                        // instead of "not found".
                        if (found)
                        {
                            found = false;
                            if (processAll && foundCounter > 0)
                            {
                                MessageBox.Show(String.Format(occurranceReplaced, foundCounter), applicationService.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                            }
                            else
                            {
                                MessageBox.Show(reachedStartingPoint, applicationService.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                            }
                            justReached = false;
                        }
                        else
                        {
                            switch (provider.FindAndReplaceType)
                            {
                                case FindAndReplaceType.Strings:
                                    MessageBox.Show(specifiedTextWasNotFound, applicationService.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                                    break;
                                case FindAndReplaceType.Glyphs:
                                    MessageBox.Show(specifiedGlyphsWasNotFound, applicationService.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                                    break;
                                default:
                                    throw new ArgumentOutOfRangeException();
                            }
                        }
                        processAll = false;
                    }
                }
            } while (processAll);

            // Reached when a single Find or Replace stopped on a hit without passing through the
            // end-of-search branch; it closes the undo levels still open.
            if (!endUndoOperation)
            {
                if (replace)
                {
                    do
                    {
                        provider.BaltieEditorControl.UndoRedoEngine.EndUndoRedoOperation();
                        provider.BaltieEditorControl.EndUpdate();

                    } while (--innerLevel >= 0);
                }
            }
        }

        public void Replace(IFindAndReplaceProvider provider)
        {
            if (provider == null)
            {
                throw new ArgumentNullException("provider");
            }
            // Replaces the selected occurrence if the last Find highlighted it, then moves to and
            // highlights the next one.
            DoMatching(provider, true, false, 0, 0);
        }

        public void ReplaceAll(IFindAndReplaceProvider provider)
        {
            if (provider == null)
            {
                throw new ArgumentNullException("provider");
            }
            // Replace-all sweeps from the document origin with fresh state, then puts the caret
            // back where it was.
            Point oldCoordinates = provider.CurrentCoordinates;
            provider.CurrentCoordinates = Point.Empty;

            // Reset sets stopCoordinates to the origin, so after the sweep wraps, the first match
            // found ends the run.
            Reset();
            DoMatching(provider, true, true, 0, 0);
            provider.CurrentCoordinates = oldCoordinates;
        }

        /// <summary>
        /// Returns every piece of search state to its initial value, with no offset, no stop point
        /// and no wrap.
        /// </summary>
        private void Reset()
        {
            this.found = false;
            this.finished = false;
            this.justReached = false;
            this.skipReplacement = false;
            this.startCoordinates = Point.Empty;
            this.startIndex = -1;
            this.stopCoordinates = Point.Empty;
        }
    }
}
