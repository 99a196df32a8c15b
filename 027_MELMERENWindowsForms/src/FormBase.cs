/*
 * Base form that fades to partial opacity while inactive when TransparentMode is on, resolves
 * dialog owners to forms, wires the help button to a help keyword, and reapplies localization. The
 * constructor subscribes to LocalizationManager.CurrentUICultureChanged and Dispose unsubscribes.
 * A culture change runs CallPropagateLocalizationChanged, which notifies owned forms, then child
 * controls, then the form itself through the virtual OnLocalizationChanged. OnLoad makes the first
 * OnLocalizationChanged call, which sets IsLocalizationLoaded. Every handler call is wrapped so
 * that exceptions go to Application.OnThreadException, while thread-abort and interrupt exceptions
 * are rethrown.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using MELMEREN.XUtility;
using MELMEREN.Localization;

namespace MELMEREN.Windows.Forms
{
	public class FormBase : Form, ILocalizationChangedSlot
	{
		/// <summary>
		/// Opacity applied while TransparentMode is on and the form is not active.
		/// </summary>
		public static readonly double DefaultTransparentModeOpacity = 0.5;

		private bool transparentMode;
		/// <summary>
		/// True while the form is active. It overrides TransparentMode so an active form is always
		/// fully opaque.
		/// </summary>
		private bool supressTransparentMode;

		/// <summary>
		/// Sets Text from any thread. A disposed control is silently skipped, and a null control
		/// throws.
		/// </summary>
		public static void SetTextAsync(Control control, string value)
		{
			if (control == null)
				throw new ArgumentNullException("control");
			if (control.IsDisposed)
				return;

			// Off the UI thread, the call re-enters this method on the control's thread through
			// Invoke, which waits until the text has been set.
			if (control.InvokeRequired)
				control.Invoke(
					new SetTextAsyncDelegate(SetTextAsync),
					new object[] { control, value });
			else
				control.Text = value;
		}

		public void GenerateMainMenuMnemonic()
		{
			if (Menu != null)
				MnemonicGenerator.GenerateMnemonic(Menu);
		}

		/// <summary>
		/// When the owner passed in is a child control, its containing form becomes the owner, so
		/// the dialog is parented to a form and not to the control.
		/// </summary>
		public DialogResult ShowDialog(IWin32Window window)
		{
			Control c = window as Control;
			if (c != null)
			{
				Form form = c.FindForm();
				if (form != null)
					window = form;
			}

			return base.ShowDialog(window);
		}

		[Category("Appearance")]
		[DefaultValue(false)]
		public bool TransparentMode
		{
			get
			{
				return transparentMode;
			}
			set
			{
				if (transparentMode != value)
				{
					transparentMode = value;
					OnTransparentModeChanged(EventArgs.Empty);
				}
			}
		}

		protected bool SupressTransparentMode
		{
			get
			{
				return supressTransparentMode;
			}
			set
			{
				if (supressTransparentMode != value)
				{
					supressTransparentMode = value;
					OnTransparentModeChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Opacity is 0.5 only when TransparentMode is true and the form is not active. In every
		/// other case it is 1.0. For example, when a transparent-mode form loses activation, the
		/// suppression flag becomes false and opacity drops to 0.5.
		/// </summary>
		protected virtual void OnTransparentModeChanged(EventArgs e)
		{
			if (!supressTransparentMode && transparentMode)
				Opacity = DefaultTransparentModeOpacity;
			else
				Opacity = 1.0d;
		}

		/// <summary>
		/// Losing activation lifts suppression, so a form in transparent mode fades.
		/// </summary>
		protected override void OnDeactivate(EventArgs e)
		{
			base.OnDeactivate(e);
			SupressTransparentMode = false;
		}

		/// <summary>
		/// Gaining activation suppresses transparency, so the form becomes fully opaque.
		/// </summary>
		protected override void OnActivated(EventArgs e)
		{
			base.OnActivated(e);
			SupressTransparentMode = true;
		}

		protected override void OnClosed(EventArgs e)
		{
			// The owner is activated before the base close logic runs, so focus returns to the
			// owning form.
			Form owner = Owner;
			if (owner != null)
				owner.Activate();

			base.OnClosed(e);
		}

		[Category("Behavior")]
		[DefaultValue(true)]
		protected bool GenerateTabOrder
		{
			get
			{
				return generateTabOrder;
			}
			set
			{
				generateTabOrder = value;
			}
		}

		public virtual string HelpKeyword
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// Marking the event handled before calling the base lets a non-empty HelpKeyword take over
		/// F1 and the help button. A null or empty keyword leaves the default handling in place.
		/// </summary>
		protected override void OnHelpRequested(HelpEventArgs hevent)
		{
			if (!hevent.Handled &&
				HelpKeyword != null && 
				HelpKeyword.Length != 0)
			{
				hevent.Handled = true;
				ApplicationManager.ShowHelp(HelpKeyword);
			}
			base.OnHelpRequested(hevent);
		}

		private bool generateTabOrder = true;

		public FormBase()
		{
			// This is a static event, so the subscription keeps the form reachable until Dispose
			// removes it.
			LocalizationManager.CurrentUICultureChanged += new System.EventHandler(LocalizationManager_CurrentUICultureChanged);
		}

		private void LocalizationManager_CurrentUICultureChanged(object sender, System.EventArgs e)
		{
			CallPropagateLocalizationChanged(e);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && !this.IsDisposed)
			{
				// A new delegate with the same target and method compares equal, so this removes
				// the handler added in the constructor.
				LocalizationManager.CurrentUICultureChanged -= new System.EventHandler(LocalizationManager_CurrentUICultureChanged);
			}

			base.Dispose(disposing);
		}

		private bool isLocalizationLoaded;

		protected bool IsLocalizationLoaded
		{
			get
			{
				return isLocalizationLoaded;
			}
		}

		/// <summary>
		/// Localization runs before base.OnLoad, so Load handlers see localized text. Tab order is
		/// generated afterwards, so it also covers controls added by those handlers. Both steps are
		/// skipped in the designer.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			if (!this.DesignMode)
			{
				OnLocalizationChanged(EventArgs.Empty);
			}

			HelpButton = HelpKeyword != null && HelpKeyword.Length != 0;
			base.OnLoad(e);
			if (!this.DesignMode && generateTabOrder)
				(new TabOrderManager(this)).SetTabOrder(DefaultTabScheme);
		}

		[Browsable(false)]
		protected virtual TabOrderManager.TabScheme DefaultTabScheme
		{
			get
			{
				return TabOrderManager.TabScheme.AcrossFirst;
			}
		}

		/// <summary>
		/// Entry point used when this form is reached as an ILocalizationChangedSlot. A failing
		/// override is reported and not thrown to the caller.
		/// </summary>
		void ILocalizationChangedSlot.OnLocalizationChanged(EventArgs e)
		{
			try
			{
				OnLocalizationChanged(e);
			}
			catch (System.Threading.ThreadAbortException)
			{
				throw;
			}
			catch (System.Threading.ThreadInterruptedException)
			{
				throw;
			}
			catch (XThreadAbortException)
			{
				throw;
			}
			catch (Exception exception)
			{
				Application.OnThreadException(exception);
			}
		}

		/// <summary>
		/// Order: owned forms, then child controls, then this form. An exception in one target is
		/// reported, and propagation to the rest still runs.
		/// </summary>
		protected void CallPropagateLocalizationChanged(EventArgs e)
		{
			PropagateLocalizationChangedForOwnedForms(this, e);
			PropagateLocalizationChangedForControls(this, e);
			try
			{
				OnLocalizationChanged(e);
			}
			catch (System.Threading.ThreadAbortException)
			{
				throw;
			}
			catch (System.Threading.ThreadInterruptedException)
			{
				throw;
			}
			catch (XThreadAbortException)
			{
				throw;
			}
			catch (Exception exception)
			{
				Application.OnThreadException(exception);
			}
		}

		private void PropagateLocalizationChangedForControls(Control control, EventArgs e)
		{
			// Depth-first, so a control's descendants are notified before the control itself.
			foreach (Control c in control.Controls)
			{
				PropagateLocalizationChangedForControls(c, e);
				if (c is ILocalizationChangedSlot)
				{
					try
					{
						((ILocalizationChangedSlot)c).OnLocalizationChanged(e);
					}
					catch (System.Threading.ThreadAbortException)
					{
						throw;
					}
					catch (System.Threading.ThreadInterruptedException)
					{
						throw;
					}
					catch (XThreadAbortException)
					{
						throw;
					}
					catch (Exception exception)
					{
						Application.OnThreadException(exception);
					}
				}
			}
		}

		private void PropagateLocalizationChangedForOwnedForms(Form form, EventArgs e)
		{
			if (form == null)
				return;

			foreach (Form c in form.OwnedForms)
			{
				// An owned FormBase is skipped together with its own owned forms and controls,
				// because it subscribes to the culture event itself and would otherwise be
				// notified twice.
				if (c is FormBase) continue;

				if (c is ILocalizationChangedSlot)
				{
					try
					{
						((ILocalizationChangedSlot)c).OnLocalizationChanged(e);
					}
					catch (System.Threading.ThreadAbortException)
					{
						throw;
					}
					catch (System.Threading.ThreadInterruptedException)
					{
						throw;
					}
					catch (XThreadAbortException)
					{
						throw;
					}
					catch (Exception exception)
					{
						Application.OnThreadException(exception);
					}
				}

				// Only owned forms that are not FormBase reach this point, so their owned forms
				// and controls are handled here on their behalf.
				PropagateLocalizationChangedForOwnedForms(c, e);
				PropagateLocalizationChangedForControls(c, e);
			}
		}

		public event EventHandler LocalizationChanged;

		protected virtual void OnLocalizationChanged(EventArgs e)
		{
			// Set on the first call, which OnLoad makes, so derived code can tell whether the
			// initial localization has run.
			isLocalizationLoaded = true;
			if (LocalizationChanged != null)
				LocalizationChanged(this, e);
		}

		private void DistributeOnLocalizationChanged(
			Control.ControlCollection ctlColl, EventArgs e)
		{
			for (int i = 0, count = ctlColl.Count; i < count; ++i)
			{
				Control ctl = ctlColl[i];

				try
				{
					ControlBase ctlBase = ctl as ControlBase;
					if (ctlBase != null)
						ctlBase.OnLocalizationChanged(e);
				}
				catch (System.Threading.ThreadAbortException)
				{
					throw;
				}
				catch (System.Threading.ThreadInterruptedException)
				{
					throw;
				}
				catch (XThreadAbortException)
				{
					throw;
				}
				catch (Exception exception)
				{
					Application.OnThreadException(exception);
				}

				DistributeOnLocalizationChanged(ctl.Controls, e);
			}
		}

		private delegate void SetTextAsyncDelegate(Control control, string value);
	}
}
