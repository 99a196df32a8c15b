/*
 * Wraps an IAction as a UI command whose caption is a MutableString. The command listens to the
 * caption and to the action's StateChanged, and raises them again as its own CaptionChanged and
 * StateChanged. The Action setter moves the subscription from the old action to the new one and
 * raises StateChanged only when the effective state really differs. Dispose detaches both
 * listeners.
 */
using System;
using System.Windows.Forms;

namespace MELMEREN.Windows.Forms.UICommandManagement
{
	/// <summary>
	/// A UI command whose caption is a mutable (localized) string: it mirrors its action's state,
	/// runs the action and reports when the caption's text changes.
	/// </summary>
	public class LocalizedDefaultUICommand : DisposableObject, IUICommand
	{
		private readonly MutableString caption;
		private readonly string icon;
		private readonly Shortcut shortcut;
		private IAction action;

		public LocalizedDefaultUICommand(MutableString caption, IAction action)
			: this(caption, string.Empty, Shortcut.None, action)
		{
		}

		public LocalizedDefaultUICommand(MutableString caption, string icon, Shortcut shortcut, IAction action)
		{
			if (caption == null)
			{
				throw new ArgumentNullException("caption");
			}
			this.caption = caption;
			this.icon = icon;
			this.shortcut = shortcut;
			this.caption.AddChangeListener(new MutableStringChangeEventHandler(caption_Changed));
			Action = action;
		}

		/// <summary>
		/// Gets or sets the action the command runs; its state becomes the command's state.
		/// </summary>
		public IAction Action
		{
			get
			{
				return action;
			}
			set
			{
				if (value != action)
				{
					// The old state is read before the swap, and a null action counts as None.
					// Going from no action to one whose state is not None raises StateChanged,
					// while swapping between two actions in the same state does not.
					ActionState oldState = State;
					if (action != null)
					{
						// A new delegate can unsubscribe the earlier one because delegate equality
						// compares target and method.
						action.StateChanged -= new EventHandler(action_StateChanged);
					}
					action = value;
					if (action != null)
					{
						action.StateChanged += new EventHandler(action_StateChanged);
					}
					Fire(ActionChanged);
					if (State != oldState)
					{
						Fire(StateChanged);
					}
				}
			}
		}

		public ActionState State
		{
			get
			{
				// Reading the field once into a local keeps a concurrent Action = null between the
				// check and the call from causing a null dereference.
				IAction action = this.action;
				return action == null ? ActionState.None : action.State;
			}
		}

		public void Execute()
		{
			IAction action = this.action;
			if (action != null)
			{
				action.Execute();
			}
		}

		public Shortcut Shortcut
		{
			get { return shortcut; }
		}

		public string Caption
		{
			get { return caption.Value; }
		}

		public string Icon
		{
			get { return icon; }
		}

		public string VisualStyle
		{
			get { return string.Empty; }
		}

		public event EventHandler StateChanged;
		public event EventHandler ActionChanged;
		public event EventHandler ShortcutChanged;
		public event EventHandler CaptionChanged;
		public event EventHandler IconChanged;
		public event EventHandler VisualStyleChanged;

		/// <summary>
		/// Setting Action to null unsubscribes from the action and may raise ActionChanged and
		/// StateChanged during disposal.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				caption.RemoveChangeListener(new MutableStringChangeEventHandler(caption_Changed));
				Action = null;
			}
			base.Dispose(disposing);
		}

		private void Fire(EventHandler handler)
		{
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		private void action_StateChanged(object sender, EventArgs e)
		{
			Fire(StateChanged);
		}

		private void caption_Changed()
		{
			Fire(CaptionChanged);
		}
	}
}
