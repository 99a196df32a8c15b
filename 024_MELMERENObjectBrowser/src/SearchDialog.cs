namespace MELMEREN.ObjectBrowser {
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	using CodeCompletion;
	using Documentation;
	using Windows.Forms;
	using XUtility;

	/// <summary>
	/// Provides simple search.
	/// </summary>
	public class Searcher {
		/// <summary>
		/// Callback.
		/// </summary>
		public delegate void FoundCallbackHandler(ICodeCompletionObject ccObject);

		#region Nested structures

		/// <summary>
		/// Search options.
		/// </summary>
		public class Options {

			#region Fields

			private readonly bool matchCase;
			private readonly MatchModes matchMode;

			private readonly FoundCallbackHandler callBack;

			#endregion

			#region Public methods

			/// <summary>
			/// Initializes a new instance of the <c>Options</c> class.
			/// </summary>
			public Options() : this(MatchModes.Substring, false, null) {
			}

			/// <summary>
			/// Initializes a new instance of the <c>Options</c> class.
			/// </summary>
			/// <param name="matchMode">Match mode.</param>
			/// <param name="matchCase">Whether to match case while comparing code completion objects.</param>
			/// <param name="callBack">Callback.</param>
			public Options(MatchModes matchMode, bool matchCase, FoundCallbackHandler callBack) {
				this.matchMode = matchMode;
				this.matchCase = matchCase;
				this.callBack = callBack;
			}

			/// <summary>
			/// Gets whether to match case while comparing code completion objects.
			/// </summary>
			public bool MatchCase {
				get {
					return this.matchCase;
				}
			}

			/// <summary>
			/// Gets match mode.
			/// </summary>
			public MatchModes MatchMode {
				get {
					return this.matchMode;
				}
			}

			/// <summary>
			/// Gets callback.
			/// </summary>
			public FoundCallbackHandler CallBack {
				get {
					return this.callBack;
				}
			}

			#endregion
		}

		/// <summary>
		/// Subject part.
		/// </summary>
		public struct SubjectPart {

			#region Fields

			/// <summary>
			/// Text fragment.
			/// </summary>
			public readonly string Fragment;

			/// <summary>
			/// Number of generic parameters.
			/// </summary>
			public readonly int GenericParameters;

			/// <summary>
			/// Filled in lazily by the first case-insensitive test and then reused.
			/// </summary>
			private string fragmentLowercase;
			#endregion

			#region Internal methods

			/// <summary>
			/// Tests.
			/// </summary>
			internal static bool Test(SubjectPart[] parts, ICodeCompletionObject ccObject, Options options) {
				// Traversing parts in reverse
				for (int i = parts.Length - 1; i >= 0; i--) {

					// Comparing
					if (!parts[i].Test(ccObject, options))
						return false;

					// On the last part
					if (i == 0)
						break;

					// Moving to parent
					ccObject = ccObject.Parent;

					// No parent in inspected code or assembled from another managed languages
					if ((ccObject == null) || (ccObject.Classification == CodeCompletionClassification.Other))
						return false;
				}

				// Seems that we got it
				return true;
			}
			#endregion

			#region Public methods

			/// <summary>
			/// Initializes a new instance of the <c>SubjectPart</c> type.
			/// </summary>
			/// <param name="fragment">Text fragment.</param>
			/// <param name="genericParameters">Number of generic parameters.</param>
			public SubjectPart(string fragment, int genericParameters) {
				if (fragment == null)
					throw new ArgumentNullException("fragment");

				// A value of -1 means "any number of generic parameters"; anything below that is
				// rejected.
				if (genericParameters < -1)
					throw new ArgumentOutOfRangeException("genericParameters");

				Fragment = fragment;
				GenericParameters = genericParameters;
				this.fragmentLowercase = null;
			}
			#endregion

			#region Internal methods

			/// <summary>
			/// Tests.
			/// </summary>
			internal bool Test(ICodeCompletionObject ccObject, Options options) {
				// Checking for generic parameters mismatch
				if ((GenericParameters >= 0) && (ccObject.TypeParameters.Count != GenericParameters))
					return false;

				string objName = ccObject.Name;

				string subjPart;
				if (options.MatchCase)
					subjPart = Fragment;
				else {
					// SubjectPart is a struct, so the cached lowercase text stays only in the copy
					// this call runs on. Through parts[i] in the static Test that is the array
					// element.
					if (this.fragmentLowercase == null)
						this.fragmentLowercase = Fragment.ToLower(System.Globalization.CultureInfo.CurrentCulture);
					subjPart = this.fragmentLowercase;
					// Both sides are lowered with the current culture, so the comparison depends
					// on that culture's casing rules.
					objName = objName.ToLower(System.Globalization.CultureInfo.CurrentCulture);
				}

				switch (options.MatchMode) {
					case MatchModes.Exact:
						// Equals, StartsWith, EndsWith and IndexOf compare ordinally or
						// culture-sensitively according to their string overloads, with no options
						// passed here.
						return objName.Equals(subjPart);
					case MatchModes.StartsWith:
						return objName.StartsWith(subjPart);
					case MatchModes.EndsWith:
						return objName.EndsWith(subjPart);
					case MatchModes.Substring:
						return (objName.IndexOf(subjPart) >= 0);
					default:
						// Thrown for any MatchModes value that has no case above.
						throw new InvalidOperationException();
				}
			}

			#endregion
		}
		#endregion

		#region Fields

		private readonly Options options;
		private readonly ICodeCompletionObject[] compilationUnits;
		#endregion

		#region Public methods

		/// <summary>
		/// Parses <paramref name="subject"/> into parts.
		/// </summary>
		/// <param name="subject">Subject to parse.</param>
		/// <returns>Given <paramref name="subject"/> split into parts.</returns>
		public static SubjectPart[] ParseSubject(string subject) {
			if (subject == null)
				throw new ArgumentNullException("subject");

			// "System.Collections.List" gives three parts, and the last part is tested against the
			// object itself. An empty subject or ".." gives empty fragments, and with Substring
			// matching an empty fragment matches any name.
			string[] parts = subject.Split('.');
			SubjectPart[] result = new SubjectPart[parts.Length];
			for (int i = 0, cnt = parts.Length; i < cnt; i++)
				result[i] = new SubjectPart(parts[i], -1);

			return result;
		}

		/// <summary>
		/// Initializes a new instance of the <c>Searcher</c> type.
		/// </summary>
		/// <param name="options">Search options.</param>
		/// <param name="compilationUnits">Compilation units to inspect.</param>
		public Searcher(Options options, params ICodeCompletionObject[] compilationUnits) {
			if (options == null)
				throw new ArgumentNullException("options");

			if (compilationUnits == null)
				throw new ArgumentNullException("compilationUnits");

			this.options = options;
			// A copy is kept so later changes to the caller's array do not affect a search in
			// progress.
			this.compilationUnits = (ICodeCompletionObject[])compilationUnits.Clone();
		}

		/// <summary>
		/// Searches for subject.
		/// </summary>
		/// <param name="subject">Subject to search.</param>
		public void Search(string subject) {
			if (subject == null)
				throw new ArgumentNullException("subject");

			SubjectPart[] parts = ParseSubject(subject);
			// ParseSubject never returns null, so this branch cannot be reached.
			if (parts == null)
				throw new ArgumentException(string.Empty, "subject");

			Search(parts);
		}

		/// <summary>
		/// Searches for subject.
		/// </summary>
		/// <param name="parts"><see cref="SubjectPart"/>s to search.</param>
		public void Search(params SubjectPart[] parts) {
			if (parts == null)
				throw new ArgumentNullException("parts");

			if (parts.Length > 0) {
				try {
					// The container listing can only narrow by name on a case-sensitive exact
					// match, and then only non-type members by the last part: namespaces and
					// types are descended whatever their names. In every other mode each name is
					// listed and filtered by SubjectPart.Test.
					string nameFilter = ((this.options.MatchCase) && (this.options.MatchMode == MatchModes.Exact) ? parts[parts.Length - 1].Fragment : null);
					var result = new TraverseResult(this, parts, nameFilter);

					for (int i = 0, cnt = this.compilationUnits.Length; i < cnt; i++) {
						// Checked once per compilation unit, and inside Add for every listed
						// object, so a stop request ends the walk within one item.
						this.CheckForStopSignal();

						var ccObject = this.compilationUnits[i];
						var container = ccObject.Container;
						container.ListNamespaces(null, result);

						container.ListTypes(null, result);
					}
				} catch (StopException) {
				}
			}
		}

		/// <summary>
		/// Stops search.
		/// </summary>
		public void StopSearch() {
			this.stopSignalled = true;
		}
		#endregion

		#region Private methods

		/// <summary>
		/// Checks <see cref="stopSignalled"/> and throws <see cref="StopException"/> when it is set.
		/// </summary>
		private void CheckForStopSignal() {
			// Pumps messages so the Stop button and other input are handled while the search runs
			// on the UI thread. This also means a click can re-enter the dialog in the middle of a
			// search.
			Application.DoEvents();
			if (this.stopSignalled) throw new StopException();
		}
		#endregion

		#region Volatiles

		/// <summary>
		/// Set by StopSearch and read by CheckForStopSignal. Once set it is never cleared, so a
		/// stopped Searcher cannot be reused.
		/// </summary>
		private volatile bool stopSignalled;
		#endregion

		#region Nested classes

		/// <summary>
		/// Stop exception.
		/// </summary>
		private class StopException : Exception {
			/// <summary>
			/// Initializes a new instance of <c>StopException</c> class.
			/// </summary>
			public StopException() {
			}
		}

		/// <summary>
		/// Traverse result.
		/// </summary>
		private class TraverseResult : ICodeCompletionResult {

			#region Fields

			private readonly Searcher searcher;
			private readonly SubjectPart[] parts;

			private readonly string nameFilter;
			#endregion

			#region Public methods

			/// <summary>
			/// Initializes a new instance of the <c>TraverseResult</c> class.
			/// </summary>
			/// <param name="searcher">Searcher.</param>
			/// <param name="parts">Subject parts.</param>
			/// <param name="nameFilter">Name filter.</param>
			public TraverseResult(Searcher searcher, SubjectPart[] parts, string nameFilter) {
				this.searcher = searcher;
				this.parts = parts;
				this.nameFilter = nameFilter;
			}

			/// <summary>
			/// Adds.
			/// </summary>
			public void Add(ICodeCompletionObject ccObject) {
				// Add is called for every listed object, so checking here keeps long recursions
				// responsive to Stop.
				this.searcher.CheckForStopSignal();

				ICodeCompletionContainer container;
				switch (ccObject.Classification) {
					// Objects of this class are not tested against the parts, but the walk still
					// descends into their namespaces and types.
					case CodeCompletionClassification.Other:
						container = ccObject.Container;
						container.ListNamespaces(null, this);
						container.ListTypes(null, this);
						break;

					case CodeCompletionClassification.Namespace:
						if (SubjectPart.Test(this.parts, ccObject, this.searcher.options))
							this.searcher.options.CallBack(ccObject);

						container = ccObject.Container;
						container.ListNamespaces(null, this);
						container.ListTypes(null, this);
						break;

					case CodeCompletionClassification.Class:
					case CodeCompletionClassification.Struct:
						if (SubjectPart.Test(this.parts, ccObject, this.searcher.options))
							this.searcher.options.CallBack(ccObject);

						// Classes and structs can hold nested types as well as members, so both
						// are listed.
						container = ccObject.Container;
						container.ListTypes(null, this);
						container.ListNontypeMembers(this.nameFilter, this);
						break;

					case CodeCompletionClassification.Interface:
					case CodeCompletionClassification.Enumeration:
						if (SubjectPart.Test(this.parts, ccObject, this.searcher.options))
							this.searcher.options.CallBack(ccObject);

						// Interfaces and enumerations are searched for members only, not nested
						// types.
						container = ccObject.Container;
						container.ListNontypeMembers(this.nameFilter, this);
						break;

					case CodeCompletionClassification.Delegate:
					case CodeCompletionClassification.Method:
					case CodeCompletionClassification.Property:
					case CodeCompletionClassification.Field:
					case CodeCompletionClassification.Event:
					case CodeCompletionClassification.EnumerationMember:
						if (SubjectPart.Test(this.parts, ccObject, this.searcher.options))
							this.searcher.options.CallBack(ccObject);
						break;

					// Constructors and destructors are never reported (constants are fields here).
					case CodeCompletionClassification.Constructor:
					case CodeCompletionClassification.Destructor:
						break;
				}
			}
			#endregion
		}
		#endregion
	}

	/// <summary>
	/// Search dialog.
	/// </summary>
	[MELMEREN.Windows.Forms.PersistFormKey("MELMEREN.ObjectBrowser.SearchDialog")]
	public class SearchDialog : MELMEREN.Windows.Forms.PersistForm {


		#region Designer implementation

		/// <summary>
		/// label to indicate the "find" text box
		/// </summary>
		protected System.Windows.Forms.Label lblFind;
		/// <summary>
		/// text box to enter a string to search
		/// </summary>
		protected System.Windows.Forms.ComboBox cbFind;
		/// <summary>
		/// option to match the string case while searching
		/// </summary>
		protected System.Windows.Forms.CheckBox chbMatchCase;
		/// <summary>
		/// button to invoke the search process
		/// </summary>
		protected System.Windows.Forms.Button btnSearch;
		/// <summary>
		/// button to close the search dialog
		/// </summary>
		protected System.Windows.Forms.Button btnClose;
		/// <summary>
		/// group box for search in all assemblies / in selected assembly only option
		/// </summary>
		protected System.Windows.Forms.GroupBox gbOptions;
		/// <summary>
		/// Option to search in all files
		/// </summary>
		protected System.Windows.Forms.RadioButton rbSearchInAll;
		/// <summary>
		/// Option to search in one file
		/// </summary>
		protected System.Windows.Forms.RadioButton rbSearchInSelected;
		private System.Windows.Forms.RadioButton rbEndsWith;
		private System.Windows.Forms.RadioButton rbStartsWith;
		protected System.ComponentModel.Container components;
		private System.Windows.Forms.RadioButton rbSubstring;
		private System.Windows.Forms.GroupBox gbMatch;
		private System.Windows.Forms.RadioButton rbWholeWord;
		private System.Windows.Forms.Button btnStop;

		#endregion

		#region Protected methods

		/// <summary>
		/// Initializes the form components 
		/// </summary>
		protected void InitializeComponent() {
			this.lblFind = new System.Windows.Forms.Label();
			this.cbFind = new System.Windows.Forms.ComboBox();
			this.chbMatchCase = new System.Windows.Forms.CheckBox();
			this.btnSearch = new System.Windows.Forms.Button();
			this.btnClose = new System.Windows.Forms.Button();
			this.gbOptions = new System.Windows.Forms.GroupBox();
			this.rbSearchInSelected = new System.Windows.Forms.RadioButton();
			this.rbSearchInAll = new System.Windows.Forms.RadioButton();
			this.rbEndsWith = new System.Windows.Forms.RadioButton();
			this.rbStartsWith = new System.Windows.Forms.RadioButton();
			this.rbSubstring = new System.Windows.Forms.RadioButton();
			this.gbMatch = new System.Windows.Forms.GroupBox();
			this.rbWholeWord = new System.Windows.Forms.RadioButton();
			this.btnStop = new System.Windows.Forms.Button();
			this.gbOptions.SuspendLayout();
			this.gbMatch.SuspendLayout();
			this.SuspendLayout();
			// 
			// lblFind
			// 
			this.lblFind.Location = new System.Drawing.Point(8, 8);
			this.lblFind.Name = "lblFind";
			this.lblFind.Size = new System.Drawing.Size(72, 23);
			this.lblFind.TabIndex = 0;
			// 
			// cbFind
			// 
			this.cbFind.Location = new System.Drawing.Point(80, 8);
			this.cbFind.Name = "cbFind";
			this.cbFind.Size = new System.Drawing.Size(264, 21);
			this.cbFind.TabIndex = 1;
			this.cbFind.KeyUp += new System.Windows.Forms.KeyEventHandler(this.cbFind_KeyUp);
			this.cbFind.TextChanged += new System.EventHandler(this.cbFind_TextChanged);
			// 
			// chbMatchCase
			// 
			this.chbMatchCase.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chbMatchCase.Location = new System.Drawing.Point(24, 104);
			this.chbMatchCase.Name = "chbMatchCase";
			this.chbMatchCase.Size = new System.Drawing.Size(160, 24);
			this.chbMatchCase.TabIndex = 2;
			// 
			// btnSearch
			// 
			this.btnSearch.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnSearch.Location = new System.Drawing.Point(352, 8);
			this.btnSearch.Name = "btnSearch";
			this.btnSearch.TabIndex = 4;
			this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
			// 
			// btnClose
			// 
			this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnClose.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnClose.Location = new System.Drawing.Point(352, 80);
			this.btnClose.Name = "btnClose";
			this.btnClose.TabIndex = 6;
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			// 
			// gbOptions
			// 
			this.gbOptions.Controls.Add(this.rbSearchInSelected);
			this.gbOptions.Controls.Add(this.rbSearchInAll);
			this.gbOptions.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.gbOptions.Location = new System.Drawing.Point(200, 32);
			this.gbOptions.Name = "gbOptions";
			this.gbOptions.Size = new System.Drawing.Size(144, 72);
			this.gbOptions.TabIndex = 7;
			this.gbOptions.TabStop = false;
			this.gbOptions.Visible = false;
			// 
			// rbSearchInSelected
			// 
			this.rbSearchInSelected.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbSearchInSelected.Location = new System.Drawing.Point(8, 40);
			this.rbSearchInSelected.Name = "rbSearchInSelected";
			this.rbSearchInSelected.Size = new System.Drawing.Size(128, 24);
			this.rbSearchInSelected.TabIndex = 1;
			// 
			// rbSearchInAll
			// 
			this.rbSearchInAll.Checked = true;
			this.rbSearchInAll.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbSearchInAll.Location = new System.Drawing.Point(8, 16);
			this.rbSearchInAll.Name = "rbSearchInAll";
			this.rbSearchInAll.Size = new System.Drawing.Size(128, 24);
			this.rbSearchInAll.TabIndex = 0;
			this.rbSearchInAll.TabStop = true;
			// 
			// rbEndsWith
			// 
			this.rbEndsWith.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbEndsWith.Location = new System.Drawing.Point(152, 40);
			this.rbEndsWith.Name = "rbEndsWith";
			this.rbEndsWith.Size = new System.Drawing.Size(80, 24);
			this.rbEndsWith.TabIndex = 9;
			// 
			// rbStartsWith
			// 
			this.rbStartsWith.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbStartsWith.Location = new System.Drawing.Point(152, 16);
			this.rbStartsWith.Name = "rbStartsWith";
			this.rbStartsWith.Size = new System.Drawing.Size(80, 24);
			this.rbStartsWith.TabIndex = 10;
			// 
			// rbSubstring
			// 
			this.rbSubstring.Checked = true;
			this.rbSubstring.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbSubstring.Location = new System.Drawing.Point(16, 16);
			this.rbSubstring.Name = "rbSubstring";
			this.rbSubstring.Size = new System.Drawing.Size(112, 24);
			this.rbSubstring.TabIndex = 12;
			this.rbSubstring.TabStop = true;
			// 
			// gbMatch
			// 
			this.gbMatch.Controls.Add(this.rbWholeWord);
			this.gbMatch.Controls.Add(this.rbSubstring);
			this.gbMatch.Controls.Add(this.rbEndsWith);
			this.gbMatch.Controls.Add(this.rbStartsWith);
			this.gbMatch.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.gbMatch.Location = new System.Drawing.Point(8, 32);
			this.gbMatch.Name = "gbMatch";
			this.gbMatch.Size = new System.Drawing.Size(336, 72);
			this.gbMatch.TabIndex = 13;
			this.gbMatch.TabStop = false;
			// 
			// rbWholeWord
			// 
			this.rbWholeWord.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbWholeWord.Location = new System.Drawing.Point(16, 40);
			this.rbWholeWord.Name = "rbWholeWord";
			this.rbWholeWord.Size = new System.Drawing.Size(120, 24);
			this.rbWholeWord.TabIndex = 13;
			// 
			// btnStop
			// 
			this.btnStop.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnStop.Location = new System.Drawing.Point(352, 35);
			this.btnStop.Name = "btnStop";
			this.btnStop.TabIndex = 14;
			this.btnStop.Click += new System.EventHandler(this.btnStop_Click);
			// 
			// SearchDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(432, 126);
			this.Controls.Add(this.btnStop);
			this.Controls.Add(this.gbMatch);
			this.Controls.Add(this.gbOptions);
			this.Controls.Add(this.btnClose);
			this.Controls.Add(this.btnSearch);
			this.Controls.Add(this.cbFind);
			this.Controls.Add(this.lblFind);
			this.Controls.Add(this.chbMatchCase);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.Name = "SearchDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Closing += new System.ComponentModel.CancelEventHandler(this.OnClosing);
			this.Load += new System.EventHandler(this.OnSearchDialogLoad);
			this.gbOptions.ResumeLayout(false);
			this.gbMatch.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion

		#region Fields

		/// <summary>
		/// Perform whole compilation unit (assembly) search
		/// </summary>
		protected bool _searchOptions = false;

		/// <summary>
		/// Indicates whether to stop the search when the first one is found
		/// </summary>
		protected bool _pauseOnFound = false;

		private Searcher searcher;
		#endregion

		#region Public properties

		/// <summary>
		/// Gets the Object Browser form
		/// </summary>
		public ObjectBrowserForm ObjectBrowser {
			get {
				// This is null if the dialog has no ObjectBrowserForm owner, and the search code
				// dereferences it without checking.
				return this.Owner as ObjectBrowserForm;
			}
		}

		/// <summary>
		/// Gets or sets whether to pause on first item found
		/// </summary>
		protected bool PauseOnFound {
			get {
				return _pauseOnFound;
			}
			set {
				_pauseOnFound = value;
			}
		}
		#endregion

		#region Construction

		/// <summary>
		/// Initializes the <c>SearchDialog</c> instance
		/// </summary>
		public SearchDialog() {
			InitializeComponent();
			// Sets the Search button's initial enabled state for the empty text box.
			cbFind_TextChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// Initializes the <c>SearchDialog</c> instance
		/// </summary>
		public SearchDialog(ObjectBrowserForm parentForm)
			: this() {
			this.Owner = parentForm;
		}

		#endregion

		#region Event handling

		/// <summary>
		/// SearchDialog load call back
		/// </summary>
		protected void OnSearchDialogLoad(object sender, System.EventArgs e) {
		}
		#endregion

		#region Other

		/// <summary>
		/// Callback invoked by the searcher for each result found
		/// </summary>
		protected void OnResultFound(ICodeCompletionObject ccObject) {
			this.ObjectBrowser.SearchResultsListControl.AddResult(ccObject);
		}

		/// <summary>
		/// Starts a new search
		/// </summary>
		protected void btnSearch_Click(object sender, System.EventArgs e) {
			// A search running from an earlier click is told to stop first, because DoEvents
			// allows re-entry.
			this.StopSearch();
			this.StartNewSearch(false);
		}

		private void btnStop_Click(object sender, EventArgs e) {
			this.StopSearch();
		}

		/// <summary>
		/// Start searching
		/// </summary>
		protected void StartNewSearch(bool pauseOnFound) {
			PauseOnFound = pauseOnFound;
			// The text is trimmed, so leading and trailing spaces never form part of a fragment.
			var parts = Searcher.ParseSubject(cbFind.Text.Trim());
			if (parts != null) {
				Cursor = Cursors.WaitCursor;
				try {
					this.ObjectBrowser.SearchResultsListControl.ClearResults();

					ICodeCompletionObject[] compilationUnits;
					if (this.rbSearchInAll.Checked)
						compilationUnits = this.ObjectBrowser.CompilationUnits.ToArray();
					else {
						var cu = this.ObjectBrowser.NavigatorControl.SelectedCompilationUnit;
						if (cu == null) {
							compilationUnits = this.ObjectBrowser.CompilationUnits.ToArray();
							// If nothing is selected, the search falls back to all units and the
							// radio button is switched to match.
							this.rbSearchInAll.Checked = true;
						} else
							compilationUnits = new ICodeCompletionObject[] { cu };
					}

					try {
						this.searcher = new Searcher(this.GetSearchOptions(), compilationUnits);
						this.searcher.Search(parts);
					} finally {
						// Cleared even on failure, so that StopSearch does not reach a finished
						// searcher.
						this.searcher = null;
					}

					// Reached after either a completed or a stopped search.
					ObjectBrowser.EnsureVisibleSearchResults();
				} finally {
					Cursor = Cursors.Default;
				}
			} else {
				MessageBox.Show("Invalid search expression.");
			}

		}

		/// <summary>
		/// Stops actual search.
		/// </summary>
		protected void StopSearch() {
			// Read into a local once because the field can be set to null while the search pumps
			// messages.
			var current = this.searcher;
			if (current != null)
				current.StopSearch();
		}

		/// <summary>
		/// Gets search options.
		/// </summary>
		protected Searcher.Options GetSearchOptions() {
			MatchModes mm;

			// The Whole word option maps to Exact matching, and Substring is the fallback when no
			// option is checked.
			if (this.rbWholeWord.Checked)
				mm = MatchModes.Exact;
			else if (this.rbStartsWith.Checked)
				mm = MatchModes.StartsWith;
			else if (this.rbEndsWith.Checked)
				mm = MatchModes.EndsWith;
			else
				mm = MatchModes.Substring;

			return new Searcher.Options(mm, this.chbMatchCase.Checked, new Searcher.FoundCallbackHandler(this.OnResultFound));
		}

		/// <summary>
		/// Closes search.
		/// </summary>
		protected void btnClose_Click(object sender, System.EventArgs e) {
			this.StopSearch();
			Close();
		}

		private void cbFind_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e) {
			// The Enabled check stops Enter from starting a search when the text is blank.
			if (e.KeyCode == Keys.Enter && this.btnSearch.Enabled) {
				this.StopSearch();
				this.StartNewSearch(false);
			}
		}
		#endregion

		#region Localization

		/// <summary>
		/// This dialog uses the <see cref="PersistForm.OnLocalizationChanged"/> method which loads the dialog translated texts into components. 
		/// </summary>
		/// <param name="e">Event arguments</param>
		protected override void OnLocalizationChanged(EventArgs e) {
			base.OnLocalizationChanged (e);
			this.Text = GetString( "Text");
			rbWholeWord.Text = GetString( "rbWholeWord.Text");
			btnStop.Text = GetString( "btnStop.Text");
			gbMatch.Text = GetString( "gbMatch.Text");
			rbSubstring.Text = GetString( "rbSubstring.Text");
			rbStartsWith.Text = GetString( "rbStartsWith.Text");
			rbEndsWith.Text = GetString( "rbEndsWith.Text");
			rbSearchInAll.Text = GetString( "rbSearchInAll.Text");
			rbSearchInSelected.Text = GetString( "rbSearchInSelected.Text");
			gbOptions.Text = GetString( "gbOptions.Text");
			btnClose.Text = GetString( "btnClose.Text");
			btnSearch.Text = GetString( "btnSearch.Text");
			chbMatchCase.Text = GetString( "chbMatchCase.Text");
			lblFind.Text = GetString( "lblFind.Text");
		}

		#endregion

		#region Clean up

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if(disposing && components != null ) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion

		/// <summary>
		/// Use this function to close/cancel (i.e. hide) this dialog (activated on every cancel event)
		/// </summary>
		/// <param name="sender">obj</param>
		/// <param name="e">args</param>
		private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e) {
			this.StopSearch();
			// Closing is cancelled and the dialog is hidden instead, so the same instance and its
			// settings survive for reuse.
			if(sender.Equals(this)) {
				//cancel and hide
				e.Cancel = true;
				Hide();
			} else {
				//accept
				e.Cancel = false;
			}
		}

		private void cbFind_TextChanged(object sender, System.EventArgs e) {
			// Whitespace-only text counts as empty.
			this.btnSearch.Enabled = (this.cbFind.Text.Trim().Length > 0);
		}

	}
}
