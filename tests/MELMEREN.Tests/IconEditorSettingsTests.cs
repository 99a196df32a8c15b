using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using MELMEREN.Baltie4.Editor;
using MELMEREN.Baltie4.Editor.Glyphs.Data;
using MELMEREN.IDE;
using MELMEREN.IDE.Controls;
using MELMEREN.IDE.DocumentManagement;
using MELMEREN.IDE.Services;
using MELMEREN.Windows.Forms.UICommandManagement;
using MELMEREN.XUtility;
using Xunit;

namespace MELMEREN.Tests
{
	// The icon editor's page of the options: its preview, and its settings reaching the icon
	// editor open in the IDE.
	public class IconEditorSettingsTests
	{
		private static T Find<T>(Control parent, string name) where T : Control
		{
			return (T)parent.Controls.Find(name, true).Single();
		}

		// "Show line numbers" with a zoom: the preview draws the numbers in its left column, paint
		// after paint (each paint makes and frees its zoomed font).
		[Fact]
		public void ThePreviewDrawsLineNumbersUnderAZoom()
		{
			IdeStartTests.RegisterOnce();
			using (Form form = new Form())
			using (BaltieEditorControlSettingsPage page = new BaltieEditorControlSettingsPage())
			{
				form.Size = new Size(600, 500);
				page.Dock = DockStyle.Fill;
				form.Controls.Add(page);
				form.Show();
				Find<CheckBox>(page, "cbShowLineNumbers").Checked = true;
				Find<NumericUpDown>(page, "nudZoom").Value = 150;
				BaltieEditorControl preview = page.Controls.Cast<Control>().SelectMany(c => c.Controls.Cast<Control>()).OfType<BaltieEditorControl>().Single();
				Assert.True(preview.LineNumberToolbar.Visible);
				Assert.Equal(1.5f, preview.Zoom);
				for (int paint = 0; paint < 2; paint++)
				{
					using (Bitmap bitmap = new Bitmap(preview.Width, preview.Height))
					{
						preview.DrawToBitmap(bitmap, new Rectangle(Point.Empty, bitmap.Size));
						int digits = 0;
						for (int x = 0; x < 50; x++)
						{
							for (int y = 0; y < bitmap.Height; y++)
							{
								Color pixel = bitmap.GetPixel(x, y);
								if (pixel.R > 150 && pixel.R == pixel.G && pixel.G == pixel.B && pixel.R < 255)
									digits++;
							}
						}
						Assert.True(digits > 0);
					}
				}
			}
		}

		// The settings committed on the page reach the icon editor of the project opened with
		// the project service (as File > New does): its zoom and its line numbers.
		[Fact]
		public void CommittedSettingsReachTheOpenIconEditor()
		{
			IdeStartTests.RegisterOnce();
			StandardWorkspace main = Program.CreateMainWindow();
			BaltieEditorControlSettings defaults = PersistantBaltieEditorControlSettings.DefaultPersistantSettings;
			float zoom = defaults.Zoom;
			bool lineNumbers = defaults.ShowLineNumbers;
			try
			{
				main.Show();
				IProjectService projects = (IProjectService)XServiceManager.Services[typeof(IProjectService)];
				projects.CreateNewProject();
				IIDEBackground ide = (IIDEBackground)XServiceManager.Services[typeof(IIDEBackground)];
				BaltieEditorControl editor = ide.Documents.Cast<IDocument>().SelectMany(d => d.Editors.Cast<object>()).OfType<BaltieEditorDocumentEditor>().Single().BaltieEditorControl;
				using (BaltieEditorControlSettingsPage page = new BaltieEditorControlSettingsPage())
				{
					Find<NumericUpDown>(page, "nudZoom").Value = 150;
					Find<CheckBox>(page, "cbShowLineNumbers").Checked = !lineNumbers;
					page.OnCommit();
				}
				Assert.Equal(1.5f, editor.Zoom);
				Assert.Equal(!lineNumbers, editor.LineNumberToolbar.Visible);
				((MELMEREN.IDE.Services.Implementations.AbstractProjectServiceAdapter)projects).IsProjectDirty = false;
				projects.CloseProject();
			}
			finally
			{
				defaults.Zoom = zoom;
				defaults.ShowLineNumbers = lineNumbers;
				XServiceManager.Services.RemoveService((IXService)XServiceManager.Services[typeof(IXApplicationService)]);
				XServiceManager.Services.RemoveService((IXService)XServiceManager.Services[typeof(IStatusBarService)]);
				main.Dispose();
			}
		}
	}
}
