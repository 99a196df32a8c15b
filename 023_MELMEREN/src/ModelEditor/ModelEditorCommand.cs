/*
 * Provides undoable editor commands for the group model editor: adding or removing a model, and
 * moving, rotating or scaling one. Each command reads its final state from the sprite when it is
 * constructed and takes the starting state as an argument, so it must be built after the edit has
 * already been applied. Perform reapplies the end state for redo, and Reverse restores the start
 * state for undo. Dispose drops the panel and sprite references after the base class has disposed.
 */
using MELMEREN.IDE;
using MELMEREN.XSpace;

namespace MELMEREN.ModelEditor
{
	public class AddRemoveModelCommand : MELMEREN.IDE.CommandManager.Command
	{
		private GroupModelEditorPanel groupMEPanel;
		private XSprite sprite;
		private bool creating;
		private bool isAdd;
		private bool addAsClone;

		public AddRemoveModelCommand(CommandManager manager, 
							GroupModelEditorPanel groupMEPanel,
							XSprite sprite,
							bool isAdd,
							bool addAsClone) : base(manager)
		{
			this.groupMEPanel = groupMEPanel;
			this.sprite = sprite;
			this.isAdd =  isAdd;
			// creating starts true only for an add, which marks the first Perform as the one that
			// creates the model. Perform clears it, so a redo after an undo passes false.
			this.creating = isAdd;
			this.addAsClone = addAsClone;
		}

		//***********************************************
		public override string Name
		{
			get
			{
				// The same localized label is used whether the command adds or removes a model.
				return MELMEREN.Localization.LocalizationManager.GetString("MELMEREN.ModelEditor.GroupModelEditor.miModelAdd");
			}
		}

		//***********************************************
		protected override void Dispose(bool disposing)
		{
			base.Dispose (disposing);

			if (disposing)
			{
				groupMEPanel = null;
				sprite = null;
			}
		}

		//***********************************************
		protected internal override void Perform()
		{
			if (isAdd)
			{
				groupMEPanel.AddModel(sprite, creating, addAsClone);
			}
			else
			{
				groupMEPanel.RemoveModel(sprite);
			}

			// Example: for an add, the first Perform passes creating as true, Reverse then removes
			// the model, and a later Perform passes false.
			creating = false;
		}

		//***********************************************
		protected internal override void Reverse()
		{
			if (isAdd)
			{
				groupMEPanel.RemoveModel(sprite);
			}
			else
			{
				// Undoing a removal re-adds the model. For a remove, creating was false from
				// construction, so the model is not treated as newly created.
				groupMEPanel.AddModel(sprite, creating, addAsClone);
			}
		}

	}

	public class MoveModelCommand : MELMEREN.IDE.CommandManager.Command
	{
		private GroupModelEditorPanel groupMEPanel;
		private XSprite sprite;
		private Microsoft.DirectX.Vector3 startPosition;
		private Microsoft.DirectX.Vector3 endPosition;
		
		public MoveModelCommand(CommandManager manager, 
						GroupModelEditorPanel groupMEPanel,
						XSprite sprite,
						Microsoft.DirectX.Vector3 startPosition) : base(manager)
		{
			this.groupMEPanel = groupMEPanel;
			this.sprite = sprite;
			this.startPosition = startPosition;
			// The end position is read now, so the sprite must already sit at its moved position;
			// startPosition is its position before the move.
			this.endPosition = sprite.Position;
		}

		//***********************************************
		public override string Name
		{
			get
			{
				return MELMEREN.Localization.LocalizationManager.GetString("MELMEREN.ModelEditor.GroupModelEditor.ModeMovement");
			}
		}

		//***********************************************
		protected override void Dispose(bool disposing)
		{
			base.Dispose (disposing);

			if (disposing)
			{
				groupMEPanel = null;
				sprite = null;
			}
		}

		//***********************************************
		protected internal override void Perform()
		{
			sprite.Position = endPosition;
		}

		//***********************************************
		protected internal override void Reverse()
		{
			sprite.Position = startPosition;
		}
	}

	public class RotateModelCommand : MELMEREN.IDE.CommandManager.Command
	{
		private GroupModelEditorPanel groupMEPanel;
		private XSprite sprite;
		private Microsoft.DirectX.Quaternion startWorldOrientation;
		private Microsoft.DirectX.Quaternion endWorldOrientation;
		
		public RotateModelCommand(CommandManager manager, 
						GroupModelEditorPanel groupMEPanel,
						XSprite sprite,
						Microsoft.DirectX.Quaternion startWorldOrientation) : base(manager)
		{
			this.groupMEPanel = groupMEPanel;
			this.sprite = sprite;
			this.startWorldOrientation = startWorldOrientation;
			this.endWorldOrientation = sprite.WorldOrientation;
		}

		//***********************************************
		public override string Name
		{
			get
			{
				return MELMEREN.Localization.LocalizationManager.GetString("MELMEREN.ModelEditor.GroupModelEditor.ModeRotate");
			}
		}

		//***********************************************
		protected override void Dispose(bool disposing)
		{
			base.Dispose (disposing);

			if (disposing)
			{
				groupMEPanel = null;
				sprite = null;
			}
		}

		//***********************************************
		protected internal override void Perform()
		{
			// Zeroing the orientation first gives Rotate a fixed starting point, so redo and undo
			// reach the same result whatever rotation the sprite currently holds.
			sprite.SetOrientation(Microsoft.DirectX.Vector3.Empty);
			sprite.Rotate(endWorldOrientation);
		}

		//***********************************************
		protected internal override void Reverse()
		{
			sprite.SetOrientation(Microsoft.DirectX.Vector3.Empty);
			sprite.Rotate(startWorldOrientation);
		}
	}

	public class ScaleModelCommand : MELMEREN.IDE.CommandManager.Command
	{
		private GroupModelEditorPanel groupMEPanel;
		private XSprite sprite;
		private float startScaleXYZ;
		private float endScaleXYZ;
		
		public ScaleModelCommand(CommandManager manager, 
				GroupModelEditorPanel groupMEPanel,
				XSprite sprite,
				float startScaleXYZ) : base(manager)
		{
			this.groupMEPanel = groupMEPanel;
			this.sprite = sprite;
			this.startScaleXYZ = startScaleXYZ;
			// A single float covers all three axes. As with the other commands, the end value is
			// read from the sprite at construction.
			this.endScaleXYZ = sprite.ScaleXYZ;
		}

		//***********************************************
		public override string Name
		{
			get
			{
				return MELMEREN.Localization.LocalizationManager.GetString("MELMEREN.ModelEditor.GroupModelEditor.ModeScale");
			}
		}

		//***********************************************
		protected override void Dispose(bool disposing)
		{
			base.Dispose (disposing);

			if (disposing)
			{
				groupMEPanel = null;
				sprite = null;
			}
		}

		//***********************************************
		protected internal override void Perform()
		{
			sprite.ScaleXYZ = endScaleXYZ;
		}

		//***********************************************
		protected internal override void Reverse()
		{
			sprite.ScaleXYZ = startScaleXYZ;
		}
	}
}
