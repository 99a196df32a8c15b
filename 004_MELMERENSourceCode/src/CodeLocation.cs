/*
 * Builds a tree of source regions in which each node ties a responsible object to a start and end
 * position in a file and to the indentation removed from its later lines. A node given a parent
 * appends itself to that parent's child list, which FileLocater binary-searches and the searchers
 * walk. If the responsible object is an IExtendedResponsibleObject, the node unwraps it and
 * exposes its origin and characteristics. The origin anchors the conversions between file
 * positions and positions local to the object.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace MELMEREN.SourceCode 
{
	public class CodeLocation 
	{
        /// <summary>
        /// Held as passed, possibly an IExtendedResponsibleObject wrapper; the three properties
        /// below unwrap it.
        /// </summary>
        private readonly object responsibleObject;
        public readonly CodeLocation ParentResponsible;
        internal Location startLocation;
        internal Location endLocation;
        /// <summary>
        /// Null until the first child is added, so Childs also returns null for a leaf. FileLocater
        /// binary-searches this list by position, so children must be constructed in file order and
        /// must not overlap.
        /// </summary>
        internal List<CodeLocation> childs;
        private int indentChars;

	    public CodeLocation(IExtendedResponsibleObject responsibleObject,  
            CodeLocation parentResponsible, int indentChars) 
            : this((object)responsibleObject, parentResponsible, indentChars)
        {}

        public CodeLocation(object responsibleObject, CodeLocation parentResponsible, 
            int indentChars) 
		{
            this.indentChars = indentChars;
            ParentResponsible = parentResponsible;
            // StartLocation and EndLocation are not set here and must be assigned after
            // construction.
            if (parentResponsible != null) {
                if (parentResponsible.childs == null) {
                    parentResponsible.childs = new List<CodeLocation>(4);
                }
                parentResponsible.childs.Add(this);
            }
            this.responsibleObject = responsibleObject;
		}


        public object ResponsibleObject 
        { 
            get 
            {
                IExtendedResponsibleObject xro = responsibleObject as IExtendedResponsibleObject;
                return (xro != null ? xro.Object : responsibleObject);
            }
        }
        /// <summary>
        /// Without a wrapper the origin is Location.Zero, so a start-line column becomes just its
        /// offset from StartLocation.Column.
        /// </summary>
        public Location ResponsibleObjectOrigin
        { 
            get 
            {
                IExtendedResponsibleObject xro = responsibleObject as IExtendedResponsibleObject;
                return (xro != null ? xro.Origin : Location.Zero);
            }
        }
        public ResponsibleObjectCharacteristics ResponsibleObjectCharacteristics
        { 
            get 
            {
                IExtendedResponsibleObject xro = responsibleObject as IExtendedResponsibleObject;
                return (xro != null ? xro.Characteristics : ResponsibleObjectCharacteristics.None);
            }
        }


        public Location StartLocation 
        { 
            get 
            {
                return startLocation;
            }
            set 
            {
                startLocation = value;
            }
        }
        public IList Childs
        { 
            get 
            {
                return childs;
            }
        }

        public Location EndLocation 
        {
            get
            {
                return endLocation;
            }
            set 
            {
                endLocation = value;
            }
        }

        public int Indentation
        {
            get
            {
                return indentChars;
            }
        }


        /// <summary>
        /// Converts the column assuming in line the local start column
        /// </summary>
        public int ColumnToLocal(int line, int fromColumn)
        {
            return ColumnToLocal(line, fromColumn, ResponsibleObjectOrigin);
        }

        /// <summary>
        /// Converts the column to the value in file considering in line the local start column
        /// </summary>
        public int ColumnToFile(int line, int fromColumn)
        {
            return ColumnToFile(line, fromColumn, ResponsibleObjectOrigin);
        }

        /// <summary>
        /// Converts a line/column in file to local line/column
        /// </summary>
        public Location ToLocal(int line, int fromColumn)
        {
            Location origin = ResponsibleObjectOrigin;
            return new Location(ColumnToLocal(line, fromColumn, origin), line - startLocation.Line + origin.Line);
        }

        /// <summary>
        /// Converts a line/column in local to file line/column
        /// </summary>
        public Location ToFile(int line, int fromColumn)
        {
            Location origin = ResponsibleObjectOrigin;
            return new Location(ColumnToFile(line, fromColumn, origin), startLocation.Line + line - origin.Line);
        }


        /// <summary>
        /// On the start line the column is shifted so that StartLocation.Column maps to
        /// origin.Column; on any other line the indentation plus one is removed. With start column
        /// 10, origin column 1 and indentation 4, file column 15 on the start line gives 6, and
        /// file column 7 on a later line gives 2.
        /// </summary>
        private int ColumnToLocal(int line, int fromColumn, Location origin)
        {
            return (line == startLocation.Line
                ? fromColumn - startLocation.Column + origin.Column
                : fromColumn - indentChars - 1);
        }

        /// <summary>
        /// Inverse of the private ColumnToLocal, keyed by the local line: with the values above,
        /// local column 6 on the origin's line gives 10 + 6 - 1 = 15, and local column 2 on another
        /// line gives 2 + 4 + 1 = 7.
        /// </summary>
        private int ColumnToFile(int line, int fromColumn, Location origin)
        {
            // The origin's line is the local line of the region's first line, as ToLocal gives it.
            return (line != origin.Line
                ? fromColumn + indentChars + 1
                : startLocation.Column + fromColumn - origin.Column);
        }
    }
}
