/*
 * Keeps one set of editor options and pushes them to every registered BaltieEditorControl. Each
 * property setter checks the read-only flag, stores the value and calls CommitChanges, which
 * rewrites all registered editors and then raises Changed. The commiting counter suppresses those
 * commits, so batch operations such as ResetDefaults, LoadSettings and CopyTo end with a single
 * commit. Loading is lazy: AddEditor, UpdateEditorSettings(control) and CopyTo call LoadSettings
 * first if it has not run yet.
 */
using System;

using MELMEREN.Baltie4.IconCode;
using MELMEREN.IDE.Services;

namespace MELMEREN.Baltie4.Editor.Glyphs.Data
{
	public class BaltieEditorControlSettings
	{
		private static IFontsAndColorsService fontsAndColorsService;

		static BaltieEditorControlSettings()
		{
		}

		/// <summary>
		/// A control already in the list is ignored, so adding it twice neither duplicates it nor
		/// reapplies settings. Only the new control is committed; other editors and Changed
		/// listeners are not touched.
		/// </summary>
		public void AddEditor(BaltieEditorControl baltieEditorControl)
		{
			if(baltieEditorControl == null)
				throw new ArgumentNullException("baltieEditorControl");
			if(!loaded)
				LoadSettings();

			if(!arrayList.Contains(baltieEditorControl))
			{
				arrayList.Add(baltieEditorControl);
				CommitEditor(baltieEditorControl);
			}
		}

		/// <summary>
		/// Removal applies no settings and raises no event; the control simply stops receiving
		/// later commits.
		/// </summary>
		public void RemoveEditor(BaltieEditorControl baltieEditorControl)
		{
			if(baltieEditorControl == null)
				throw new ArgumentNullException("baltieEditorControl");
			arrayList.Remove(baltieEditorControl);
		}

		public bool IsReadOnly
		{
			get
			{
				return readOnly;
			}
		}

		/// <summary>
		/// Does nothing while any batch operation holds commiting above zero. Otherwise every
		/// registered editor is rewritten before OnCommited and then Changed, so listeners see
		/// editors already updated.
		/// </summary>
		private void CommitChanges()
		{
			if(commiting != 0)
				return;

			foreach(BaltieEditorControl control in arrayList)
				CommitEditor(control);

			OnCommited();
			if(baltieSettingsCommitted != null)
				baltieSettingsCommitted(this, EventArgs.Empty);
		}

		protected virtual void OnCommited()
		{
		}

		/// <summary>
		/// Copies each option onto the control inside a Begin/End update pair. StickCommands is
		/// written to a static on AbstractIconCodeUpdater, so that value is global, not per editor,
		/// and the last commit wins.
		/// </summary>
		protected virtual void CommitEditor(BaltieEditorControl baltieEditorControl)
		{
			if(baltieEditorControl == null)
				throw new ArgumentNullException("baltieEditorControl");

			baltieEditorControl.BeginMassiveUpdate();
			baltieEditorControl.ParenthesisesColoring = ParenhesisesColoring;
			baltieEditorControl.DesignerVariables["Behavior.CatchWholeBlock"] = CatchWholeBlock;
			
			baltieEditorControl.LineNumberToolbar.Visible = ShowLineNumbers;
			
			baltieEditorControl.DesignerVariables["Appearance.AlwaysShowCharacterIndicies"] = AlwaysShowCharacterIndicies;
			baltieEditorControl.DesignerVariables["Behavior.EditAfterEditing"] = EditAfterEditing;
			baltieEditorControl.DesignerVariables["Appearance.DoNotUseGraphicCursors"] = DoNotUseGraphicCursors;
			baltieEditorControl.DesignerVariables["Behavior.ShowAdvancedMembers"] = ShowAdvancedMembers;

			baltieEditorControl.Zoom = Zoom;

			baltieEditorControl.DesignerVariables["Appearance.SmallFontsInIdentifiers"] = SmallFontsInIdentifiers;

			AbstractIconCodeUpdater.UpdaterEnabled = StickCommands;
			baltieEditorControl.EndUpdate();
		}

		/// <summary>
		/// Nesting depth of batch updates; CommitChanges only runs when this is zero, so every
		/// increment must be undone in a finally block.
		/// </summary>
		private int commiting;
		/// <summary>
		/// When true, every property setter throws InvalidOperationException; only LoadSettings
		/// lifts it temporarily.
		/// </summary>
		private bool readOnly;
		private bool loaded;
		private bool parenhesisesColoring;
		private bool alwaysShowCharacterIndecies;
		private event EventHandler baltieSettingsCommitted;
		private bool stickCommands;
		private bool catchWholeBlock;
		private bool smallFontsInIdentifiers;
		private bool editAfterEditing;
		private bool showAdvancedMembers;
		private bool doNotUseGraphicCursors;
		private bool showLineNumbers;
		private FastArray<BaltieEditorControl> arrayList = new FastArray<BaltieEditorControl>();
		private float zoom = 1.0f;

		public BaltieEditorControlSettings() : this(false)
		{
		}
		public BaltieEditorControlSettings(bool readOnly)
		{
			this.readOnly = readOnly;
		}

		/// <summary>
		/// Trace when called alone: commiting goes 0 to 1, so the nine setters do not commit; it
		/// returns to 0 and one CommitChanges follows. On a read-only instance the first setter
		/// throws, but finally still restores the counter.
		/// </summary>
		public void ResetDefaults()
		{
			commiting++;
			try
			{
				ParenhesisesColoring = true;
				StickCommands = true;
				CatchWholeBlock = true;
				ShowLineNumbers = false;
				AlwaysShowCharacterIndicies = false;
				EditAfterEditing = true;
				Zoom = 1.0f;
				ShowAdvancedMembers = false;
				SmallFontsInIdentifiers = false;
			}
			finally
			{
				commiting--;
			}
			CommitChanges();
		}

		private void _CheckIsReadOnly()
		{
			if(IsReadOnly)
				throw new InvalidOperationException("Settings is read only.");
		}

		protected virtual void LoadSettingsImpl()
		{
		}

		public void UpdateEditorSettings()
		{
			CommitChanges();
		}

		/// <summary>
		/// Unlike the parameterless overload, this updates only the given control and raises no
		/// Changed event.
		/// </summary>
		public void UpdateEditorSettings(BaltieEditorControl control)
		{
			if(control == null)
				throw new ArgumentNullException("control");
			if(!loaded)
				LoadSettings();
			CommitEditor(control);
		}

		/// <summary>
		/// Marked loaded first, so the calls below cannot trigger LoadSettings again. Trace:
		/// commiting 0 to 1, ResetDefaults 1 to 2 and back to 1, so its own commit is skipped;
		/// LoadSettingsImpl runs; 1 to 0; a single commit follows.
		/// </summary>
		public void LoadSettings()
		{
			loaded = true;
			bool wasReadOnly = readOnly;
			// Read-only is lifted so defaults and LoadSettingsImpl can use the setters; finally
			// restores it even if loading throws.
			readOnly = false;
			commiting++;
			try
			{
				ResetDefaults();
				LoadSettingsImpl();
			}
			finally
			{
				commiting--;
				readOnly = wasReadOnly;
			}
			CommitChanges();
		}

		public bool ParenhesisesColoring
		{
			get
			{
				return this.parenhesisesColoring;
			}
			set
			{
				_CheckIsReadOnly();
				this.parenhesisesColoring = value;
				CommitChanges();
			}
		}

		public bool AlwaysShowCharacterIndicies
		{
			get
			{
				return alwaysShowCharacterIndecies;
			}
			set
			{
				_CheckIsReadOnly();
				this.alwaysShowCharacterIndecies = value;
				CommitChanges();
			}
		}

		/// <summary>
		/// Raised only by a full CommitChanges pass, not by AddEditor or by
		/// UpdateEditorSettings(control).
		/// </summary>
		public event EventHandler Changed
		{
			add
			{
				baltieSettingsCommitted += value;
			}
			remove
			{
				baltieSettingsCommitted -= value;
			}
		}

		public bool StickCommands
		{
			get
			{
				return stickCommands;
			}
			set
			{
				_CheckIsReadOnly();
				stickCommands = value;
				CommitChanges();
			}
		}

		public bool CatchWholeBlock
		{
			get
			{
				return catchWholeBlock;
			}
			set
			{
				_CheckIsReadOnly();
				this.catchWholeBlock = value;
				CommitChanges();
			}
		}

		public bool SmallFontsInIdentifiers
		{
			get
			{
				return smallFontsInIdentifiers;
			}
			set
			{
				_CheckIsReadOnly();
				smallFontsInIdentifiers = value;
				CommitChanges();
			}
		}

		public bool EditAfterEditing
		{
			get
			{
				return editAfterEditing;
			}
			set
			{
				_CheckIsReadOnly();
				editAfterEditing = value;
				CommitChanges();
			}
		}

		public float Zoom
		{
			get
			{
				return zoom;
			}
			set
			{
				_CheckIsReadOnly();
				zoom = value;
				CommitChanges();
			}
		}

		public bool ShowAdvancedMembers
		{
			get
			{
				return showAdvancedMembers;
			}
			set
			{
				_CheckIsReadOnly();
				showAdvancedMembers = value;
				CommitChanges();
			}
		}

		public bool DoNotUseGraphicCursors
		{
			get
			{
				return doNotUseGraphicCursors;
			}
			set
			{
				_CheckIsReadOnly();
				doNotUseGraphicCursors = value;
				CommitChanges();
			}
		}

		public bool ShowLineNumbers
		{
			get
			{
				return showLineNumbers;
			}
			set
			{
				_CheckIsReadOnly();
				showLineNumbers = value;
				CommitChanges();
			}
		}

		/// <summary>
		/// Loads the source first so its values are real rather than unloaded fields.
		/// </summary>
		public void CopyTo(BaltieEditorControlSettings settings)
		{
			if(settings == null)
				throw new ArgumentNullException("settings");
			if(!loaded)
				LoadSettings();
			// Checked before the target loads, so a read-only target throws before any change.
			settings._CheckIsReadOnly();
			if(!settings.loaded)
				settings.LoadSettings();

			// Suppresses the ten per-property commits on the target. The finally below commits
			// once, even if a setter throws partway through.
			settings.commiting++;
			try
			{
				settings.CatchWholeBlock = this.CatchWholeBlock;
				settings.ParenhesisesColoring = this.ParenhesisesColoring;
				settings.ShowLineNumbers = this.ShowLineNumbers;
				settings.AlwaysShowCharacterIndicies = this.AlwaysShowCharacterIndicies;
				settings.StickCommands = this.StickCommands;
				settings.DoNotUseGraphicCursors = this.DoNotUseGraphicCursors;
				settings.EditAfterEditing = this.EditAfterEditing;
				settings.Zoom = this.Zoom;
				settings.SmallFontsInIdentifiers = this.SmallFontsInIdentifiers;
				settings.ShowAdvancedMembers = this.ShowAdvancedMembers;
			}
			finally
			{
				settings.commiting--;
				settings.CommitChanges();
			}
		}
	}
}
