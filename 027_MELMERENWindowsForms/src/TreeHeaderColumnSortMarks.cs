/*
 * Serializable sort marks: Non is zero, while Up and Down are distinct single bits.
 */
using System;
using MELMEREN.Windows.Forms.TreeManagement;

namespace MELMEREN.Windows.Forms
{
	[Serializable]
	public enum TreeHeaderColumnSortMarks
	{
		Non = 0x0000,
		Up = 0x0400,
		Down = 0x0200
	}
}
