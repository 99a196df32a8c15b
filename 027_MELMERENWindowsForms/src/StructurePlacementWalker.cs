/*
 * Base walker that keeps a running x,y origin while descending a structure tree, shifting it by
 * each node's child pin offset on entering its children and undoing that on leaving.
 */
using System.Windows.Forms;
using System.Drawing.Drawing2D;

using MELMEREN.XUtility;
using MELMEREN.Tools.Utility;

namespace MELMEREN.Windows.Forms
{
	public abstract class StructurePlacementWalker: StructureWalker
	{
		protected int x;
		protected int y;

		public StructurePlacementWalker(StructureNode node, int x, int y)
			: base(node)
		{
			this.x = x;
			this.y = y;
		}

		protected override void LevelEnter(StructureNode ofNode)
		{
			// Example: at (10,5) with ChildPinX 3 and ChildPinY 4, children see (13,9), and
			// LevelLeave restores (10,5).
			x += ofNode.Placement.ChildPinX;
			y += ofNode.Placement.ChildPinY;
		}

		protected override void LevelLeave(StructureNode ofNode)
		{
			x -= ofNode.Placement.ChildPinX;
			y -= ofNode.Placement.ChildPinY;
		}
	}
}
