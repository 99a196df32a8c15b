/*
 * Write-only item contract a menu builder fills in: display properties can only be set, while
 * IsSeparator can also be read back.
 */
namespace MELMEREN.Windows.Forms.MenuManagement
{
	public interface IBuilderItem
	{
		string Text { set; }
		string Icon { set; }
		bool Enabled { set; }
		bool Checked { set; }
		bool Visible { set; }
		System.Windows.Forms.Shortcut Shortcut { set; }
		string VisualStyle { set; }
		bool IsSeparator { get; set; }
		
		void SetSubmenu(MenuTemplate template);
		void SetHandler(System.Windows.Forms.MethodInvoker handler);
	}
}
