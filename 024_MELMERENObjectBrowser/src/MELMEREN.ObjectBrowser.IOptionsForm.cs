/*
 * Options page contract: change and initialization state, settings import and export.
 */
namespace MELMEREN.ObjectBrowser {
	public interface IOptionsForm {
		bool IsChanged { get; }
		bool IsInitialized { get; }

		void ExportSettings();
		void ImportSettings();
		void Initialize();
	}
}
