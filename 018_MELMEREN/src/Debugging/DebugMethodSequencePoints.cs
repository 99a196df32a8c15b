/*
 * Reads a method's sequence points once from its symbol information into parallel arrays of IL
 * offsets, start and end lines and columns, and source documents. The constructor drops marker
 * entries and compacts the rest in place. FindIPIndex maps an instruction offset back to a
 * sequence point.
 */
using System;
using System.Diagnostics.SymbolStore;

namespace MELMEREN.Debugging
{
	using MELMEREN.SymbolStoreApi;

	public sealed class DebugMethodSequencePoints
	{
		private static readonly uint[] EmptyUIntArray = new uint[0];
		private static readonly DebugDocument[] EmptyDebugDocumentArray = new DebugDocument[0];

		private readonly DebugMethod method;

		private readonly uint count;
		private readonly uint[] offset;
		private readonly uint[] lineNum;
		private readonly uint[] lineNumEnd;
		private readonly uint[] colNum;
		private readonly uint[] colNumEnd;
		private readonly DebugDocument[] doc;

		internal DebugMethodSequencePoints(
			DebugMethod method
			)
		{
			if (method == null) throw new ArgumentNullException("method");
			if (method.IsDisposed) throw new ObjectDisposedException("method");

			this.method = method;

			this.count = this.method.isuMethod.GetSequencePointCount();
			if (this.count == 0)
			{
				this.offset = this.lineNum = this.lineNumEnd = this.colNum = this.colNumEnd =
				DebugMethodSequencePoints.EmptyUIntArray;

				this.doc = EmptyDebugDocumentArray;
			}
			else
			{
				this.offset = new uint[this.count];
				this.lineNum = new uint[this.count];
				this.lineNumEnd = new uint[this.count];
				this.colNum = new uint[this.count];
				this.colNumEnd = new uint[this.count];
				this.doc = new DebugDocument[this.count];

				var isuDocs = new ISymUnmanagedDocument[this.count];
				uint count;
				// The local count receives how many points the reader actually returned, and the
				// loop below uses it rather than the requested size.
				this.method.isuMethod.GetSequencePoints(
					this.count,
					out count,
					this.offset,
					isuDocs,
					this.lineNum,
					this.colNum,
					this.lineNumEnd,
					this.colNumEnd
					);

				var module = this.method.Module;
				var debugger = module.Debugger;

				ISymUnmanagedDocument lastIsuDoc = null;
				DebugDocument lastDebugDoc = null;
				uint iValid = 0;
				for (uint i = 0; i < count; i++)
				{
					// Entries whose start line equals either of these two marker values are
					// dropped and take no slot.
					switch (this.lineNum[i])
					{
					case 0xFEEFED:
					case 0xFEEFEE:
						continue;
					}

					// Compacts in place: a kept entry i moves down to slot iValid, so all arrays
					// stay aligned by index.
					if (i != iValid)
					{
						this.offset[iValid] = this.offset[i];
						this.lineNum[iValid] = this.lineNum[i];
						this.lineNumEnd[iValid] = this.lineNumEnd[i];
						this.colNum[iValid] = this.colNum[i];
						this.colNumEnd[iValid] = this.colNumEnd[i];
					}

					// The document wrapper is looked up only when the COM document differs from
					// the previous entry's, so a run of points in one document costs a single
					// lookup.
					if (isuDocs[i] != lastIsuDoc)
					{
						lastIsuDoc = isuDocs[i];
						lastDebugDoc = module.GetDocument(lastIsuDoc);
					}
					this.doc[iValid] = lastDebugDoc;

					iValid++;
				}
				// The arrays keep their original length; only indices below Count hold valid
				// entries.
				this.count = iValid;
			}
		}


		public DebugMethod Method
		{
			get { return this.method; }
		}
	
		public uint Count
		{
			get { return this.count; }
		}

		public uint[] Offset
		{
			get { return this.offset; }
		}

		public uint[] LineNum
		{
			get { return this.lineNum; }
		}

		public uint[] LineNumEnd
		{
			get { return this.lineNumEnd; }
		}

		public uint[] ColNum
		{
			get { return this.colNum; }
		}

		public uint[] ColNumEnd
		{
			get { return this.colNumEnd; }
		}

		public DebugDocument[] Doc
		{
			get { return this.doc; }
		}


		/// <summary>
		/// Returns the index of the last point whose offset is at most ip, assuming the offsets
		/// ascend. Example: with offsets 0, 5 and 12, ip 7 stops at index 2 and returns 1; an ip
		/// below the first offset returns 0, and one past every offset returns Count - 1.
		/// </summary>
		public uint FindIPIndex(
			uint ip
			)
		{
			return this.method.Module.Debugger.safeDispatcher.Invoke<uint>(delegate
			{
				for (uint i = 0; i < this.count; i++)
				{
					if (ip < this.offset[i])
					{
						return ((i == 0) ? 0 : i - 1);
					}
				}

				return this.count - 1;
			}
			);
		}
	}
}
