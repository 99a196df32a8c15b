/*
 * Holds a fixed source span (start and end line and column) in a DebugDocument and turns it into
 * an instruction position in the method whose code covers it. The one- and two-value constructors
 * collapse the span to a single point. A position with no document is the null position, shared as
 * the Null instance. ToIPPosition finds the method, its IL offset and the sequence-point index
 * through the debugger's dispatcher.
 */
using System.Diagnostics;
using MELMEREN.CorDebugApi;
using MELMEREN.SymbolStoreApi;

namespace MELMEREN.Debugging
{
    public sealed class DebugDocumentPosition
    {
        readonly DebugDocument document;
        readonly uint line;
        readonly uint col;
        readonly uint lineEnd;
        readonly uint colEnd;

        /// <summary>
        /// Leaves every field at its default, so document is null and IsNull is true; the Null
        /// instance is built with it.
        /// </summary>
        DebugDocumentPosition()
        {
        }
        public DebugDocumentPosition(DebugDocument document, uint line)
            : this(document, line, 0, line, 0)
        {
        }
        public DebugDocumentPosition(DebugDocument document, uint line, uint col)
            : this(document, line, col, line, col)
        {
        }
        public DebugDocumentPosition(DebugDocument document, uint line, uint col, uint lineEnd, uint colEnd)
        {
            this.document = document;
            this.line = line;
            this.col = col;
            this.lineEnd = lineEnd;
            this.colEnd = colEnd;
        }

        public DebugDocument Document
        {
            get
            {
                return document;
            }
        }
        public uint Line
        {
            get
            {
                return line;
            }
        }
        public uint Column
        {
            get
            {
                return col;
            }
        }
        public uint LineEnd
        {
            get
            {
                return lineEnd;
            }
        }
        public uint ColumnEnd
        {
            get
            {
                return colEnd;
            }
        }
        public bool IsNull
        {
            get
            {
                return document == null;
            }
        }
        public DebugIPPosition ToIPPosition()
        {
            if (IsNull)
                return DebugIPPosition.Null;

            // The lookup runs inside the dispatcher's Invoke and its result is returned. A span
            // that no method covers gives DebugIPPosition.Null.
            return document.Module.Debugger.safeDispatcher.Invoke<DebugIPPosition>(delegate
            {
                DebugMethod method = document.GetMethodFromDocumentPosition(line, col);
                if (method == null)
                    return DebugIPPosition.Null;

                // The offset comes from the method's symbol data for this document, line and
                // column, and the sequence-point index is found for that offset.
                uint ip = method.isuMethod.GetOffset(document.isuDoc, line, col);
                return new DebugIPPosition(method, ip, method.SequencePoints.FindIPIndex(ip));
            });
        }

        public static readonly DebugDocumentPosition Null = new DebugDocumentPosition();
    }
}
