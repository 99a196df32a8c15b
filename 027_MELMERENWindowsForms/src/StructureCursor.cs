/*
 * Immutable position in a structure view. It holds either a node or one of that node's link lines,
 * and LinkLinePosition -1 means the node itself.
 */
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using MELMEREN.Tools.Utility;

namespace MELMEREN.Windows.Forms
{
	[DebuggerStepThrough]
	public struct StructureCursor
	{
		/// <summary>
		/// Default value: Node null, LinkLinePosition 0. IsEmpty tests only Node, so this value and
		/// new StructureCursor(null), which stores -1, both count as empty but are not equal.
		/// </summary>
		public static readonly StructureCursor Empty = new StructureCursor();

		public readonly StructureNode Node;

		public readonly int LinkLinePosition;

		public StructureCursor(StructureNode node)
			: this(node, -1)
		{
		}

		public StructureCursor(StructureNode node, int linkLinePosition)
		{
			// Every negative position is normalized to -1, so any negative value means the node.
			if (linkLinePosition < -1)
				linkLinePosition = -1;
			Node = node;
			LinkLinePosition = linkLinePosition;
		}

		public bool IsEmpty
		{
			get
			{
				return Node == null;
			}
		}

		public bool IsNode
		{
			get
			{
				return Node != null && LinkLinePosition < 0;
			}
		}

		public bool IsLinkLine
		{
			get
			{
				return Node != null && LinkLinePosition >= 0;
			}
		}

		public StructureNode SelectedNode
		{
			get
			{
				// A cursor on a link line selects no node.
				if (LinkLinePosition >= 0)
					return null;
				return Node;
			}
		}

		public override int GetHashCode()
		{
			// Hashes only the position. This still agrees with ==, because equal cursors always
			// have the same position.
			return LinkLinePosition.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			if (!(obj is StructureCursor)) return false;
			return this == (StructureCursor)obj;
		}

		[DebuggerStepThrough]
		public static bool operator ==(StructureCursor a, StructureCursor b)
		{
			return a.Node == b.Node && a.LinkLinePosition == b.LinkLinePosition;
		}

		[DebuggerStepThrough]
		public static bool operator !=(StructureCursor a, StructureCursor b)
		{
			return a.Node != b.Node || a.LinkLinePosition != b.LinkLinePosition;
		}
	}
}
