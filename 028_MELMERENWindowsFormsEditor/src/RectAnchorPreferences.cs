using System;
using System.Windows.Forms;

namespace MELMEREN.Windows.Forms.Editor {
	/// <summary>
	/// <see cref="RectAnchor"/> の配置方法を定義します。
	/// </summary>
	[Flags]
	public enum RectAnchorPreferences {
		/// <summary>
		/// 制御領域の下部に合わせます。
		/// </summary>
		Bottom = 0,

		/// <summary>
		/// 制御領域の上部に合わせます。
		/// </summary>
		Top = 2,

		/// <summary>
		/// 制御領域の右部に合わせます。
		/// </summary>
		Right = 1,

		/// <summary>
		/// 制御領域の左部に合わせます。
		/// </summary>
		Left = 3,

		/// <summary>
		/// 制御を垂直方向上/下部に合わせ、水平方向左/右部に合わせます。
		/// また、配置する際、上下ないし左右が状態を反転させることができるようにします。
		/// </summary>
		Toggling = 4,

		/// <summary>
		/// 位置情報を取得するマスク。
		/// </summary>
		PositionMask = Left | Right | Top | Bottom,

		/// <summary>
		/// 追加の配置を水平方向に行うかどうかを示す値。
		/// </summary>
		HorizontalFlag = Right & ~Bottom,
	}
}
