namespace MELMEREN.TextDocument.Editor {
	using System;

	/// <summary>
	/// Combinable flags. None is 0.
	/// </summary>
	[Flags]
	public enum DocumentRendererPainterProperties
	{
		None = 0x00,
		
		ScrollOptimizationDeprecated = 0x01,
		
		/// <summary>
		/// The painter draws through GDI+ (<see cref="System.Drawing.Graphics"/>).
		/// </summary>
		GdiPlus = 0x02
	}
}
