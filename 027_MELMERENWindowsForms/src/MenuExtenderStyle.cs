/*
 * Three named menu extender styles; Default comes first and so has the value zero.
 */
namespace MELMEREN.Windows.Forms {
  public enum MenuExtenderStyle {
		Default,
		Original,
		MELMERENStudio
	}
}
