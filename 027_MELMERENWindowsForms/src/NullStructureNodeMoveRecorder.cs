/*
 * Null-object recorder: its single shared instance implements both placement notifications as
 * no-ops.
 */
namespace MELMEREN.Windows.Forms
{
	public sealed class NullStructureNodeMoveRecorder: IStructureNodeMoveRecorder
	{
		public static readonly NullStructureNodeMoveRecorder Instance = new NullStructureNodeMoveRecorder();

		private NullStructureNodeMoveRecorder() {}

		public void PlacementChanging(StructureNode node) {}
		public void PlacementChanged(StructureNode node) {}
	}
}
