/*
 * Widens an editor selection so that a parenthesis glyph and its matching partner are selected
 * together. One shared validator takes the clicked glyph and the selection args. From an opening
 * parenthesis it walks forward through the linked icon commands, counting nesting depth, and moves
 * the selection's last glyph to the closing partner. From any other parenthesis it walks backward
 * to the opening partner and may move the first glyph. It then pulls in neighbouring
 * parenthesis-owner glyphs and returns whether the selection is accepted.
 */
using System;

using MELMEREN.Baltie4.IconCode;

namespace MELMEREN.Baltie4.Editor.Glyphs.Data
{
    public class ParenthesisSelectionValidator : ISelectionValidator
    {
        public const string FullnamePrototype = ".Level";

        /// <summary>
        /// Built on the first read of Instance and then reused, so every caller shares one
        /// validator.
        /// </summary>
        private static ISelectionValidator instance;
        public static ISelectionValidator Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ParenthesisSelectionValidator();
                }
                return instance;
            }
        }
        private ParenthesisSelectionValidator()
        {
        }

        /// <summary>
        /// Same as the four-argument overload with openRequired set, so only an opening parenthesis
        /// of the requested type is accepted.
        /// </summary>
        public bool ValidateSelection(Glyph currentGlyph, ValidateSelectionArgs e, string parenthesisType)
        {
            return ValidateSelection(currentGlyph, e, parenthesisType, true);
        }
        public bool ValidateSelection(Glyph currentGlyph, ValidateSelectionArgs e, string parenthesisType,
            bool openRequired)
        {
            // A null glyph throws instead of returning false.
            if (currentGlyph == null) throw new ArgumentException(); // anyway the IconCommand is null
            IParenthesisCommand currentParenthesis = currentGlyph.IconCommand as IParenthesisCommand;
            // Returns false for a glyph that is not a parenthesis, for a command not attached to
            // any icon code, and for a parenthesis with no type.
            if (currentParenthesis == null || currentGlyph.IconCommand.IconCode == null
                || string.IsNullOrEmpty(currentParenthesis.ParenthesisType)) return false;

            // Only applies when openRequired is set; without it, a closing parenthesis or one of
            // another type goes on to the matching search.
            if ((openRequired && currentParenthesis.IconDirection != IconDirection.Begin)
                || (openRequired && currentParenthesis.ParenthesisType != parenthesisType))
            {
                return false;
            }

            string fullname = parenthesisType + FullnamePrototype; // fullnames are : .Bracket.Level
            int level = 0;

            IconCommand iconIterator = (IconCommand)currentParenthesis;
            IconCollection icons = iconIterator.IconCode.Icons;
            if (currentParenthesis.IconDirection == IconDirection.Begin)
            {
                // Depth counts only parentheses of the current glyph's own type. For example,
                // Begin, Begin, End, End gives 1, 2, 1, 0, so the loop stops on the outer End.
                while (iconIterator != null)
                {
                    IParenthesisCommand itrParenthesis = iconIterator as IParenthesisCommand;
                    if (itrParenthesis != null && currentParenthesis.ParenthesisType == itrParenthesis.ParenthesisType)
                    {
                        if (itrParenthesis.IconDirection == IconDirection.Begin) level++;
                        else if (itrParenthesis.IconDirection == IconDirection.End) level--;
                        if (level == 0) break;
                    }
                    iconIterator = iconIterator.FollowingCommand;
                }
                // If no partner closes the nesting, the search falls back to the last command in
                // the collection.
                if (iconIterator == null) iconIterator = icons.LastCommand;
                Glyph from = currentGlyph.Editor.CommandToGlyph(iconIterator);
                // The last glyph moves only when the command reached is a parenthesis of the
                // requested type.
                if (iconIterator is IParenthesisCommand && ((IParenthesisCommand)iconIterator).ParenthesisType == parenthesisType)
                {
                    e.LastGlyph = from;
                }
            }
            else
            {
                // Walking backward from an End makes the depth negative; it reaches zero at the
                // matching Begin.
                while (iconIterator != null)
                {
                    IParenthesisCommand itrParenthesis = iconIterator as IParenthesisCommand;
                    if (itrParenthesis != null && currentParenthesis.ParenthesisType == itrParenthesis.ParenthesisType)
                    {
                        if (itrParenthesis.IconDirection == IconDirection.Begin) level++;
                        else if (itrParenthesis.IconDirection == IconDirection.End) level--;
                        if (level == 0) break;
                    }
                    iconIterator = iconIterator.PreviosCommand;
                }
                if (iconIterator == null) iconIterator = icons.FirstCommand;
                // The first glyph moves back to the opening partner only if that partner lies at
                // or before the current first glyph's command.
                if (IsPrev(iconIterator, e.FirstGlyph.IconCommand))
                {
                    var to = currentGlyph.Editor.CommandToGlyph(iconIterator);
                    if (iconIterator is IParenthesisCommand && ((IParenthesisCommand)iconIterator).ParenthesisType == parenthesisType)
                    {
                        e.FirstGlyph = to;
                    }
                }
                // The clicked closing glyph becomes the selection's end only when its type is the
                // requested one.
                if (currentParenthesis.ParenthesisType == parenthesisType)
                {
                    e.LastGlyph = currentGlyph;
                }
            }


            // make sure the left and right parenthesises are selected together
            int firstIndex = e.FirstGlyph.Index;
            if (firstIndex - 1 >= 0 && // Left
                e.FirstGlyph.GlyphCollection[firstIndex - 1] is IParenthesisOwner
                && ((IParenthesisOwner)e.FirstGlyph.GlyphCollection[firstIndex - 1]).IsParenthesisOwner(parenthesisType, LeftRight.Right)) // Right expected
            {
                e.FirstGlyph = e.FirstGlyph.GlyphCollection[firstIndex - 1];
            }
            if (firstIndex + 1 < e.FirstGlyph.GlyphCollection.Count && // Right
                e.FirstGlyph.GlyphCollection[firstIndex + 1] is IParenthesisOwner
                && ((IParenthesisOwner)e.FirstGlyph.GlyphCollection[firstIndex + 1]).IsParenthesisOwner(parenthesisType, LeftRight.Left)) // Left expected
            {
                e.LastGlyph = e.FirstGlyph.GlyphCollection[firstIndex + 1];
            }
            return true;
        }

        /// <summary>
        /// Returns true when preSecond is preFirst itself or is reached by following
        /// FollowingCommand links from it. Returns false if the chain ends first.
        /// </summary>
        private bool IsPrev(IconCommand preFirst, IconCommand preSecond)
        {
            while (preFirst != null)
            {
                if (preFirst == preSecond) return true;
                preFirst = preFirst.FollowingCommand;
            }
            return false;
        }
    }
}
