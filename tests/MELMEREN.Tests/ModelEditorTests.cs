using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MELMEREN.IDE;
using MELMEREN.ModelEditor;
using MELMEREN.XSpace;
using MELMEREN.XUtility;
using Xunit;

namespace MELMEREN.Tests
{
	// The model editor: it opens on a model in the editor of its kind, its edits undo, and the
	// model viewer it picks models in hands on only a model picked.
	public class ModelEditorTests
	{
		static T Panel<T>(ModelEditorForm form) where T : Control
		{
			TabControl tabs = form.Controls.OfType<TabControl>().Single();
			return tabs.TabPages.Cast<TabPage>().Select(p => p.Controls[0]).OfType<T>().Single();
		}

		[Fact]
		public void EditorOpensOnAGroupModelAndAnAddedModelIsUndone()
		{
			// The editor takes its icons and its demo notice from the IDE's services.
			IdeStartTests.RegisterOnce();
			string folder = Path.Combine(Path.GetTempPath(), "model-editor-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			string oldFolder = XFileResourceLocator.ProjectFolder;
			try
			{
				new XScene().Save(Path.Combine(folder, "Group.sgpg"));
				XFileResourceLocator.ProjectFolder = folder;
				XModel group = XModel.Get("Group.sgpg");

				using (ModelEditorForm form = new ModelEditorForm())
				{
					form.Show();
					Application.DoEvents();
					form.SelectedModel = group;
					// A group model goes to the group editor, whose tab comes up.
					Assert.Equal(1, form.TabControlSelectedIndex);
					Assert.Same(group, form.SelectedModel);
					Assert.EndsWith(" - " + Path.Combine(folder, "Group.sgpg"), form.Text);

					GroupModelEditorPanel panel = Panel<GroupModelEditorPanel>(form);
					XSprite added = XModel.GetModels(XModelFilter.Mesh).First(m => m != null).CreateSprite();
					CommandManager manager = new CommandManager();
					new AddRemoveModelCommand(manager, panel, added, true, false).Execute();
					XSprite root = added.Parent;
					Assert.NotNull(root);
					// An edit marks the model changed in the title.
					Assert.EndsWith("*", form.Text);

					Assert.True(manager.Undo());
					Assert.Null(added.Parent);
					Assert.True(manager.Redo());
					Assert.Same(root, added.Parent);

					// Delete answered No keeps the model in the editor and its file on disk.
					using (Timer timer = new Timer())
					{
						timer.Interval = 50;
						timer.Tick += delegate
						{
							Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.GetType().Name == "MessageBoxForm");
							if (box == null)
								return;
							timer.Stop();
							box.Controls.OfType<Button>().Single(b => b.Text.Replace("&", "") == "No").PerformClick();
						};
						timer.Start();
						typeof(GroupModelEditorPanel).GetMethod("DeleteModel", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(panel, null);
					}
					Assert.Same(group, form.SelectedModel);
					Assert.True(File.Exists(Path.Combine(folder, "Group.sgpg")));
				}
			}
			finally
			{
				XFileResourceLocator.ProjectFolder = oldFolder;
				Directory.Delete(folder, true);
			}
		}

		const string Triangle = "  3;\n  -0.5;0.0;0.0;,\n  0.5;0.0;0.0;,\n  0.0;1.0;0.0;;\n  1;\n  3;0,1,2;;\n";

		[Fact]
		public void MeshModelOpensInTheEditorOfItsKind()
		{
			IdeStartTests.RegisterOnce();
			string folder = Path.Combine(Path.GetTempPath(), "model-editor-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			string oldFolder = XFileResourceLocator.ProjectFolder;
			try
			{
				// A bare mesh is a basic model; a frame tree with an animation is an animated one.
				File.WriteAllText(Path.Combine(folder, "Plain.sgpm"), "xof 0303txt 0032\nMesh Plain {\n" + Triangle + "}\n");
				File.WriteAllText(Path.Combine(folder, "Framed.sgpm"), "xof 0303txt 0032\nFrame Body {\n Frame Arm {\n  Mesh ArmMesh {\n" + Triangle + "  }\n }\n}\nFrame Leg {\n Mesh LegMesh {\n" + Triangle + " }\n}\n" +
					"AnimationSet Wave {\n Animation {\n  { Arm }\n  AnimationKey {\n   2;\n   2;\n   0;3;0.0,0.0,0.0;;,\n   4800;3;0.0,1.0,0.0;;;\n  }\n }\n}\n");
				File.WriteAllText(Path.Combine(folder, "Still.sgpm"), "xof 0303txt 0032\nFrame Body {\n Mesh BodyMesh {\n" + Triangle + " }\n}\nFrame Leg {\n Mesh LegMesh {\n" + Triangle + " }\n}\n");
				XFileResourceLocator.ProjectFolder = folder;

				using (ModelEditorForm form = new ModelEditorForm())
				{
					form.SelectedModel = XModel.Get("Plain.sgpm");
					Assert.Equal(0, form.TabControlSelectedIndex);
					Assert.Equal("Faces: 1", form.StatusBarPanelFacesText);
					Assert.Equal("Vertices: 3", form.StatusBarPanelVerticesText);

					form.SelectedModel = XModel.Get("Framed.sgpm");
					Assert.Equal(2, form.TabControlSelectedIndex);
					// The animated model's bones are listed under the model's file name.
					TreeView bones = Controls(Panel<AnimModelEditorPanel>(form)).OfType<TreeView>().Single();
					Assert.Equal("Framed.sgpm", bones.Nodes[0].Text);
					Assert.NotEmpty(bones.Nodes[0].Nodes);

					// A frame tree without animations is an animated model too, with no animation to show.
					form.SelectedModel = XModel.Get("Still.sgpm");
					Assert.Equal(2, form.TabControlSelectedIndex);
					Assert.Equal("Still.sgpm", bones.Nodes[0].Text);
				}
			}
			finally
			{
				XFileResourceLocator.ProjectFolder = oldFolder;
				Directory.Delete(folder, true);
			}
		}

		static System.Collections.Generic.IEnumerable<Control> Controls(Control parent)
		{
			foreach (Control child in parent.Controls)
			{
				yield return child;
				foreach (Control grandChild in Controls(child))
					yield return grandChild;
			}
		}

		[Fact]
		public void ShowOpensTheEditorOnTheModelWhileViewersCloseOnEdit()
		{
			IdeStartTests.RegisterOnce();
			XModel model = XModel.GetModels(XModelFilter.BasicModel).First(m => m != null);
			XModel shown = null;
			bool closeOnEditWhileOpen = false;
			XModelViewerForm.CloseOnEdit = false;
			using (Timer timer = new Timer())
			{
				// The editor is a dialog: it is looked at and closed from the message loop.
				timer.Interval = 50;
				timer.Tick += delegate
				{
					ModelEditorForm open = Application.OpenForms.OfType<ModelEditorForm>().FirstOrDefault(f => f.Visible);
					if (open == null)
						return;
					timer.Stop();
					shown = open.SelectedModel;
					closeOnEditWhileOpen = XModelViewerForm.CloseOnEdit;
					open.Close();
				};
				timer.Start();
				ModelEditorApp.Show(null, model);
			}
			ModelEditorApp.Dispose();
			Assert.Same(model, shown);
			Assert.True(closeOnEditWhileOpen);
			Assert.False(XModelViewerForm.CloseOnEdit);
		}

		[Fact]
		public void ViewerHandsOnOnlyAModelPickedWithOK()
		{
			XModel model = XModel.GetModels(XModelFilter.Mesh).First(m => m != null);
			XModelViewer viewer = new XModelViewer();
			int deactivated = 0;
			viewer.ViewerDeactived += delegate { deactivated++; };

			viewer.ActivateViewer(null, XModelFilter.Mesh);
			XModelViewerForm form = Application.OpenForms.OfType<XModelViewerForm>().Single();
			form.SelectedModel = model;
			Assert.Same(model, viewer.SelectedModel);
			// The window is not modal: its buttons close it themselves.
			((Button)form.AcceptButton).PerformClick();
			Assert.Equal(1, deactivated);
			Assert.Same(model, viewer.SelectedModel);

			viewer.ActivateViewer(null, XModelFilter.Mesh);
			form = Application.OpenForms.OfType<XModelViewerForm>().Single();
			form.SelectedModel = model;
			((Button)form.CancelButton).PerformClick();
			Assert.Equal(2, deactivated);
			Assert.Null(viewer.SelectedModel);
		}
	}
}
