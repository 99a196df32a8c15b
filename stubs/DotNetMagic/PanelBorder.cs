// Stand-in for Crownwood DotNetMagic's Controls.PanelBorder (the frame drawn around a status panel).
namespace Crownwood.DotNetMagic.Controls
{
	/// <summary>
	/// The frame drawn around a <see cref="StatusPanel"/>.
	/// </summary>
	public enum PanelBorder
	{
		None,
		Solid
	}
}
