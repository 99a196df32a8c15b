/*
 * Three exclusive measuring ranges with implicit values: None 0, Single 1, Tree 2.
 */
using System;

namespace MELMEREN.Windows.Forms
{
	public enum StructureMeasuringRange
	{
		None,
		Single,
		Tree
	}
}
