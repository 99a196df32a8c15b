using System.Text;

namespace MELMEREN.Windows.Forms.Editor {
	/// <summary>
	/// <see cref="ParameterListWindow"/> の項目を定義します。
	/// </summary>
	public interface IParameterListWindowItem {
		/// <summary>
		/// 関数のプロトタイプの文字列を <paramref name="output"/> に追記します。追記する文字列は、
		/// <paramref name="parameterIndex"/> 引数で指定するインデックスの引数が強調表示されるように
		/// タグを含むようにします。
		/// </summary>
		void AppendText(StringBuilder output, int parameterIndex);

		/// <summary>
		/// <see cref="ParameterListWindow.DocumentationText"/> プロパティに表示する文字列を、
		/// <paramref name="output"/> に追記します。
		/// </summary>
		void AppendDocumentationText(StringBuilder output, int parameterIndex);
	}
}
