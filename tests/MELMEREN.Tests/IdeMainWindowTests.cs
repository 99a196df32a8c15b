using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using MELMEREN.IDE;
using MELMEREN.IDE.Controls;
using MELMEREN.IDE.Services;
using MELMEREN.XUtility;
using Xunit;

namespace MELMEREN.Tests
{
	// The IDE's main window as its start makes it: the toolbar and the options pages.
	public class IdeMainWindowTests
	{
		// Each shown toolbar button has its place, and a click there runs its command; a button
		// whose command is disabled (Build.Start with no solution) is disabled too.
		[Fact]
		public void ToolbarButtonsAreLaidOutAndRunTheirCommands()
		{
			IdeStartTests.RegisterOnce();
			StandardWorkspace main = Program.CreateMainWindow();
			try
			{
				Assert.NotEqual(IntPtr.Zero, main.Handle);
				ToolBarButton[] buttons = main.ToolBar.Buttons.Cast<ToolBarButton>().Where(b => b.Visible).ToArray();
				Assert.NotEmpty(buttons);
				Assert.All(buttons, b => Assert.False(b.Rectangle.Width == 0 || b.Rectangle.Height == 0, b.Text));
				Assert.False(main.ToolBar.Buttons[10].Enabled);

				// The last button is View.Fullscreen.
				Rectangle r = main.ToolBar.Buttons[main.ToolBar.Buttons.Count - 1].Rectangle;
				MouseEventArgs at = new MouseEventArgs(MouseButtons.Left, 1, r.X + r.Width / 2, r.Y + r.Height / 2, 0);
				typeof(Control).GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(main.ToolBar, new object[] { at });
				typeof(Control).GetMethod("OnMouseUp", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(main.ToolBar, new object[] { at });
				Assert.True(main.IsFullScreen);
			}
			finally
			{
				XServiceManager.Services.RemoveService((IXService)XServiceManager.Services[typeof(IXApplicationService)]);
				XServiceManager.Services.RemoveService((IXService)XServiceManager.Services[typeof(IStatusBarService)]);
				main.Dispose();
			}
		}

		// View > Options shows the editors' pages before any editor is made.
		[Fact]
		public void OptionsHoldTheEditorsPagesFromTheStart()
		{
			IdeStartTests.RegisterOnce();
			Type[] pages = SettingsPageGroups.EnvironmentSettingsPageGroup.Cast<SettingsPageControl>().Select(p => p.SettingsPageCollection.GetPageType(0)).ToArray();
			Assert.Contains(typeof(TextEditorSettingsPage), pages);
			Assert.Contains(typeof(MELMEREN.Baltie4.Editor.Glyphs.Data.BaltieEditorControlSettingsPage), pages);
		}
	}
}
