/*
 * Defines the base for updaters that parse an icon code on the background thread inherited from
 * AbstractUpdater. Derived classes publish their results through abstract properties: code nodes,
 * parser errors, sticked regions and inline comment commands. The constructor subscribes to the
 * icon code's Changed and ParentChanged events, so every edit except one carrying error arguments
 * calls Invalidate while the process-wide UpdaterEnabled switch is on. After parsing, StickRegions
 * takes a derived class's StickedRegions and walks the icon list once, setting or resetting the
 * joined flags of each icon command it reaches. NullIconCodeUpdater is the variant whose thread
 * work is empty.
 */
using System;
using System.Collections;
using MELMEREN.CodeCompletion;
using MELMEREN.Parser;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.Languages;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
    /*!
     * \brief Provides a framework to perform source code analysis in a background thread.
     * 
     * The parser of the IconCode (\ref PG_ICONCODE_DESCRIPTION) runs in a background thread. \name AbstractIconCodeUpdater provides
     * an abstract implementation of a run that allows classes to extend the IconCode Parser.
     *************************************************************************************************/
    public abstract class AbstractIconCodeUpdater : AbstractUpdater
    {
        #region Types

        /// <summary>
        /// Updater that parses nothing: its code node properties return null and its result
        /// properties return the shared empty arrays.
        /// </summary>
        public class NullIconCodeUpdater : AbstractIconCodeUpdater
        {
            public NullIconCodeUpdater(IconCode iconCode)
                : base(iconCode)
            {
            }

            //Properties

            public override ExtensionCodeNode CodeNode
            {
                get
                {
                    return null;
                }
            }

            public override ExtensionCodeNode[] ThreadCodeNodes
            {
                get
                {
                    return null;
                }
            }

            public override IconCodeParserError[] Errors
            {
                get
                {
                    return EmptyErrors;
                }
            }

            public override int[][] StickedRegions
            {
                get
                {
                    return EmptyStickedRegions;
                }
            }

            public override InlineCodeCommand[] InlineCommentCommands
            {
                get
                {
                    return EmptyInlineCodeCommands;
                }
            }

            //Methods

            protected override void ThreadProcess()
            {
            }
        }

        /// <summary>
        /// Orders sticked regions, each an int array of at least {start, end}, by start ascending
        /// and, for equal starts, by end descending, so an enclosing region sorts before the
        /// regions nested at its start; for example {2,5}, {0,3}, {2,9} sort as {0,3}, {2,9},
        /// {2,5}.
        /// </summary>
        private class StickedRegionsComparer : IComparer
        {
            /// <summary>
            /// Private, so the shared Instance is the only comparer object.
            /// </summary>
            private StickedRegionsComparer()
            {
            }

            //Methods

            public int Compare(Object x, object y)
            {
                int[] rx;
                // An argument that is null, not an int array, or shorter than two elements falls
                // through to the ArgumentException below.
                if (x != null && ((rx = x as int[]) != null) && (rx.Length >= 2))
                {
                    int[] ry;
                    if (y != null && ((ry = y as int[]) != null) && (ry.Length >= 2))
                    {
                        if (rx[0] == ry[0])
                        {
                            // Equal starts: the region with the larger end compares as smaller.
                            return ry[1] - rx[1];
                        }
                        return rx[0] - ry[0];
                    }
                }
                throw new ArgumentException();
            }

            //Static fields

            public static readonly StickedRegionsComparer Instance = new StickedRegionsComparer();
        }

        #endregion

        #region Static Variables

        /// <summary>
        /// Shared zero-length arrays that derived classes can return when they have no errors,
        /// regions or inline comment commands.
        /// </summary>
        protected static readonly IconCodeParserError[] EmptyErrors = new IconCodeParserError[0];
        protected static readonly int[][] EmptyStickedRegions = new int[0][];
        protected static readonly InlineCodeCommand[] EmptyInlineCodeCommands = new InlineCodeCommand[0];

        /*!
         * 
         * \see AbstractIconCodeUpdater.UpdaterEnabled
         *************************************************************************************************/
        private static bool updaterEnabled = true;

        #endregion

        /// <summary>
        /// The icon code this updater parses; the constructor guarantees it is non-null.
        /// </summary>
        private readonly IconCode iconCode;
        /// <summary>
        /// Created from the icon code by CodeCompletionUtilities.CreateWeakParentObjectProvider and
        /// exposed to derived classes through ParentObjectProvider.
        /// </summary>
        private readonly IParentObjectProvider parentObjectProvider;
        /*!
         * \brief Occurs when the \name UpdaterEnabled property changed its value.
         *************************************************************************************************/
        public static EventHandler UpdaterEnabledChanged;

        /*!
         * \brief When overwriden in a derived class, converts the specified icon code into it code equivalv.
         * \return Returns the \name ExtensionCodeNode that represents the specified \name IconCode.
         * \exception MELMEREN.SourceCode.UpdaterCannotUpdateException The icon code was removed.
         *************************************************************************************************/
        public abstract ExtensionCodeNode CodeNode
        {
            get;
        }

        /*!
         * \brief When overwriden in a derived class, converts the specified icon code into it code equivalv.
         * \return Returns the \name ExtensionCodeNode that represents the specified \name IconCode.
         * \exception MELMEREN.SourceCode.UpdaterCannotUpdateException The icon code was removed.
         *************************************************************************************************/
        public abstract ExtensionCodeNode[] ThreadCodeNodes
        {
            get;
        }

        /*!
         * \brief When overwriden in a derived class, gets the errors that occur while parsing the icon commands.
         *************************************************************************************************/
        public abstract IconCodeParserError[] Errors
        {
            get;
        }

        /*!
         * \brief When overwriden in a derived class, gets the sections of icon commands that are sticked together.
         *************************************************************************************************/
        public abstract int[][] StickedRegions
        {
            get;
        }

        /*!
         * \brief When overwriden in a derived class, gets the commands that are converted to source code comments.
         *************************************************************************************************/
        public abstract InlineCodeCommand[] InlineCommentCommands
        {
            get;
        }

        /*!
         * \brief Gets the icon code associated with this instance.
         * 
         * \return The icon code associates with this instance.
         *************************************************************************************************/
        public IconCode IconCode
        {
            get
            {
                return iconCode;
            }
        }

        /// <summary>
        /// Throws ArgumentNullException for a null icon code before anything is stored or
        /// subscribed.
        /// </summary>
        public AbstractIconCodeUpdater(IconCode iconCode)
        {
            if (iconCode == null)
            {
                throw new ArgumentNullException("iconCode");
            }
            this.iconCode = iconCode;
            this.parentObjectProvider = CodeCompletionUtilities.CreateWeakParentObjectProvider(this.iconCode);

            // One handler instance serves both events, so a content change and a parent change
            // lead to the same invalidation.
            ChangeEventHandler ch = new ChangeEventHandler(sourceSourceChanged);
            this.iconCode.Changed += ch;
            this.iconCode.ParentChanged += ch;
        }

        protected IParentObjectProvider ParentObjectProvider
        {
            get
            {
                return parentObjectProvider;
            }
        }

        protected TextLocation ParentTextLocation
        {
            get
            {
                return iconCode.ParentTextLocation;
            }
        }

        /// <summary>
        /// A change whose arguments are IconCommandErrorArgs never calls Invalidate; any other
        /// change does, but only while UpdaterEnabled is true.
        /// </summary>
        private void sourceSourceChanged(object sender, ChangeEventArgs e)
        {
            IconCommandErrorArgs errorArgs = e as IconCommandErrorArgs;
            if (errorArgs == null && UpdaterEnabled)
            {
                Invalidate();
            }
        }

        /// <summary>
        /// Tracks the borders of the pending command inside a region: Left means nothing before it
        /// joins it, Right means the command after it must start with a left border, and None marks
        /// an inner position.
        /// </summary>
        [Flags]
        private enum BorderStyle
        {
            Left = 1,
            Right = 2,
            None = 0
        }

        /// <summary>
        /// Does nothing while UpdaterEnabled is false or StickedRegions is null. It sorts the
        /// returned array in place, then walks the icon list once with one enumerator. Icons before
        /// a region and after the last one get ResetJoined; icons inside a region get SetJoined
        /// with flags for each side. If the icon list ends before a region does, the method returns
        /// at once and leaves later icons untouched.
        /// </summary>
        public void StickRegions()
        {
            if (UpdaterEnabled)
            {
                int[][] stickedRegions = StickedRegions;
                if (stickedRegions != null)
                {
                    Array.Sort(stickedRegions, StickedRegionsComparer.Instance);

                    //Current IconCommand
                    IconCommand outsideIcon;

                    //Block state
                    IEnumerator iter = iconCode.Icons.GetEnumerator();

                    // arrCounter indexes the next region to fetch; icnCounter counts icons already
                    // taken from iter, so it is also the index of the next icon.
                    int arrCounter = 0;
                    int icnCounter = 0;

                    // block is null when there are no regions, which goes straight to resetting
                    // every icon.
                    int[] block = arrCounter < stickedRegions.Length ? stickedRegions[arrCounter++] : null;

                    while (block != null)
                    {
                        // A region that ends at or before icnCounter lies inside icons already
                        // processed and is skipped by the else branch.
                        if (block[1] > icnCounter)
                        {
                            // Icons between the previous region and this region's start are
                            // outside every region and lose their joined state.
                            while (icnCounter < block[0])
                            {
                                if (iter.MoveNext())
                                {
                                    icnCounter++;

                                    outsideIcon = (IconCommand)iter.Current;
                                    outsideIcon.ResetJoined();
                                }
                                else
                                    return;
                            }

                            // An empty region, whose start equals its end, consumes nothing here;
                            // the next outer pass fetches the following region.
                            if (icnCounter < block[1])
                            {
                                // The first icon of the region becomes the pending command cmd
                                // with a left border, because nothing in the region precedes it.
                                icnCounter++;

                                if (iter.MoveNext())
                                {
                                }
                                else
                                {
                                    return;
                                }

                                IconCommand cmd;
                                cmd = (IconCommand)iter.Current;

                                BorderStyle state = BorderStyle.Left;

                                // The do loop absorbs following regions that start before
                                // icnCounter, so overlapping or nested regions extend the current
                                // run instead of closing it: with {0,4} then {2,6} the run
                                // continues to icon 6, while an adjacent {4,6} starts a new run.
                                do
                                {
                                    // Each iteration sets cmd's flags only once its successor cur
                                    // is known, then makes cur the new pending command.
                                    while (icnCounter < block[1])
                                    {
                                        icnCounter++;

                                        if (iter.MoveNext())
                                        {
                                        }
                                        else
                                        {
                                            return;
                                        }

                                        IconCommand cur = (IconCommand)iter.Current;

                                        // A text comment is set apart: the pending command is
                                        // closed on its right, and the comment becomes pending
                                        // with both borders, so it joins nothing and the command
                                        // after it starts with a left border.
                                        if (DefaultCommandVisitor.Instance.IsTextCommentCommand(cur))
                                        {
                                            cmd.SetJoined((state & BorderStyle.Left) == 0, false);
                                            cmd = cur;
                                            state = BorderStyle.Left | BorderStyle.Right;
                                            continue;
                                        }

                                        // A line comment closes the pending command on its right,
                                        // then each following icon up to and including the next
                                        // end-of-line command, or up to the region end, is reset;
                                        // cmd and state are left as they were, so the pending
                                        // command is flagged again when the next ordinary command
                                        // arrives.
                                        if (DefaultCommandVisitor.Instance.IsLineCommentCommand(cur))
                                        {
                                            cmd.SetJoined((state & BorderStyle.Left) == 0, false);
                                            while (icnCounter < block[1] && !DefaultCommandVisitor.Instance.IsEndOfLineCommand(cur))
                                            {
                                                icnCounter++;

                                                if (iter.MoveNext())
                                                {
                                                }
                                                else
                                                {
                                                    return;
                                                }

                                                cur = (IconCommand)iter.Current;
                                                if (DefaultCommandVisitor.Instance.IsEndOfLineCommand(cur))
                                                {
                                                    cur.ResetJoined();
                                                    break;
                                                }
                                                cur.ResetJoined();
                                            }
                                            continue;
                                        }

                                        // Ordinary command: cmd is joined on the left unless it
                                        // has a left border and on the right unless it has a right
                                        // border; a right border becomes a left border for cur,
                                        // otherwise cur is an inner position.
                                        cmd.SetJoined((state & BorderStyle.Left) == 0, (state & BorderStyle.Right) == 0);

                                        state = (state & BorderStyle.Right) != 0 ? BorderStyle.Left : BorderStyle.None;
                                        cmd = cur;
                                    }
                                    block = arrCounter < stickedRegions.Length ? stickedRegions[arrCounter++] : null;

                                } while (block != null && icnCounter > block[0]);


                                // The last pending command ends the run, so its right flag is
                                // false; with plain icons A, B, C in region {0,3}, A gets (false,
                                // true), B gets (true, true) and C gets (true, false).
                                cmd.SetJoined((state & BorderStyle.Left) == 0, false);
                            }
                        }
                        else
                            block = arrCounter < stickedRegions.Length ? stickedRegions[arrCounter++] : null;

                    }
                    // Icons after the last region lose their joined state.
                    while (iter.MoveNext())
                    {
                        outsideIcon = (IconCommand)iter.Current;
                        outsideIcon.ResetJoined();
                    }
                }
            }
        }

        /*!
         * \brief Get or set a value indicating whether the updaters are enabled.
         * 
         * \return \c true if the updater are enabled.
         *************************************************************************************************/
        public static Boolean UpdaterEnabled
        {
            get
            {
                return updaterEnabled;
            }
            set
            {
                // The event fires only when the value actually changes, with the type itself as
                // sender because the property is static and shared by all updaters.
                if (updaterEnabled != value)
                {
                    updaterEnabled = value;

                    if (UpdaterEnabledChanged != null)
                    {
                        UpdaterEnabledChanged(typeof(AbstractIconCodeUpdater), EventArgs.Empty);
                    }
                }
            }
        }

        /*!
         * \brief Returns the CodeCompletionObject of the base codeobject
         *************************************************************************************************/
        public virtual ICodeCompletionObject BaseCodeCompletionObject
        {
            get
            {
                // Looks up the nearest code completion object for the icon code while holding the
                // base class's SyncRoot, the same lock IconMethodHeaderUpdater takes when it reads
                // its results.
                lock (base.SyncRoot)
                {
                    return CodeCompletionUtilities.GetNearestObject(this.iconCode);
                }
            }
        }

    }
}
