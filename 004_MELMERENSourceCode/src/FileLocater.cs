/*
 * Finds the innermost region in a CodeLocation tree that contains one position, such as a compiler
 * error's column and line. Locate first rejects positions outside the root. LocateCode then
 * descends level by level with List.BinarySearch, using this object as the comparer so that each
 * child is judged against the stored position. When no child contains the position, a neighbouring
 * child comes back through before, and the result finally climbs to its nearest ancestor not
 * flagged InvisibleForFileLocating.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;

namespace MELMEREN.SourceCode
{
    /// <summary>
    /// Used for locating a compiler error, a text position in the source file, etc..
    /// </summary>
    public class FileLocater : IComparer<CodeLocation>
    {
        private readonly CodeLocation codeLocation;
        private readonly Location location;
        /// <summary>
        /// When true, a position equal to a region's end also counts as inside it, both for the
        /// root check and for the child just before the position.
        /// </summary>
        private readonly bool includeEndLocations;

        private static Location GetCompilerErrorLocation(CompilerError errorToLocate)
        {
            if (errorToLocate == null) {
                throw new ArgumentNullException("errorToLocate");
            }
            // CompilerError's Column and Line are mapped directly, column first, as Location's
            // constructor expects.
            return new Location(errorToLocate.Column, errorToLocate.Line);
        }

        public FileLocater(CodeLocation codeLocation, CompilerError errorToLocate) 
            : this(codeLocation, errorToLocate, false)
        {}
        public FileLocater(CodeLocation codeLocation, int column, int line) 
            : this(codeLocation, column, line, false)
        {}
        public FileLocater(CodeLocation codeLocation, Location location) 
            : this(codeLocation, location, false)
        {}

        public FileLocater(CodeLocation codeLocation, CompilerError errorToLocate, 
            bool includeEndLocations) 
            : this(codeLocation, GetCompilerErrorLocation(errorToLocate), includeEndLocations)
        {}

        public FileLocater(CodeLocation codeLocation, int column, int line, 
            bool includeEndLocations) 
            : this(codeLocation, new Location(column, line), includeEndLocations)
        {}

        public FileLocater(CodeLocation codeLocation, Location location, 
            bool includeEndLocations)
        {
            if (codeLocation == null) {
                throw new ArgumentNullException("codeLocation");
            }//if

            this.codeLocation = codeLocation;
            this.location = location;
            this.includeEndLocations = includeEndLocations;
        }

        public CodeLocation Locate()
        {
            CodeLocation before;
            return Locate(out before);
        }



        /// <summary>
        /// Locates the CodeLocation object that covers the specified compiler error.
        /// </summary>
        public CodeLocation Locate(out CodeLocation before)
        {
            if (!InLocationFrom(codeLocation) || !(includeEndLocations ? InLocationToIncluding(codeLocation) : InLocationTo(codeLocation))) {
                before = null;
                return null;
            }//if
            CodeLocation result = LocateCode(codeLocation, out before);
            // Only the returned node moves upward; before keeps whatever the deepest search level
            // set.
            while (result != null && ((result.ResponsibleObjectCharacteristics & ResponsibleObjectCharacteristics.InvisibleForFileLocating) != 0)) {
                result = result.ParentResponsible;
            }//if
            return result;
        }

        private CodeLocation LocateCode(CodeLocation cl, out CodeLocation before)
        {
            if (cl.childs != null) {
                // The searched-for value is null; the comparer ignores it and judges each child
                // against the stored position alone.
                int childIndex = cl.childs.BinarySearch(null, this);
                if (childIndex < 0) {
                    // The complement is the index of the first child starting after the position:
                    // with child 0 before it and child 1 after it, BinarySearch returns ~1 and
                    // childIndex becomes 1.
                    childIndex = ~childIndex;
                    // A preceding child whose end equals the position is entered as if the search
                    // had found it.
                    if (includeEndLocations && (childIndex > 0) && this.InLocationToIncluding(cl.childs[childIndex - 1])) {
                        childIndex--;
                    }
                    else {
                        if (childIndex < cl.childs.Count) {
                            int nnIndex;
                            // Scans from that index back toward 0 and reports the first child
                            // without InvisibleForFileLocating as before, while the parent itself
                            // is the result. If there is no child after the position, or every
                            // scanned child is flagged, before is null.
                            do {
                                before = cl.childs[childIndex];
                                if ((before.ResponsibleObjectCharacteristics & ResponsibleObjectCharacteristics.InvisibleForFileLocating) == 0) {
                                    return cl;
                                }
                                nnIndex = childIndex;
                                childIndex = nnIndex - 1;
                            } while (nnIndex > 0);
                        }
                        before = null;
                        return cl;
                    }
                }
                if (childIndex < cl.childs.Count) {
                    return LocateCode(cl.childs[childIndex], out before);
                }
            }//if
            before = null;
            return cl;
        }


        private bool InLocationFrom(CodeLocation codeLocation)
        {
            return codeLocation.startLocation <= location;
        }


        private bool InLocationTo(CodeLocation codeLocation)
        {
            return (location < codeLocation.endLocation);
        }

        private bool InLocationToIncluding(CodeLocation codeLocation)
        {
			return (location <= codeLocation.endLocation);
        }



        int IComparer<CodeLocation>.Compare(CodeLocation a, CodeLocation b)
        {
            // List.BinarySearch passes the list element first, so a is a child and b is the null
            // search value.
            if (a == null) {
                return 0;
            }
            bool lessThanFrom = InLocationFrom(a);
            if (lessThanFrom && InLocationTo(a)) {
                return 0;
            }
            // A child that starts at or before the position but ends at or before it lies before
            // the position and sorts smaller; a child starting after it sorts larger.
            return (lessThanFrom ? -1 : 1);
        }
    }
}
