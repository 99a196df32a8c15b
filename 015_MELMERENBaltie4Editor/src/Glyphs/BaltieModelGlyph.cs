using System;
using MELMEREN.Baltie4.IconCode;
using MELMEREN.Baltie4.Editor.Glyphs.Data;

namespace MELMEREN.Baltie4.Editor.Glyphs
{
	/// <summary>
	/// Base of the glyphs of character commands that name a model (conjure a model, …).
	/// </summary>
	[Serializable]
	public abstract class BaltieModelGlyph : CharacterGlyph
	{
		/// <summary>
		/// True until the first model name is chosen.
		/// </summary>
		protected bool firstTime = true;

		protected BaltieModelGlyph(BaltieModelCommand command) : base(command)
		{
			firstTime = command.ModelName.Value == null || command.ModelName.Value.Length == 0;
		}

		public BaltieModelCommand BaltieModelCommand
		{
			get { return (BaltieModelCommand)IconCommand; }
		}

		/// <summary>
		/// Gets or sets the name of the model the command uses.
		/// </summary>
		public string ModelName
		{
			get { return BaltieModelCommand.ModelName.Value; }
			set
			{
				if (BaltieModelCommand.ModelName.Value != value)
				{
					BaltieModelCommand.ModelName.Value = value;
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Inserted alone with no model yet (from the palette), the command asks for its model in
		/// place of another editor: the tile viewer in a 2D program, the model chooser in the
		/// others hands it to <see cref="SetModel"/>, with null when none was chosen.
		/// </summary>
		public override void AfterInsertedFromTable(bool focus, bool persistant, Glyph[] glyphs)
		{
			if (firstTime && !BaltieModelCommand.IsExtended.Value && glyphs.Length == 1)
			{
				IModelViewer viewer = IconCommand.CurrentTemplateCategory == "2D" ? Conjure2DTileProvider.Instance : Conjure3DXModelProvider.Instance;
				viewer.Activate(Editor.SimpleDragDropController, new ModelViewerCallback(SetModel), false);
			}
			else
				base.AfterInsertedFromTable(focus, persistant, glyphs);
		}

		/// <summary>
		/// Takes the model chosen for the command; none chosen leaves it without one.
		/// </summary>
		protected virtual void SetModel(string modelName)
		{
			if (modelName == null)
				return;
			firstTime = false;
			ModelName = modelName;
			RemeasureGlyph();
		}
	}
}
