#region Imports
using System;
using System.Windows.Forms;

using MELMEREN.XSpace;
#endregion

namespace MELMEREN.ModelEditor
{
	public partial class ModelEditorPanel
	{
		#region Methods
		/// <summary>
		/// Puts <paramref name="model"/> into the panel in place of the edited model: the old
		/// one is taken out of the world, a new sprite of the model is shown and becomes the
		/// selected one, and the panel's controls are set for it.
		/// </summary>
		private void LoadModel(XModel model)
		{
			if (model == null)
				throw new ArgumentNullException("value");

			this.Cursor = Cursors.WaitCursor;
			try
			{
				ResetEnvironment();

				EditedModel = model;
				ModelSprite = SelectedSprite = AimedSprite = model.CreateSprite();
				// A group model is edited as a scene whose root holds the group's models; the
				// sprite is a clone, so the model's own cached scene stays as it was.
				EditedScene = model.IsKindOf(XModelFilter.GroupModel) ? new XScene(ModelSprite) : null;
				// The full path: saving writes there and the title shows it.
				ModelFileName = model.Resource.FullName;
				IsAnimated = ModelSprite is XAnimationMeshSprite;
				PanelWorld.Add(ModelSprite);

				SetEnvironment();
			}
			finally
			{
				this.Cursor = Cursors.Arrow;
			}
		}
		#endregion//Methods
	}
}
