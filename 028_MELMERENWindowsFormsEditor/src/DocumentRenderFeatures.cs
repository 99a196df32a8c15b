using System;

namespace MELMEREN.Windows.Forms.Editor {
	/// <summary>
	/// テキストエディタの内容の表示方法使われる機能を定義します。
	/// </summary>
	[Flags]
	public enum DocumentRenderFeatures {
		/// <summary>
		/// なし。
		/// </summary>
		None = 0,

		/// <summary>
		/// 強調表示を使用します。
		/// </summary>
		Highlighting = 1,

		/// <summary>
		/// 特殊効果表示を使用します。
		/// </summary>
		VisualEffects = 2,

		/// <summary>
		/// 折りたたみ表示を使用します。
		/// </summary>
		Foldings = 4,

		/// <summary>
		/// すべて。
		/// </summary>
		All = Highlighting | VisualEffects | Foldings,
		/// <summary>
		/// Features another version names (raster text, width of the longest line); this renderer draws without them.
		/// </summary>
		DoRaster = 8,
		MaxWidth = 16,
	}

}
