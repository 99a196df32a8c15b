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
				}
			}
			finally
			{
				XFileResourceLocator.ProjectFolder = oldFolder;
				Directory.Delete(folder, true);
			}
		}

		[Fact]
		public void ModelKindsPickTheirEditor()
		{
			// The editor's filters name the model kinds: basic models are meshes without frames,
			// group models are scenes.
			Assert.Equal(XModelFilter.SimpleMesh, XModelFilter.BasicModel);
			Assert.Equal(XModelFilter.AnimationMesh, XModelFilter.AnimModel);
			Assert.Equal(XModelFilter.Scene, XModelFilter.GroupModel);
			// Opening a group takes any kind of model but a scene or a mesh: the viewer then
			// checks nothing and lists all.
			Assert.Equal(XModelFilter.None, XModelFilter.AcceptAll ^ (XModelFilter.AcceptModelSprite | XModelFilter.AcceptSceneModel));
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
			form.DialogResult = DialogResult.OK;
			form.Close();
			Assert.Equal(1, deactivated);
			Assert.Same(model, viewer.SelectedModel);

			viewer.ActivateViewer(null, XModelFilter.Mesh);
			form = Application.OpenForms.OfType<XModelViewerForm>().Single();
			form.SelectedModel = model;
			form.DialogResult = DialogResult.Cancel;
			form.Close();
			Assert.Equal(2, deactivated);
			Assert.Null(viewer.SelectedModel);
		}
	}
}
