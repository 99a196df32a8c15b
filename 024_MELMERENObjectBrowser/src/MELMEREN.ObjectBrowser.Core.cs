using System;
using System.Windows.Forms;

using MELMEREN.CodeCompletion;
using MELMEREN.SourceCode.Navigator;
using MELMEREN.Windows.Forms;

namespace MELMEREN.ObjectBrowser {
	/// <summary>
	/// Exposes methods to ensure a singleton object browser instance and
	/// some initialization methods.
	/// </summary>
	public sealed class ObjectBrowser {
		private static ObjectBrowser instance;
		private ObjectBrowserForm obBrowser;

		static ObjectBrowser() {
			ObjectBrowser.instance = new ObjectBrowser();
		}

		/// <summary>
		/// Gets the sole instance of this class.
		/// </summary>
		/// <value>An instance of this class, or null.</value>
		public static ObjectBrowser Instance {
			get { return ObjectBrowser.instance; }
		}

		/// <summary>
		/// Forwards these references to the object browser.
		/// </summary>
		/// <param name="references">A collection of references to be browsed.</param>
		public void AddReferences(SourceCode.IReferenceCollection references) {
			if (null == references)
				throw new ArgumentNullException("references");

			CreateForm();

			// Duplicates are skipped so a unit referenced twice appears once in the browser.
			foreach (ICodeCompletionObject compilationUnit in SourceCode.CodeCompletionUtilities.ToCompilationUnits(references)) {
				if (!this.obBrowser.CompilationUnits.Contains(compilationUnit)) {
					this.obBrowser.CompilationUnits.Add(compilationUnit);
				}
			}
		}

		/// <summary>
		/// Forwards one compilation unit to the object browser.
		/// </summary>
		/// <param name="compilationUnit">The compilation unit to be browsed.</param>
		public static void AddCompilationUnit(ICodeCompletionObject compilationUnit) {
			if (null == compilationUnit)
				throw new ArgumentNullException("compilationUnit");

			// The static constructor always sets the instance, so this guard is only defensive.
			if (ObjectBrowser.instance == null)
				throw new InvalidOperationException("Instance");

			ObjectBrowser.instance.CreateForm();

			if (!ObjectBrowser.instance.obBrowser.CompilationUnits.Contains(compilationUnit)) {
				ObjectBrowser.instance.obBrowser.CompilationUnits.Add(compilationUnit);
			}
		}

		public void NavigateTo(Form owner, string cref) {
			if (null == cref)
				throw new ArgumentNullException("cref");

			this.Show(owner);

			// The resolver searches the cached compilation units, not only those added to this
			// browser.
			CodeCompletion.XmlDoc.XmlCrefResolver resolver =
				new CodeCompletion.XmlDoc.XmlCrefResolver(SourceCode.ReflectedData.RootNamespaceCache.CachedCompilationUnits);
			this.obBrowser.NavigatorControl.FocusItem(resolver.Resolve(cref));
		}

		public void NavigateTo(Form owner, ICodeCompletionObject ccObject) {
			if (null == ccObject)
				throw new ArgumentNullException("ccObject");

			this.Show(owner);
			this.obBrowser.NavigatorControl.FocusItem(ccObject);
		}

		/// <summary>
		/// Creates the form lazily, and again after it has been disposed; returns true only when a
		/// new form was made.
		/// </summary>
		private bool CreateForm() {
			if (null == this.obBrowser || this.obBrowser.IsDisposed) {
				this.obBrowser = new ObjectBrowserForm();
				return true;
			}

			return false;
		}

		/// <summary>
		/// Shows the Object Browser, and create it if necessary.
		/// </summary>
		/// <remarks>
		/// When clicking the X, the form will be hidden instead of closed.
		/// </remarks>
		public void Show(Form owner) {
			if (null == owner)
				throw new ArgumentNullException("owner");

			this.CreateForm();

			// Owner setup, the HideByUser subscription and the activation fix run once per form
			// instance, since a fresh form has no owner.
			if (null == this.obBrowser.Owner) {
				this.obBrowser.Owner = this.obBrowser.Owner = owner;
				// Closing with the X hides the form, so its tree and state survive until Close is
				// called.
				this.obBrowser.HideOnClose = true;
				this.obBrowser.HideByUser += new EventHandler(obBrowser_HideByUser);
				OwnedFormActivationFix.Install(this.obBrowser);
			}

			// Show alone does not restore a minimized window, so the state is reset first.
			if (this.obBrowser.WindowState == FormWindowState.Minimized)
				this.obBrowser.WindowState = FormWindowState.Normal;

			if (!this.obBrowser.Visible)
				this.obBrowser.Show();
			else {
				this.obBrowser.BringToFront();
				this.obBrowser.Activate();
			}
		}

		/// <summary>
		/// Closes (dispose) the Object Browser.
		/// </summary>
		public void Close() {
			if (null != this.obBrowser) {
				// HideOnClose must be cleared before Dispose, or the close would only hide the
				// form.
				this.obBrowser.HideOnClose = false;
				this.obBrowser.Dispose();
				this.obBrowser = null;
			}
		}

		/// <summary>
		/// Throws if the form was never created or was closed, because the field is then null.
		/// </summary>
		public void Hide() {
			this.obBrowser.Hide();
		}

		public void ShowHide(Form owner) {
			if (null == owner)
				throw new ArgumentNullException("owner");

			if (null != this.obBrowser && this.obBrowser.Visible) {
				this.Hide();
				return;
			}

			this.Show(owner);
		}

		/// <summary>
		/// Invoked when the user clicks the X button on the title bar.
		/// </summary>
		private void obBrowser_HideByUser(object sender, EventArgs e) {
		}
	}
}
