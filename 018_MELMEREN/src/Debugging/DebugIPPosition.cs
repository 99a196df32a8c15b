/*
 * Immutable instruction pointer position made of a method, an IL offset and a sequence point
 * index, which can be converted back to a source document position.
 */
namespace MELMEREN.Debugging
{
	/// <summary>Instruction pointer position.</summary>
	public sealed class DebugIPPosition
	{
		private readonly DebugMethod method;
		private readonly uint offset;
		private readonly uint spIndex;

		/// <summary>Null constructor.</summary>
		private DebugIPPosition()
		{}
		
		/// <summary>Position at start of method.</summary>
		public DebugIPPosition(DebugMethod method) : this(method, 0, 0)
		{}
		
		public DebugIPPosition(DebugMethod method, uint offset, uint spIndex)
		{
			this.method = method;
			this.offset = offset;
			this.spIndex = spIndex;
		}

		public object SyncRoot { get { return this; } }

		public DebugMethod Method
		{
			get { return method; }
		}

		public uint Offset
		{
			get { return offset; }
		}

		public uint SPIndex
		{
			get { return spIndex; }
		}

		/// <summary>
		/// Shared sentinel with no method; IsNull is true for any position whose method is null.
		/// </summary>
		public static readonly DebugIPPosition Null = new DebugIPPosition();

		public bool IsNull
		{
			get { return method == null; }
		}

		/// <summary>Converts an instruction pointer position to a
		/// source code position.</summary>
		public DebugDocumentPosition ToDocumentPosition()
		{
			// Returns DebugDocumentPosition.Null without dispatching when there is no method or no
			// sequence point data.
			if (IsNull || method.SequencePoints == null)
				return DebugDocumentPosition.Null;

			// Reads the sequence point tables on the debugger's safeDispatcher and rechecks
			// disposal there. spIndex selects the same entry from each parallel array; for
			// example, index 2 yields Doc[2], LineNum[2], ColNum[2], LineNumEnd[2] and
			// ColNumEnd[2].
			return method.Module.Debugger.safeDispatcher.Invoke<DebugDocumentPosition>(delegate
			{
				if (method.IsDisposed)
					return DebugDocumentPosition.Null;

				DebugMethodSequencePoints sqps = method.SequencePoints;
				return new DebugDocumentPosition(
					sqps.Doc[spIndex],
					sqps.LineNum[spIndex],
					sqps.ColNum[spIndex],
					sqps.LineNumEnd[spIndex],
					sqps.ColNumEnd[spIndex]);
			});
		}
	}
}
