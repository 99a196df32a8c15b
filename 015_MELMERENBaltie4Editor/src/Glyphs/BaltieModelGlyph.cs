using System;
using MELMEREN.Baltie4.IconCode;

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
		/// Takes the model chosen for the command.
		/// </summary>
		protected virtual void SetModel(string modelName)
		{
			firstTime = false;
			ModelName = modelName;
			RemeasureGlyph();
		}
	}
}
