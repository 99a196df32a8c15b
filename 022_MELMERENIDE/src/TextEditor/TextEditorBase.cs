/*
 * Adds code completion to the base editor control: a member list and a parameter info popup, both
 * fed by an ICCConnectionProvider, plus wavy error markers for compiler and parser errors.
 * Keystrokes go to two nested keyboard controllers. Each one either posts its popup at once or
 * starts a delay timer. The popup then calls GetMemberInformation or GetParameterListInformation,
 * which map the caret through a connection, pick a branch from the CCActivePoint and return
 * resolutions. The ItemBuilder struct groups those resolutions into list rows. The provider field,
 * the UI predicate that mirrors it and the shared settings (auto show, delay, advanced members)
 * tie the menu commands, shortcuts and popups to one state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Drawing;
using System.Security.Permissions;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;
using MELMEREN.IDE.Controls;
using MELMEREN.IDE.Services;
using MELMEREN.Localization;
using MELMEREN.TextDocument;
using MELMEREN.Windows.Forms.Editor;
using MELMEREN.Windows.Forms.MenuManagement;
using WinForms = MELMEREN.Windows.Forms;
using CodeCompletion=MELMEREN.CodeCompletion;
using XApplicationUtility=MELMEREN.XUtility.XApplicationUtility;
using XServiceManager=MELMEREN.XUtility.XServiceManager;

namespace MELMEREN.IDE.TextEditor
{
	/// <summary>
	/// The base class for IDE-level text editor controls.
	/// </summary>
	public class TextEditorBase : MELMEREN.Windows.Forms.Editor.TextEditor {
		/// <summary>
		/// Runs once for the type, before the first editor is created, so the text editor settings
		/// page joins the environment settings group a single time however many editors open.
		/// </summary>
		static TextEditorBase() {
			SettingsPageControl settingsPageControl=new SettingsPageControl(LocalizationManager.GetString("MELMEREN.IDE.TextEditorBase.PropertyFolderName"));
			settingsPageControl.SettingsPageCollection.Add(typeof(MELMEREN.IDE.Controls.TextEditorSettingsPage));
			MELMEREN.IDE.Controls.SettingsPageGroups.EnvironmentSettingsPageGroup.Add(settingsPageControl);
		}
		
		//
		// Keyboard controllers and other stuff
		//
		private readonly MemberListKeyboardController memberListKeyboardController;
		/// <summary>
		/// The parameter controller is shared: the member list controller and its window keep a
		/// reference to it, so both fields are set once here and never replaced.
		/// </summary>
		private readonly ParameterListKeyboardController parameterListKeyboardController;
		
		public TextEditorBase() {
			// The parameter controller must exist first, because the member list controller's
			// constructor throws ArgumentNullException when given null. Both are then registered
			// with their DefaultPriority values: -9 for members and -10 for parameters.
			this.parameterListKeyboardController = new ParameterListKeyboardController(this);
			this.memberListKeyboardController = new MemberListKeyboardController(this, this.parameterListKeyboardController);
			AddKeyboardController(this.memberListKeyboardController, MemberListKeyboardController.DefaultPriority);
			AddKeyboardController(this.parameterListKeyboardController, ParameterListKeyboardController.DefaultPriority);
			
			// One handler serves both controller events, so reaching MaximumBufferLength and the
			// other limitation event produce the same report, which includes that length.
			EventHandler demoLimitationOccurredHandler=new EventHandler(this.controller_DemoLimitationOccurred);
			Controller.DemoLimitationOccurred+=demoLimitationOccurredHandler;
			Controller.MaximumBufferLengthExceeded+=demoLimitationOccurredHandler;
		}

		/// <summary>
		/// Forwards to the member list controller. When false, typing '.' or ':' no longer pops the
		/// list, but Ctrl+Space, Ctrl+J and the menu commands still do.
		/// </summary>
		[DefaultValue(true)]
		public bool AutoListMembers {
			get {
				return this.memberListKeyboardController.AutoEnabled;
			}
			set {
				this.memberListKeyboardController.AutoEnabled=value;
			}
		}

		/// <summary>
		/// Forwards to the parameter controller. When false, the bracket and comma characters stop
		/// opening parameter info, while Ctrl+Shift+Space and the menu command still work.
		/// </summary>
		[DefaultValue(true)]
		public bool AutoListParameters {
			get {
				return this.parameterListKeyboardController.AutoEnabled;
			}
			set {
				this.parameterListKeyboardController.AutoEnabled=value;
			}
		}

		/// <summary>
		/// The getter reads only the member list controller, but the setter writes both, so the two
		/// delays agree after any set. A value of 0 makes the automatic popups skip the timer. The
		/// default of 500 matches the controllers' field initializers.
		/// </summary>
		[DefaultValue(500)]
		public int AutoListDelay {
			get {
				return this.memberListKeyboardController.AutoDelay;
			}
			set {
				this.memberListKeyboardController.AutoDelay=value;
				this.parameterListKeyboardController.AutoDelay=value;
			}
		}

		/// <summary>
		/// Explicit request: ignoreAutoDelay is true, so the list is posted at once instead of
		/// waiting on the timer. autoInvoked is false, so an empty result beeps.
		/// </summary>
		public void ShowMemberList(bool completeWord)
		{
			this.memberListKeyboardController.ShowMemberList(false, completeWord, true);
		}

		public void ShowParameterList()
		{
			this.parameterListKeyboardController.ShowParameterList(false, true);
		}

		//
		// Code completion support
		//
		private CodeCompletion.TextEditor.ICCConnectionProvider ccConnectionProvider;
		/// <summary>
		/// Read by IsEditorBrowsable. When true, members marked EditorBrowsableState.Advanced are
		/// listed too; members marked Never stay hidden either way.
		/// </summary>
		private bool ccAdvancedMemberList;
		/// <summary>
		/// Null until InitializeUIPredicates runs. After that it tracks whether
		/// ccConnectionProvider is set, which enables or disables the code completion commands.
		/// </summary>
		private WinForms.UICommandManagement.PrimitivePredicate predicateCCConnectionProviderPresent;

		[DefaultValue(null)]
		public CodeCompletion.TextEditor.ICCConnectionProvider CCConnectionProvider {
			get {
				return ccConnectionProvider;
			}
			set {
				// Setting the same provider again does nothing, so CCConnectionProviderChanged
				// fires only on a real change. The null check on the predicate covers a provider
				// assigned before the UI predicates exist; InitializeUIPredicates later seeds the
				// predicate from this field.
				if (value!=ccConnectionProvider) {
					ccConnectionProvider=value;
					if (predicateCCConnectionProviderPresent!=null)
						predicateCCConnectionProviderPresent.Value=(ccConnectionProvider!=null);
					FireCCConnectionProviderChanged(EventArgs.Empty);
				}
			}
		}

		[DefaultValue(false)]
		public bool CCAdvancedMemberList {
			get {
				return ccAdvancedMemberList;
			}
			set {
				ccAdvancedMemberList=value;
			}
		}

		public void NavigateTo(int line, int column) {
			Controller.ProcessMovement(new MELMEREN.SourceCode.TextCoordinates(line, column), false, false);
		}

		public event EventHandler CCConnectionProviderChanged;
		
		protected virtual CodeCompletion.TypeExpression GetPrecedingTypeExpression() {
			return null;
		}

		/// <summary>
		/// Each new document takes the tab stop from the shared TextEditorSettings instance. A null
		/// document is skipped.
		/// </summary>
		protected override void OnDocumentChanged(EventArgs e) {
			base.OnDocumentChanged(e);
			Document document=this.Document;
			if (document!=null) {
				document.TabStop=TextEditorSettings.DefaultInstance.TabStop;
			}
		}

		private void FireCCConnectionProviderChanged(EventArgs e) {
			// Copying the delegate first means a handler removed on another thread between the
			// null check and the call cannot cause a NullReferenceException.
			EventHandler copy=CCConnectionProviderChanged;
			if (copy!=null) copy(this, e);
		}

		protected override void InitializeUIPredicates(MELMEREN.Windows.Forms.UICommandManagement.PredicateContainer uiPredicates) {
			base.InitializeUIPredicates(uiPredicates);
			// Seeded from the current field, so a provider assigned before this point is reflected
			// at once.
			this.predicateCCConnectionProviderPresent=new MELMEREN.Windows.Forms.UICommandManagement.PrimitivePredicate(ccConnectionProvider!=null);
			uiPredicates.Add("CodeCompletion.ConnectionProviderPresent", this.predicateCCConnectionProviderPresent);
			// CodeCompletion.Present holds only while both a document and a provider are present,
			// and the three code completion actions are enabled by it. Document.Present must
			// already be in the container, which is why base runs first.
			uiPredicates.Add("CodeCompletion.Present", new MELMEREN.Windows.Forms.UICommandManagement.AndPredicate(uiPredicates["Document.Present"], this.predicateCCConnectionProviderPresent));
		}

		protected override void InitializeUIActions(MELMEREN.Windows.Forms.UICommandManagement.ActionContainer uiActions) {
			base.InitializeUIActions(uiActions);
			MELMEREN.Windows.Forms.UICommandManagement.IPredicateProvider uiPredicates=this.UIPredicates;
			
			// These lookups need CodeCompletion.Present to be registered already by
			// InitializeUIPredicates. Each action runs the same controller call as its keyboard
			// shortcut, with the delay bypassed.
			uiActions.Add("CodeCompletion.ListMembers", new MELMEREN.Windows.Forms.UICommandManagement.AutomaticStateAction(
					uiPredicates["CodeCompletion.Present"],
					new MethodInvoker(this.action_CodeCompletion_ListMembers)));
			
			uiActions.Add("CodeCompletion.ParameterInfo", new MELMEREN.Windows.Forms.UICommandManagement.AutomaticStateAction(
					uiPredicates["CodeCompletion.Present"],
					new MethodInvoker(this.action_CodeCompletion_ParameterInfo)));
			
			uiActions.Add("CodeCompletion.CompleteWord", new MELMEREN.Windows.Forms.UICommandManagement.AutomaticStateAction(
					uiPredicates["CodeCompletion.Present"],
					new MethodInvoker(this.action_CodeCompletion_CompleteWord)));
		}

		protected override void InitializeUICommands(MELMEREN.Windows.Forms.UICommandManagement.UICommandContainer uiCommands) {
			base.InitializeUICommands(uiCommands);
			MELMEREN.Windows.Forms.UICommandManagement.IActionProvider uiActions=this.UIActions;
			// Ctrl+Space and Ctrl+Shift+Space are handled by the keyboard controllers, not by a
			// menu Shortcut. So the two commands that use them register Shortcut.None and append
			// the key label to their text after a tab, with the space key's name taken from
			// localization. List Members gets the real Ctrl+J shortcut, which the member list
			// controller also handles.
			MELMEREN.Windows.Forms.MutableString keySpace=new MELMEREN.Windows.Forms.LocalizedString("MELMEREN.IDE.TextEditorBase.DefaultContextMenuCodeCompletion.KeySpace");
			AddUICommand(uiCommands, uiActions, "CodeCompletion.ListMembers",
				new MELMEREN.Windows.Forms.LocalizedString("MELMEREN.IDE.TextEditorBase.DefaultContextMenuCodeCompletion.ListMembers"),
				Shortcut.CtrlJ);
			AddUICommand(uiCommands, uiActions, "CodeCompletion.ParameterInfo",
				new MELMEREN.Windows.Forms.LocalizedString("MELMEREN.IDE.TextEditorBase.DefaultContextMenuCodeCompletion.ParameterInfo")
				+new MELMEREN.Windows.Forms.ImmutableString("\tCtrl+Shift+")+keySpace,
				Shortcut.None);
			AddUICommand(uiCommands, uiActions, "CodeCompletion.CompleteWord",
				new MELMEREN.Windows.Forms.LocalizedString("MELMEREN.IDE.TextEditorBase.DefaultContextMenuCodeCompletion.CompleteWord")
				+new MELMEREN.Windows.Forms.ImmutableString("\tCtrl+")+keySpace,
				Shortcut.None);
		}

		/// <summary>
		/// List Members and Complete Word differ only in completeWord. Both bypass the delay and
		/// count as explicit requests, so an empty result beeps.
		/// </summary>
		private void action_CodeCompletion_ListMembers() {
			this.memberListKeyboardController.ShowMemberList(false, false, true);
		}

		private void action_CodeCompletion_ParameterInfo() {
			this.parameterListKeyboardController.ShowParameterList(false, true);
		}

		private void action_CodeCompletion_CompleteWord() {
			this.memberListKeyboardController.ShowMemberList(false, true, true);
		}

		/// <summary>
		/// Looks up the notifier service on every event. When no such service is registered, the
		/// user hears only a beep and no message is shown.
		/// </summary>
		private void controller_DemoLimitationOccurred(object sender, EventArgs e) {
			IDemoUnavailableFunctionNotifierService notifierService=(IDemoUnavailableFunctionNotifierService)XServiceManager.Services.GetService(typeof(IDemoUnavailableFunctionNotifierService));
			if (notifierService!=null)
				notifierService.ReportUnavailableFunction(LocalizationManager.GetString("MELMEREN.IDE.TextEditor.TextEditorBase.DemoLimitationOccurred", Controller.MaximumBufferLength));
			else XApplicationUtility.Beep();
		}

		//
		// UI things
		//

		protected override MenuTemplate CreateContextMenuTemplate() {
			// Complete menu
			MenuTemplate template=base.CreateContextMenuTemplate();
			MELMEREN.Windows.Forms.UICommandManagement.IUICommandProvider uiCommands=this.UICommands;
			MELMEREN.Windows.Forms.UICommandManagement.IPredicateProvider uiPredicates=this.UIPredicates;
			// The base template may be null; a fresh template then gets the code completion
			// submenu. The submenu is enabled only while Controller.NotReadOnly holds.
			if (template==null)
				template=new MenuTemplate();
			template.Add(
				MenuTemplateSeparator.DefaultInstance,
				new MenuTemplateLocalizedSubmenu(
					new MELMEREN.Windows.Forms.LocalizedString("MELMEREN.IDE.TextEditorBase.DefaultContextMenuCodeCompletion"),
					uiPredicates["Controller.NotReadOnly"],
					new MenuTemplate(
						new MenuTemplateCommand(uiCommands["CodeCompletion.ListMembers"]),
						new MenuTemplateCommand(uiCommands["CodeCompletion.ParameterInfo"]),
						new MenuTemplateCommand(uiCommands["CodeCompletion.CompleteWord"])
					)
				)
			);
			return template;
		}

		/// <summary>
		/// Holds the markers created by ShowCompilerErrors and by DisplayParserErrors, in separate
		/// lists so either kind can be cleared without touching the other. Both lists are created
		/// lazily and stay null until errors of that kind are first shown.
		/// </summary>
		ArrayList compilerErrorMarkers = null;
		ArrayList parserErrorMarkers = null;

		/// <summary>
		/// Each marker is removed through marker.Group.Document, the document it was created in,
		/// rather than through the current Document. The list is then emptied but kept for reuse.
		/// </summary>
		public void ClearCompilerErrors() {
			if (compilerErrorMarkers!=null) {
				foreach (TextDocument.AbstractMarker marker in compilerErrorMarkers) {
					marker.Group.Document.Effects.Remove(marker);
				}
				compilerErrorMarkers.Clear();
			}
		}

		public void ShowCompilerErrors(CompilerError[] errors)
		{
			// New compiler errors replace the earlier compiler markers instead of adding to them.
			ClearCompilerErrors();
			
			if (compilerErrorMarkers==null) compilerErrorMarkers=new ArrayList();

			foreach (CompilerError error in errors) {
				// Compiler errors carry only a point, so the one-point overload widens it to the
				// surrounding word. They are drawn blue with z-order 1; parser markers use red and
				// 0.
				DisplayErrorMarker(compilerErrorMarkers,
					error.ErrorText,
					1,
					Color.Blue,
					new MELMEREN.SourceCode.TextCoordinates(error.Line, error.Column)
				);
			}
		}

		/// <summary>
		/// Parser errors carry a full region, so the two-point overload is used directly. A null or
		/// empty array only clears the earlier parser markers.
		/// </summary>
		protected void DisplayParserErrors(Parser.ParserError[] errors)
		{
			ClearParserErrors();
			
			if (errors!=null && errors.Length>0) {
				if (parserErrorMarkers==null) parserErrorMarkers=new ArrayList();
				foreach (Parser.ParserError error in errors) {
					Parser.ParseLocation start=error.Region.Start;
					Parser.ParseLocation end=error.Region.End;
					DisplayErrorMarker(parserErrorMarkers,
						error.ErrorText,
						0,
						Color.Red,
						new MELMEREN.SourceCode.TextCoordinates(start.Line, start.Character),
						new MELMEREN.SourceCode.TextCoordinates(end.Line, end.Character)
					);
				}
			}
		}

		protected void ClearParserErrors() {
			if (parserErrorMarkers!=null) {
				foreach (TextDocument.AbstractMarker marker in parserErrorMarkers) {
					marker.Group.Document.Effects.Remove(marker);
				}
				parserErrorMarkers.Clear();
			}
		}

		/// <summary>
		/// Displays an error marker squiggly line. The word around <paramref name="start"/> is
		/// determined by the controller's word-boundary strategy.
		/// </summary>
		protected void DisplayErrorMarker(ArrayList errorMarkers, string errorText, int zOrder, Color errorColor, MELMEREN.SourceCode.TextCoordinates start) {
			// Takes the controller's writer lock and then the document's, so the word is measured
			// and the marker is placed under the same locks.
			using (Controller.SyncLock.AcquireWriter()) {
				TextDocument.Document document=Controller.Document;
				// A using statement accepts a null resource and skips disposal, so a missing
				// document means no document lock is taken.
				using ((document!=null) ? document.SyncLock.AcquireWriter() : null) {
					TextDocument.IWordBoundaryStrategy strategy=Controller.WordBoundaryStrategy;
					MELMEREN.SourceCode.TextCoordinates end;
					if (strategy!=null) {
						// Start is replaced by the strategy's left boundary (StopAtWhitespace),
						// and the end is searched to the right from that new start
						// (IncludeIdentifiers). The marker therefore spans whatever the strategy
						// treats as the word around the error point.
						start=strategy.GetWordBoundaryOnLeft(document, start, TextDocument.WordBoundaryOptions.StopAtWhitespace);
						end=strategy.GetWordBoundaryOnRight(document, start, TextDocument.WordBoundaryOptions.IncludeIdentifiers);
					} else {
						// Without a strategy the range is empty here; the two-point overload then
						// stretches it to one character.
						end=start;
					}
					DisplayErrorMarker(errorMarkers, errorText, zOrder, errorColor, start, end);
				}
			}
		}

		/// <summary>
		/// Displays an error marker squiggly line with the specified range of text.
		/// </summary>
		protected void DisplayErrorMarker(ArrayList errorMarkers, string errorText, int zOrder, Color errorColor, MELMEREN.SourceCode.TextCoordinates start, MELMEREN.SourceCode.TextCoordinates end) {
			// An empty or reversed range becomes one character starting at start, so the marker
			// has non-zero width. For example, start (5, 10) with end (5, 10) or (5, 8) gives end
			// (5, 11).
			if (end<=start)
				end=new MELMEREN.SourceCode.TextCoordinates(start.Line, start.Character+1);
			// The marker goes into the caller's list as well as the document's effects; the list
			// is what lets the Clear methods find and remove it later.
			TextDocument.WaveLineMarker effect=new TextDocument.WaveLineMarker(this.Document.MarkerGroup, start, end, zOrder, errorColor, errorText);
			errorMarkers.Add(effect);
			this.Document.Effects.Add(effect);
		}

		//
		// CCConnectionProvider support
		//

		private CodeCompletion.ICodeCompletionResolution GetMemberInformation(MELMEREN.SourceCode.TextCoordinates textCoords, out string preSelection, out MELMEREN.SourceCode.TextCoordinates viewCoords) {
			// The outputs get defaults first, so every early return leaves viewCoords at Zero and
			// preSelection empty, and the caller receives EmptyResolution.
			viewCoords=MELMEREN.SourceCode.TextCoordinates.Zero;
			preSelection=string.Empty;
			
			CodeCompletion.TextEditor.ICCConnectionProvider connectionProvider=ccConnectionProvider;
			if (connectionProvider==null)
				return CodeCompletion.DefaultResolutions.EmptyResolution;
				
			CodeCompletion.TextEditor.CCActivePoint activePoint;
			CodeCompletion.TypeExpression baseTypeExpression;
			CodeCompletion.ICodeCompletionObject context;
			CodeCompletion.TextLocation parentTextLocation;
			
			// Reader locks are taken in a fixed order: provider, document, document text, then the
			// connection. Everything read from the connection happens inside these locks; the
			// resolution after them works only on the values copied out.
			using (ccConnectionProvider.SyncLock.AcquireReader()) {
				TextDocument.Document document=this.Document;
				using (document.SyncLock.AcquireReader())
				using (document.Text.SyncLock.AcquireReader()) {
					CodeCompletion.TextEditor.ICCConnection connection=connectionProvider.GetConnection(textCoords);
					if (connection==null) return CodeCompletion.DefaultResolutions.EmptyResolution;
					// The connection works in its own coordinate space. The caret is converted
					// into it, and the view position the connection returns is converted back out
					// before the locks are released.
					textCoords=connection.ToConnectionCoordinates(textCoords);
					using (connection.SyncLock.AcquireReader()) {
						connection.GetTextInfoMembers(textCoords, out activePoint, out viewCoords, out baseTypeExpression, out preSelection);
						// GetContext also rewrites textCoords to the position it reports for the
						// context. That adjusted position, not the caret, becomes the
						// FixedTextLocation used below. A null context leaves nothing to resolve.
						context=connection.GetContext(textCoords, out textCoords);
						if (context==null) return CodeCompletion.DefaultResolutions.EmptyResolution;
						parentTextLocation=connection.ParentTextLocation;
					}
					viewCoords=connection.FromConnectionCoordinates(viewCoords);
				}
			}

			// The active point picks how to resolve. Name positions call Resolver.SimpleName: true
			// for object creation and the generic variants, false for a plain simple name; the
			// generic variants also pass true to the ResolutionContext. Member access positions
			// first resolve the expression before the operator through EvaluateBaseForMembers,
			// then call Resolver.MemberAccess on it. Any other active point yields an empty list.
			switch (activePoint) {
				case CodeCompletion.TextEditor.CCActivePoint.ObjectCreation:
				{
					CodeCompletion.ResolutionContext resolutionContext=new CodeCompletion.ResolutionContext(
						context,
						new CodeCompletion.FixedTextLocation(parentTextLocation, textCoords)
					);
					CodeCompletion.Resolver resolver=new CodeCompletion.Resolver(resolutionContext);
					return resolver.SimpleName(true);
				}
				case CodeCompletion.TextEditor.CCActivePoint.ObjectCreationWithGenerics:
				{
					CodeCompletion.ResolutionContext resolutionContext=new CodeCompletion.ResolutionContext(
						context,
						new CodeCompletion.FixedTextLocation(parentTextLocation, textCoords),
						true
					);
					CodeCompletion.Resolver resolver=new CodeCompletion.Resolver(resolutionContext);
					return resolver.SimpleName(true);
				}
				case CodeCompletion.TextEditor.CCActivePoint.StaticMemberAccess:
				{
					// Static access needs a base type expression; without one the list is empty.
					if (baseTypeExpression==null)
						return CodeCompletion.DefaultResolutions.EmptyResolution;
					CodeCompletion.ResolutionContext resolutionContext=new CodeCompletion.ResolutionContext(
						context,
						new CodeCompletion.FixedTextLocation(parentTextLocation, textCoords)
					);
					CodeCompletion.ICodeCompletionObjectResolution baseResolution=EvaluateBaseForMembers(baseTypeExpression, resolutionContext);
					CodeCompletion.Resolver resolver=new CodeCompletion.Resolver(resolutionContext);
					return resolver.MemberAccess(baseResolution, true);
				}
				case CodeCompletion.TextEditor.CCActivePoint.SimpleName:
				{
					CodeCompletion.ResolutionContext resolutionContext=new CodeCompletion.ResolutionContext(
						context,
						new CodeCompletion.FixedTextLocation(parentTextLocation, textCoords)
					);
					CodeCompletion.Resolver resolver=new CodeCompletion.Resolver(resolutionContext);
					return resolver.SimpleName(false);
				}
				case CodeCompletion.TextEditor.CCActivePoint.SimpleNameWithGenerics:
				{
					CodeCompletion.ResolutionContext resolutionContext=new CodeCompletion.ResolutionContext(
						context,
						new CodeCompletion.FixedTextLocation(parentTextLocation, textCoords),
						true
					);
					CodeCompletion.Resolver resolver=new CodeCompletion.Resolver(resolutionContext);
					return resolver.SimpleName(true);
				}
				// Instance access and plain member access share one branch. Like the public-only
				// case below, it passes true to MemberAccess.
				case CodeCompletion.TextEditor.CCActivePoint.MemberAccessInstance:
				case CodeCompletion.TextEditor.CCActivePoint.MemberAccess:
				{
					CodeCompletion.ResolutionContext resolutionContext=new CodeCompletion.ResolutionContext(
						context,
						new CodeCompletion.FixedTextLocation(parentTextLocation, textCoords)
					);
					CodeCompletion.ICodeCompletionObjectResolution baseResolution=EvaluateBaseForMembers(baseTypeExpression, resolutionContext);
					CodeCompletion.Resolver resolver=new CodeCompletion.Resolver(resolutionContext);
					return resolver.MemberAccess(baseResolution, true);
				}
				case CodeCompletion.TextEditor.CCActivePoint.MemberAccessPublicOnly:
				{
					CodeCompletion.ResolutionContext resolutionContext=new CodeCompletion.ResolutionContext(
						context,
						new CodeCompletion.FixedTextLocation(parentTextLocation, textCoords)
					);
					CodeCompletion.ICodeCompletionObjectResolution baseResolution=EvaluateBaseForMembers(baseTypeExpression, resolutionContext);
					CodeCompletion.Resolver resolver=new CodeCompletion.Resolver(resolutionContext);
					return resolver.MemberAccess(baseResolution, true);
				}
				case CodeCompletion.TextEditor.CCActivePoint.PointerIndirectionAccessPublicOnly:
				// Both pointer cases need a base type expression. Unlike the other member access
				// branches, they pass false to MemberAccess.
				case CodeCompletion.TextEditor.CCActivePoint.PointerIndirectionAccess:
				{
					if (baseTypeExpression==null)
						return CodeCompletion.DefaultResolutions.EmptyResolution;
					CodeCompletion.ResolutionContext resolutionContext=new CodeCompletion.ResolutionContext(
						context,
						new CodeCompletion.FixedTextLocation(parentTextLocation, textCoords)
					);
					CodeCompletion.ICodeCompletionObjectResolution baseResolution=EvaluateBaseForMembers(baseTypeExpression, resolutionContext);
					CodeCompletion.Resolver resolver=new CodeCompletion.Resolver(resolutionContext);
					return resolver.MemberAccess(baseResolution, false);
				}
				case CodeCompletion.TextEditor.CCActivePoint.SizeOfExpression:
				{
					if (baseTypeExpression==null)
						return CodeCompletion.DefaultResolutions.EmptyResolution;
					// sizeof wraps the base in a PointerIndirectionTypeExpression and jumps into
					// the pointer access branch. That branch checks the now non-null base again
					// and resolves it.
					baseTypeExpression=new CodeCompletion.PointerIndirectionTypeExpression(baseTypeExpression);
					goto case CodeCompletion.TextEditor.CCActivePoint.PointerIndirectionAccess;
				}
				default:
					return CodeCompletion.DefaultResolutions.EmptyResolution;
			}
		}

		/// <summary>
		/// Members are listed only for one unambiguous base. If the base resolves to zero
		/// candidates or to several, the empty object resolution is returned and no members appear.
		/// Exactly one candidate yields its Representant.
		/// </summary>
		private CodeCompletion.ICodeCompletionObjectResolution EvaluateBaseForMembers(CodeCompletion.TypeExpression baseTypeExpression, CodeCompletion.ResolutionContext resolutionContext) {
			CodeCompletion.ICodeCompletionNameResolution baseResolution=EvaluateBase(baseTypeExpression, resolutionContext);
			return (baseResolution.Count!=1) ? CodeCompletion.DefaultResolutions.EmptyObjectResolution : baseResolution.Representant;
		}

		private CodeCompletion.ICodeCompletionNameResolution EvaluateBase(CodeCompletion.TypeExpression baseTypeExpression, CodeCompletion.ResolutionContext resolutionContext) {
			return baseTypeExpression.Resolve(resolutionContext);
		}

		private CodeCompletion.ICodeCompletionNameResolution GetParameterListInformation(MELMEREN.SourceCode.TextCoordinates textCoords, out MELMEREN.SourceCode.TextCoordinates visStart, out MELMEREN.SourceCode.TextCoordinates visEnd, out int currentParameterIndex, out MELMEREN.SourceCode.TextCoordinates parStart, out MELMEREN.SourceCode.TextCoordinates parEnd, out bool genericTypeArguments) {
			// All outputs start at Zero, 0 and false, so every early return leaves defined values
			// alongside EmptyNameResolution.
			visStart=visEnd=parStart=parEnd=MELMEREN.SourceCode.TextCoordinates.Zero;
			currentParameterIndex=0;
			genericTypeArguments=false;
			
			CodeCompletion.TextEditor.ICCConnectionProvider connectionProvider=ccConnectionProvider;
			if (connectionProvider==null)
				return CodeCompletion.DefaultResolutions.EmptyNameResolution;
				
			CodeCompletion.TextEditor.CCActivePoint activePoint;
			CodeCompletion.TypeExpression baseTypeExpression;
			CodeCompletion.ICodeCompletionObject context;
			CodeCompletion.TextLocation parentTextLocation;
			using (this.ccConnectionProvider.SyncLock.AcquireReader()) {
				TextDocument.Document document=this.Document;
				using (document.SyncLock.AcquireReader())
				using (document.Text.SyncLock.AcquireReader()) {
					CodeCompletion.TextEditor.ICCConnection connection=connectionProvider.GetConnection(textCoords);
					if (connection==null) return CodeCompletion.DefaultResolutions.EmptyNameResolution;
					textCoords=connection.ToConnectionCoordinates(textCoords);
					using (connection.SyncLock.AcquireReader()) {
						// Besides the active point and the base expression, the connection reports
						// two spans and which parameter the caret is on. The visible span
						// (visStart to visEnd) later goes to VisibilityRegionSet, and the
						// parameter span (parStart to parEnd) to ParameterRegionSet. All four
						// coordinates are converted back from connection space while the document
						// locks are still held.
						connection.GetTextInfoParameters(textCoords, out activePoint, out visStart, out visEnd, out baseTypeExpression, out currentParameterIndex, out parStart, out parEnd);
						context=connection.GetContext(textCoords, out textCoords);
						parentTextLocation=connection.ParentTextLocation;
					}
					visStart=connection.FromConnectionCoordinates(visStart);
					visEnd=connection.FromConnectionCoordinates(visEnd);
					parStart=connection.FromConnectionCoordinates(parStart);
					parEnd=connection.FromConnectionCoordinates(parEnd);
				}
			}
			
			// For method calls, the resolved base is itself the candidate list, one entry per
			// overload. Indexers and constructors need the base to resolve to exactly one
			// candidate, whose indexers or constructors are then listed; indexers also refuse a
			// base with GenericsPresent. Any other active point shows nothing.
			switch (activePoint) {
				case CodeCompletion.TextEditor.CCActivePoint.MethodParameters:
				{
					CodeCompletion.ResolutionContext resolutionContext=new CodeCompletion.ResolutionContext(
						context,
						new CodeCompletion.FixedTextLocation(parentTextLocation, textCoords)
					);
					return EvaluateBase(baseTypeExpression, resolutionContext);
				}
				case CodeCompletion.TextEditor.CCActivePoint.IndexerParameters:
				{
					CodeCompletion.ResolutionContext resolutionContext=new CodeCompletion.ResolutionContext(
						context,
						new CodeCompletion.FixedTextLocation(parentTextLocation, textCoords)
					);
					CodeCompletion.ICodeCompletionNameResolution baseResolution=EvaluateBase(baseTypeExpression, resolutionContext);
					if (baseResolution.Count!=1 || baseResolution.GenericsPresent) return CodeCompletion.DefaultResolutions.EmptyNameResolution;
					return new CodeCompletion.ObjectCodeCompletionNameResolution(
						new CodeCompletion.Resolver(resolutionContext).ListIndexers(baseResolution.Representant)
					);
				}
				case CodeCompletion.TextEditor.CCActivePoint.ObjectCreationParameters:
				{
					CodeCompletion.ResolutionContext resolutionContext=new CodeCompletion.ResolutionContext(
						context,
						new CodeCompletion.FixedTextLocation(parentTextLocation, textCoords)
					);
					CodeCompletion.ICodeCompletionNameResolution baseResolution=EvaluateBase(baseTypeExpression, resolutionContext);
					if (baseResolution.Count!=1) return CodeCompletion.DefaultResolutions.EmptyNameResolution;
					return new CodeCompletion.ObjectCodeCompletionNameResolution(
						new CodeCompletion.Resolver(resolutionContext).ListConstructors(baseResolution.Representant)
					);
				}
				case CodeCompletion.TextEditor.CCActivePoint.ExplicitGenericTypeArguments:
				{
					// Reuses the base resolution but sets genericTypeArguments, which makes the
					// parameter list drop every candidate that has no type parameters.
					genericTypeArguments=true;
					CodeCompletion.ResolutionContext resolutionContext=new CodeCompletion.ResolutionContext(
						context,
						new CodeCompletion.FixedTextLocation(parentTextLocation, textCoords)
					);
					return EvaluateBase(baseTypeExpression, resolutionContext);
				}
				default:
					return CodeCompletion.DefaultResolutions.EmptyNameResolution;
			}
		}

		/// <summary>
		/// Objects with no EditorBrowsable state, or with Always, are listed. Never hides them.
		/// Advanced shows them only when CCAdvancedMemberList is true.
		/// </summary>
		private bool IsEditorBrowsable(CodeCompletion.ICodeCompletionObject ccObject) {
			EditorBrowsableState state;
			if (CodeCompletion.Utility.GetEditorBrowsableState(ccObject, out state)) {
				switch (state) {
					case EditorBrowsableState.Never:
						return false;
					case EditorBrowsableState.Advanced:
						return CCAdvancedMemberList;
				}
			}
			return true;
		}

		//
		// Helper stuff used by the inner types
		//

		private struct ItemBuilder {
			/// <summary>
			/// Collects the resolution items for one name and turns them into list rows. list keeps
			/// one item per signature (see Key), representant is the first item added, and
			/// ambiguity is set once an item's classification conflicts with the representant's.
			/// Being a struct, each builder lives as a local value that Initialize resets between
			/// names.
			/// </summary>
			private Dictionary<Key, CodeCompletion.ObjectResolutionItem> list;
			private CodeCompletion.ObjectResolutionItem representant;
			private CodeCompletion.CodeCompletionClassification representantClassification;
			private bool representantOverloadable;
			private bool ambiguity;

			/// <summary>
			/// Dictionary key that compares items by signature shape, not by reference. It looks at
			/// classification and type parameter count and, for formally parametrized kinds, the
			/// formal parameter count and types, each after applying the item's SubstitutionMap.
			/// </summary>
			private struct Key {
				public static readonly IEqualityComparer<Key> EqualityComparer=new EqualityComparerImpl();
				private readonly CodeCompletion.ObjectResolutionItem resolutionItem;
				private class EqualityComparerImpl : IEqualityComparer<Key> {
					#region IEqualityComparer<Key> Members

					/// <summary>
					/// Hashes only the cheap parts that Equals also checks: classification, type
					/// parameter count, and the formal parameter count when the classification has
					/// formal parameters. Items that Equals treats as equal therefore share a hash,
					/// and the parameter types are left to Equals.
					/// </summary>
					public int GetHashCode(Key key) {
						CodeCompletion.ICodeCompletionObject ccObject=key.resolutionItem.Object;
						return ccObject.Classification.GetHashCode()*31^
							ccObject.TypeParameters.Count.GetHashCode()*19^
							(CodeCompletion.Utility.IsFormalParametrized(ccObject.Classification) ? ccObject.FormalParameters.Count.GetHashCode() : 0);
					}

					/// <summary>
					/// The cheap checks run first and return early. Then the type parameter lists,
					/// and for parametrized kinds the formal parameter lists, are compared with
					/// TypeParametersEquals, each side resolved in a context built from its own
					/// object.
					/// </summary>
					public bool Equals(Key x, Key y) {
						CodeCompletion.ICodeCompletionObject ccObjectX=x.resolutionItem.Object;
						CodeCompletion.ICodeCompletionObject ccObjectY=y.resolutionItem.Object;
						if (ccObjectX.Classification!=ccObjectY.Classification) return false;
						if (ccObjectX.TypeParameters.Count!=ccObjectY.TypeParameters.Count) return false;
						if (CodeCompletion.Utility.IsFormalParametrized(ccObjectX.Classification)!=CodeCompletion.Utility.IsFormalParametrized(ccObjectY.Classification)) return false;
						if (CodeCompletion.Utility.IsFormalParametrized(ccObjectX.Classification) && ccObjectX.FormalParameters.Count!=ccObjectY.FormalParameters.Count) return false;
						if (!CodeCompletion.Utility.TypeParametersEquals(
								ccObjectX.TypeParameters, x.resolutionItem.SubstitutionMap, new CodeCompletion.ResolutionContext(ccObjectX),
								ccObjectY.TypeParameters, y.resolutionItem.SubstitutionMap, new CodeCompletion.ResolutionContext(ccObjectY)))
							return false;
						if (CodeCompletion.Utility.IsFormalParametrized(ccObjectX.Classification) && !CodeCompletion.Utility.TypeParametersEquals(
								ccObjectX.FormalParameters, x.resolutionItem.SubstitutionMap, new CodeCompletion.ResolutionContext(ccObjectX),
								ccObjectY.FormalParameters, y.resolutionItem.SubstitutionMap, new CodeCompletion.ResolutionContext(ccObjectY)))
							return false;
						return true;
					}
					#endregion
				}
				public Key(CodeCompletion.ObjectResolutionItem resolutionItem) {
					this.resolutionItem=resolutionItem;
				}
			}

			/// <summary>
			/// Namespace, type and delegate declarations count as overloadable. Several of them may
			/// share a name without making the row ambiguous, as long as every item added is
			/// overloadable.
			/// </summary>
			private static bool IsOverloadable(CodeCompletion.CodeCompletionClassification classification) {
				if (CodeCompletion.Utility.IsNamespaceOrTypeDeclaration(classification)) return true;
				if (classification==CodeCompletion.CodeCompletionClassification.DelegateDeclaration) return true;
				return false;
			}

			/// <summary>
			/// Clears the collected items and the ambiguity flag for the next name, keeping the
			/// dictionary allocation. representantClassification and representantOverloadable are
			/// overwritten by the next first Add, so they need no reset.
			/// </summary>
			public void Initialize() {
				if (list!=null) list.Clear();
				representant=null;
				this.ambiguity=false;
			}

			public void Add(CodeCompletion.ObjectResolutionItem item) {
				// The dictionary needs Key.EqualityComparer, so it is created here on first use
				// with that comparer.
				if (list==null) list=new Dictionary<Key, CodeCompletion.ObjectResolutionItem>(Key.EqualityComparer);
				
				CodeCompletion.ICodeCompletionObject ccObject=item.Object;
				CodeCompletion.CodeCompletionClassification classification=ccObject.Classification;

				// Indexer assignment replaces an entry whose key is equal, so items with the same
				// signature collapse into one and the later one wins.
				list[new Key(item)]=item;

				// The first item becomes the representant. A later item marks ambiguity when the
				// representant is overloadable and it is not, or when the representant is not
				// overloadable and its classification differs. Two items of the same
				// non-overloadable classification thus stay one row, while two items of different
				// classifications under one name become an ambiguity row.
				if (representant==null) {
					representant=item;
					representantClassification=classification;
					representantOverloadable=IsOverloadable(classification);
				} else {
					if (representantOverloadable) {
						if (!IsOverloadable(classification)) this.ambiguity=true;
					} else {
						if (classification!=representantClassification) this.ambiguity=true;
					}
				}
			}

			/// <summary>
			/// Emits at most one row per builder. An ambiguous name becomes one AmbiguityListItem
			/// listing every distinct item. Otherwise a RegularListItem shows the representant with
			/// list.Count - 1 as the number of further overloads; three distinct signatures show
			/// the first with a count of 2.
			/// </summary>
			public void OutputMemberListItem(WinForms.Editor.ListWindow.ItemCollection windowItems) {
				if (representant==null) return;
				if (this.ambiguity) {
					CodeCompletion.ICodeCompletionObject ccObject=representant.Object;
					ICollection values=this.list.Values;
					CodeCompletion.ObjectResolutionItem[] items=new CodeCompletion.ObjectResolutionItem[values.Count];
					values.CopyTo(items, 0);
					windowItems.Add(new MemberListWindow.AmbiguityListItem(
						ccObject.Name,
						ccObject.TypeParameters.Count>0,
						items
					));
				} else {
					windowItems.Add(new MemberListWindow.RegularListItem(representant, this.list.Count-1));
				}
			}

			/// <summary>
			/// Unlike the member list, every distinct signature becomes its own row. A builder that
			/// received nothing outputs nothing.
			/// </summary>
			public void OutputParameterListItems(WinForms.Editor.ParameterListWindow.ItemCollection windowItems) {
				if (representant==null) return;
				foreach (CodeCompletion.ObjectResolutionItem resolutionItem in list.Values) {
					windowItems.Add(new ParamsListWindow.ParamsListWindowItem(resolutionItem));
				}
			}
		}

		/// <summary>
		/// Watches keystrokes for the member list. Ctrl+Space and Ctrl+J show it at once, '.' and
		/// ':' show it after the delay when automatic listing is on, and other typing moves the
		/// selection inside an open list. It owns the lazily created list window and its delay
		/// timer and disposes both.
		/// </summary>
		private class MemberListKeyboardController : DisposableObject, WinForms.Editor.IKeyboardController {
			public static readonly int DefaultPriority=-9;
			private readonly ParameterListKeyboardController parameterKbController;
			private readonly Timer delayTimer;
			private readonly TextEditorBase editor;
			private bool autoEnabled=true;
			private int autoDelay=500;
			private MemberListWindow listWindow;

			public MemberListKeyboardController(TextEditorBase editor, ParameterListKeyboardController parameterKbController) {
				if (parameterKbController==null) throw new ArgumentNullException("parameterKbController");
				this.parameterKbController=parameterKbController;
				this.editor=editor;
				// This subscription lets an open list close as soon as the caret leaves the word
				// being completed.
				this.editor.Controller.TextCursor.CoordinatesChanged+=new TextPointCoordinatesEventHandler(textCursor_CoordinatesChanged);
				this.delayTimer=new Timer();
				this.delayTimer.Tick+=new EventHandler(delayTimer_Tick);
			}

			/// <summary>
			/// On explicit disposal, the list window (if one was created) and the timer are
			/// disposed; the finalizer path touches neither.
			/// </summary>
			protected override void Dispose(bool disposing) {
				if (disposing)
				{
					if (listWindow!=null) {
						listWindow.Dispose();
						listWindow=null;
					}
					this.delayTimer.Dispose();
				}
				base.Dispose (disposing);
			}

			#region IKeyboardController Members

			private delegate void ShowMemberListDelegate(bool autoInvoked, bool completeWord);

			#region IKeyboardController Members
			/// <summary>
			/// Key data must match exactly, so Ctrl+Shift+Space is not claimed here and is left to
			/// the parameter controller.
			/// </summary>
			public bool IsAwaited(WinForms.Editor.TextEditor editor, Keys keyData) {
				switch (keyData) {
					case Keys.Space|Keys.Control:
					case Keys.J|Keys.Control:
						return true;
					default:
						return false;
				}
			}
			#endregion

			#region IKeyboardController Members
			public bool IsAwaited(WinForms.Editor.TextEditor editor, char charCode, Keys modifierKeys) {
				switch (charCode) {
					case '.':
					case ':':
						// Any modifier state other than Control alone counts, so '.' typed plain
						// or with Shift is awaited but Ctrl+'.' is not.
						return (modifierKeys!=Keys.Control);
					default:
						return false;
				}
			}
			#endregion

			#region IKeyboardController Members
			public WinForms.Editor.KeyboardProcessResult ProcessDown(WinForms.Editor.TextEditor editor, Keys keyData, bool alreadyProcessed) {
				// Any key press not already handled cancels a pending delayed popup, so acting
				// before the delay ends stops the list from appearing.
				if (!alreadyProcessed) this.delayTimer.Stop();
				switch (keyData) {
					case Keys.Space|Keys.Control:
						if (!alreadyProcessed) {
							ShowMemberList(false, true, true);
							return WinForms.Editor.KeyboardProcessResult.Processed;
						}
						break;
					case Keys.J|Keys.Control:
						if (!alreadyProcessed) {
							ShowMemberList(false, false, true);
							return WinForms.Editor.KeyboardProcessResult.Processed;
						}
						break;
					default:
						// Backspace and Delete, with any modifiers, bring the selection back in
						// line with the word being edited.
						switch (keyData & Keys.KeyCode) {
							case Keys.Back:
							case Keys.Delete:
								UpdateSelection();
								break;
						}
						break;
				}
				return WinForms.Editor.KeyboardProcessResult.ContinueChain;
			}
			#endregion

			#region IKeyboardController Members
			public WinForms.Editor.KeyboardProcessResult ProcessUp(WinForms.Editor.TextEditor editor, Keys keyData, bool alreadyProcessed) {
				return WinForms.Editor.KeyboardProcessResult.ContinueChain;
			}
			#endregion

			#region IKeyboardController Members
			public WinForms.Editor.KeyboardProcessResult ProcessChar(WinForms.Editor.TextEditor editor, char charCode, Keys modifierKeys, bool alreadyProcessed) {
				// Same rule as IsAwaited. The popup goes through ShowMemberList with
				// ignoreAutoDelay false, so it waits AutoDelay milliseconds on the timer unless
				// the delay is 0.
				if (modifierKeys!=Keys.Control && (charCode=='.' || charCode==':')) {
					this.delayTimer.Stop();
					if (autoEnabled)
						ShowMemberList(true, false, false);
				} else if (!char.IsControl(charCode)) {
					if (!alreadyProcessed) {
						this.delayTimer.Stop();
					}
					UpdateSelection();
				}
				
				return WinForms.Editor.KeyboardProcessResult.ContinueChain;
			}
			#endregion

			#endregion

			public bool AutoEnabled {
				get {
					return autoEnabled;
				}
				set {
					autoEnabled=value;
				}
			}

			public int AutoDelay {
				get {
					return this.autoDelay;
				}
				set {
					this.autoDelay=value;
					// The list window reuses this value as its DescriptionDisplayDelay. An
					// existing window is updated here, and a new one copies the value in
					// EnsureWindowCreated.
					if (this.listWindow!=null)
						listWindow.DescriptionDisplayDelay=this.autoDelay;
				}
			}

			/// <summary>
			/// Either starts the delay timer or posts ShowMemberListImpl through BeginInvoke, so
			/// the list is built after the current key event returns rather than inside it. When
			/// the timer fires, delayTimer_Tick passes autoInvoked true and completeWord false,
			/// whatever this call was given.
			/// </summary>
			public void ShowMemberList(bool autoInvoked, bool completeWord, bool ignoreAutoDelay) {
				this.delayTimer.Stop();
				if (!ignoreAutoDelay && this.autoDelay!=0) {
					this.delayTimer.Interval=this.autoDelay;
					this.delayTimer.Start();
				} else {
					this.editor.BeginInvoke(new ShowMemberListDelegate(this.ShowMemberListImpl), new object[] {autoInvoked, completeWord});
				}
			}

			private void ShowMemberListImpl(bool autoInvoked, bool completeWord) {
				Cursor.Current=Cursors.WaitCursor;
				try {
					EnsureWindowCreated();
					// The caret position is clipped to the document before resolution. The same
					// variable then receives the view coordinates from GetMemberInformation, and
					// those become the window's anchor.
					MELMEREN.SourceCode.TextCoordinates memberListLocation=this.editor.Controller.TextCursor.Coordinates;
					this.listWindow.BeginUpdate();
					string preSelection;
					try {
						// Focus and selection are reset to -1 (none) before the items are
						// replaced.
						this.listWindow.FocusedIndex=-1;
						this.listWindow.SelectedIndex=-1;
						Populate(this.editor.GetMemberInformation(this.editor.Document.ClipCoordinates(memberListLocation), out preSelection, out memberListLocation), preSelection);
						// An empty result hides the window. Only an explicit request beeps, so
						// automatic popups after '.' fail silently.
						if (this.listWindow.Items.Count==0) {
							this.listWindow.Hide();
							if (!autoInvoked) XApplicationUtility.Beep();
							return;
						}
						// Sorting with AbstractListItem.Comparer is required, because GetIndices
						// binary-searches the items with the same comparer.
						this.listWindow.Items.Sort(MemberListWindow.AbstractListItem.Comparer);
					} finally {
						this.listWindow.EndUpdate();
					}
					this.listWindow.AnchorCoordinates=memberListLocation;
					int selectedIndex, focusedIndex;
					string comparable=GetIndices(preSelection, out selectedIndex, out focusedIndex);
					// Complete Word with a unique match replaces the typed word and closes the
					// list without showing it. Otherwise the window is sized, the indices from
					// GetIndices are applied, and the list is shown.
					if (completeWord && comparable!=null) {
						this.listWindow.ReplaceEditedWith(comparable);
						this.listWindow.Cancel();
					} else {
						this.listWindow.RefreshWindowSize();
						this.listWindow.SelectedIndex=selectedIndex;
						this.listWindow.FocusedIndex=focusedIndex;
						this.listWindow.Show();
					}
				} finally {
					Cursor.Current=Cursors.Default;
				}
			}

			/// <summary>
			/// Built once per controller. Its keyboard controller and mouse hook are registered
			/// with the editor at priority 10 on that first call only, and later calls reuse the
			/// window and hooks.
			/// </summary>
			private void EnsureWindowCreated() {
				if (listWindow==null) {
					this.listWindow=new MemberListWindow(this, this.parameterKbController);
					this.listWindow.DescriptionDisplayDelay=this.autoDelay;
					this.listWindow.Editor=this.editor;
					this.editor.AddKeyboardController(this.listWindow.KeyboardController, 10);
					this.editor.AddMouseHook(this.listWindow.MouseHook, 10);
				}
			}

			/// <summary>
			/// Reads the text typed so far between the window's edited bounds under the
			/// controller's reader lock, then moves selection and focus through GetIndices. The
			/// completion string GetIndices returns is ignored here.
			/// </summary>
			private void UpdateSelection() {
				if (this.listWindow!=null && this.listWindow.Visible) {
					TextDocument.DocumentController controller=this.listWindow.Editor.Controller;
					MELMEREN.SourceCode.TextCoordinates start, end;
					string typedText;
					using (controller.SyncLock.AcquireReader()) {
						this.listWindow.GetEditedBounds(out start, out end);
						typedText=controller.Substring(start, end);
					}
					int selectedIndex, focusedIndex;
					GetIndices(typedText, out selectedIndex, out focusedIndex);
					this.listWindow.SelectedIndex=selectedIndex;
					this.listWindow.FocusedIndex=focusedIndex;
				}
			}

			/// <summary>
			/// An empty prefix never counts as a match.
			/// </summary>
			private bool PrefixOf(string subject, string prefix) {
				return (prefix.Length>0) && subject.StartsWith(prefix);
			}

			/// <summary>
			/// Finds where the typed text falls in the sorted items. It returns the matching item's
			/// text only when exactly one item matches, which Complete Word uses to finish the
			/// word. selectedIndex is the highlighted match, or -1 when no item starts with the
			/// text; focusedIndex is where the list scrolls. Prefix tests compare upper-cased
			/// strings, while the binary search uses the list comparer.
			/// </summary>
			private string GetIndices(string text, out int selectedIndex, out int focusedIndex) {
				focusedIndex=this.listWindow.Items.BinarySearch(text, MemberListWindow.AbstractListItem.Comparer);
				string comparable;
				if (focusedIndex<0) {
					// No exact match was found; that's normal and reasonable here.
					focusedIndex=~focusedIndex;
					text=text.ToUpper();
					// Empty text, or an insertion point past the last item, means no item can
					// start with the text.
					if (text.Length>0 && focusedIndex<this.listWindow.Items.Count) {
						comparable=((MemberListWindow.AbstractListItem)(this.listWindow.Items[focusedIndex])).Text;
						if (PrefixOf(comparable.ToUpper(), text)) {
							selectedIndex=focusedIndex;
							// A previous item that also starts with the text makes the match
							// non-unique, so no completion is offered.
							if (focusedIndex>0 && PrefixOf(((MemberListWindow.AbstractListItem)(this.listWindow.Items[focusedIndex-1])).Text.ToUpper(), text))
								return null;
						} else {
							// No item starts with the text. Focus moves to the item just before
							// the insertion point, not below 0, and nothing is selected.
							focusedIndex=Math.Max(focusedIndex-1, 0);
							selectedIndex=-1;
							return null;
						}
					} else {
						focusedIndex=Math.Max(focusedIndex-1, 0);
						selectedIndex=-1;
						return null;
					}
				} else {
					// An exact match may have neighbours that compare equal. Walking back lands on
					// the first of them, and if any were found the match is not unique.
					bool foundPrevious=false;
					while (focusedIndex>0 && MemberListWindow.AbstractListItem.Comparer.Compare(this.listWindow.Items[focusedIndex-1], text)==0) {
						--focusedIndex;
						foundPrevious=true;
					}
					selectedIndex=focusedIndex;
					if (foundPrevious) return null;
					text=text.ToUpper();
					comparable=((MemberListWindow.AbstractListItem)(this.listWindow.Items[focusedIndex])).Text;
				}
				// Much more thorough would be going to the next different item, but that's O(n)
				if ((focusedIndex+1)<this.listWindow.Items.Count && PrefixOf(((MemberListWindow.AbstractListItem)(this.listWindow.Items[focusedIndex+1])).Text.ToUpper(), text))
					return null;
				return comparable;
			}

			/// <summary>
			/// Hides an open list when the caret moves outside the edited word's bounds; moves
			/// inside the bounds keep it open.
			/// </summary>
			private void textCursor_CoordinatesChanged(object sender, TextPointCoordinatesEventArgs e) {
				if (this.listWindow!=null && this.listWindow.Visible) {
					MELMEREN.SourceCode.TextCoordinates start, end;
					MELMEREN.SourceCode.TextCoordinates position=this.editor.Controller.TextCursor.Coordinates;
					this.listWindow.GetEditedBounds(out start, out end);
					if (position<start || position>end)
						this.listWindow.Hide();
				}
			}

			/// <summary>
			/// Stopping first makes each timer start produce a single popup.
			/// </summary>
			private void delayTimer_Tick(object sender, EventArgs e) {
				this.delayTimer.Stop();
				ShowMemberListImpl(true, false);
			}

			/// <summary>
			/// Rebuilds the items from a resolution. Each name gets two builders, so its
			/// non-generic and generic members become separate rows, such as List and List&lt;&gt;.
			/// Only objects that pass IsEditorBrowsable are added.
			/// </summary>
			private void Populate(CodeCompletion.ICodeCompletionResolution resolution, string preSelection) {
				this.listWindow.Items.Clear();
				if (resolution.Count==0) return;

				IClassBrowserIconService classBrowserIconService=(IClassBrowserIconService)XServiceManager.Services.GetService(typeof(IClassBrowserIconService));

				WinForms.Editor.ListWindow.ItemCollection windowItems=this.listWindow.Items;
				// Both builders are reused for every name; Initialize resets them while keeping
				// their dictionaries.
				ItemBuilder nonGenericItemBuilder=new ItemBuilder();
				ItemBuilder genericItemBuilder=new ItemBuilder();
				foreach(CodeCompletion.ICodeCompletionNameResolution nameResolution in resolution) {
					nonGenericItemBuilder.Initialize();
					genericItemBuilder.Initialize();
					foreach(CodeCompletion.ICodeCompletionObjectResolution objectResolution in nameResolution) {
						foreach(CodeCompletion.ObjectResolutionItem resolutionItem in objectResolution) {
							if (this.editor.IsEditorBrowsable(resolutionItem.Object)) {
								if (resolutionItem.Object.TypeParameters.Count==0)
									nonGenericItemBuilder.Add(resolutionItem);
								else
									genericItemBuilder.Add(resolutionItem);
							}
						}
					}
					nonGenericItemBuilder.OutputMemberListItem(windowItems);
					genericItemBuilder.OutputMemberListItem(windowItems);
				}
			}
		}

		/// <summary>
		/// List window for members. It resolves the icon service at construction, and its items
		/// read that service through a cast when measuring and drawing.
		/// </summary>
		private class MemberListWindow : WinForms.Editor.ListWindow {
			public abstract class AbstractListItem : WinForms.Editor.IListWindowItem {
				private class PrivateComparer : IComparer {
					#region IComparer Members

					/// <summary>
					/// Accepts a string on either side, so BinarySearch can look up typed text
					/// directly among the items; otherwise it compares the DisplayText of two
					/// items. The comparison is string.CompareTo, which is culture-sensitive, and
					/// DisplayText includes the "&lt;&gt;" suffix of generic names.
					/// </summary>
					public int Compare(object objA, object objB) {
						return (objA is string) ? ((string)objA).CompareTo(((AbstractListItem)objB).DisplayText) : ((AbstractListItem)objA).DisplayText.CompareTo(objB is string ? (string)objB : ((AbstractListItem)objB).DisplayText);
					}
					#endregion
				}

				public static readonly IComparer Comparer=new PrivateComparer();

				#region IListWindowItem Members
				public abstract string Text {
					get;
				}

				public abstract string Description {
					get;
				}

				/// <summary>
				/// Each row is the icon width plus 4 wide and as tall as the larger of the font
				/// height plus 2 and the icon height. RefreshWindowSize uses the same row height to
				/// size the window.
				/// </summary>
				public void Measure(WinForms.Editor.ListWindow window, MELMEREN.Windows.Forms.ListBoxMeasureItemEventArgs e) {
					Size iconSize=((MemberListWindow)window).classBrowserIconService.ImageList.ImageSize;
					e.ItemWidth=iconSize.Width+4;
					e.ItemHeight=Math.Max(window.Font.Height+2, iconSize.Height);
				}

				/// <summary>
				/// The icon is drawn at the row's left edge. The rest of the row, moved past the
				/// icon and inset by 2 on each side, gets the selection background and focus
				/// rectangle. The text starts 2 pixels further in, 4 pixels past the icon.
				/// </summary>
				public void Draw(WinForms.Editor.ListWindow window, MELMEREN.Windows.Forms.ListBoxDrawItemEventArgs e) {
					IClassBrowserIconService classBrowserIconService=((MemberListWindow)window).classBrowserIconService;
					Size iconSize=classBrowserIconService.ImageList.ImageSize;
					Rectangle itemRect=e.Bounds;
					classBrowserIconService.ImageList.Draw(e.Graphics, itemRect.Location, this.DisplayImageIndex);
					itemRect.X+=iconSize.Width;
					itemRect.Inflate(-2, 0);
					if ((e.State & DrawItemState.Selected)!=0) {
						using (Brush backBrush=new SolidBrush(e.BackColor))
							e.Graphics.FillRectangle(backBrush, itemRect);
					}
					// The focus rectangle is drawn only when the item has focus and NoFocusRect is
					// not set.
					if ((e.State & (DrawItemState.Focus | DrawItemState.NoFocusRect))==DrawItemState.Focus)
						ControlPaint.DrawFocusRectangle(e.Graphics, itemRect, e.ForeColor, e.BackColor);
					itemRect.X+=2;
					MELMEREN.Win32.Utilities.GDIDrawText(e.Graphics,
						window.Font,
						this.DisplayText,
						itemRect,
						e.ForeColor,
						Color.Transparent,
						MELMEREN.Win32.Utilities.DrawTextFlags.NoPrefix |
						MELMEREN.Win32.Utilities.DrawTextFlags.SingleLine |
						MELMEREN.Win32.Utilities.DrawTextFlags.VCenter,
						0, 0, 0
					);
				}
				#endregion

				protected abstract int DisplayImageIndex {
					get;
				}
				
				protected abstract string DisplayText {
					get;
				}
			}
			/// <summary>
			/// Row for a name without ambiguity. It shows the representant's name and icon, and a
			/// description holding the count of further overloads and the XML doc summary.
			/// </summary>
			public class RegularListItem : AbstractListItem {
				private readonly CodeCompletion.ObjectResolutionItem resolutionItem;
				private readonly int moreOverloadCount;
				/// <summary>
				/// -1 means the icon has not been looked up yet; the first read of
				/// DisplayImageIndex caches the service's answer.
				/// </summary>
				private int displayImageIndex=-1;
				
				public RegularListItem(CodeCompletion.ObjectResolutionItem resolutionItem, int moreOverloadCount) {
					this.resolutionItem=resolutionItem;
					this.moreOverloadCount=moreOverloadCount;
				}

				public override string Text {
					get {
						return this.resolutionItem.Object.Name;
					}
				}

				public override string Description {
					get {
						StringBuilder builder=new StringBuilder();
						// The description is rebuilt on every read, and the XML documentation
						// reader is disposed as soon as the summary is written.
						CodeCompletionUIFormatting.FormatHeader(builder, this.resolutionItem, this.moreOverloadCount, -1, true, false);
						using (System.Xml.XmlReader xmlDocumentationReader=this.resolutionItem.Object.XmlDocumentation) {
							CodeCompletionUIFormatting.FormatXmlDocSummary(builder, xmlDocumentationReader, true);
						}
						return builder.ToString();
					}
				}

				protected override int DisplayImageIndex {
					get {
						if (this.displayImageIndex<0) {
							IClassBrowserIconService classBrowserIconService=(IClassBrowserIconService)XServiceManager.Services.GetService(typeof(IClassBrowserIconService));
							displayImageIndex=classBrowserIconService.GetIcon(this.resolutionItem.Object);
						}
						return displayImageIndex;
					}
				}
				
				protected override string DisplayText {
					get {
						// Generic names get "<>" appended, so they sort and display apart from the
						// non-generic row of the same name; Text keeps the bare name.
						if (this.resolutionItem.Object.TypeParameters.Count>0) {
							return this.resolutionItem.Object.Name+"<>";
						}
						return this.resolutionItem.Object.Name;
					}
				}
			}
			/// <summary>
			/// Row for a name whose items have conflicting classifications. It shows the service's
			/// error icon and a description listing the header of every candidate.
			/// </summary>
			public class AmbiguityListItem : AbstractListItem {
				private readonly string name;
				private readonly bool generic;
				private readonly IEnumerable resolutionItems;
				public AmbiguityListItem(string name, bool generic, IEnumerable resolutionItems) {
					this.name=name;
					this.generic=generic;
					this.resolutionItems=resolutionItems;
				}
				public override string Text {
					get {
						return this.name;
					}
				}
				public override string Description {
					get {
						StringBuilder builder=new StringBuilder();
						// The backslash sequences are style markers written into the description
						// text; they make the name bold and then switch back to regular.
						builder.AppendFormat("({0}: \\style:Bold\\{1}\\style:Regular\\)", CodeCompletionUIFormatting.AmbiguousNameText, this.name);
						foreach (CodeCompletion.ObjectResolutionItem resolutionItem in this.resolutionItems) {
							builder.Append("\n    ");
							CodeCompletionUIFormatting.FormatHeader(builder, resolutionItem, 0, -1, false, false);
						}
						return builder.ToString();
					}
				}
				/// <summary>
				/// Looked up on every read; unlike RegularListItem, the index is not cached.
				/// </summary>
				protected override int DisplayImageIndex {
					get {
						IClassBrowserIconService classBrowserIconService=(IClassBrowserIconService)XServiceManager.Services.GetService(typeof(IClassBrowserIconService));
						return classBrowserIconService.ErrorIndex;
					}
				}
				protected override string DisplayText {
					get {
						return this.generic ? this.name+"<>" : this.name;
					}
				}
			}

			private readonly MemberListKeyboardController parentKbController;
			private readonly ParameterListKeyboardController parameterKbController;
			/// <summary>
			/// Resolved once per window. Measure, Draw and RefreshWindowSize read its ImageList.
			/// </summary>
			private readonly IClassBrowserIconService classBrowserIconService=(IClassBrowserIconService)XServiceManager.Services.GetService(typeof(IClassBrowserIconService));
			
			public MemberListWindow(MemberListKeyboardController parentKbController, ParameterListKeyboardController parameterKbController) {
				if (parentKbController==null) throw new ArgumentNullException("parentKbController");
				if (parameterKbController==null) throw new ArgumentNullException("parameterKbController");
				this.parentKbController=parentKbController;
				this.parameterKbController=parameterKbController;
			}

			/// <summary>
			/// Sizes the window for at most 10 visible rows. With 25 items, a 13-pixel font and
			/// 16-pixel icons, the client height is 10 × max(15, 16) = 160. The width is 200, or
			/// the system minimum window width less the borders if that is larger.
			/// </summary>
			public void RefreshWindowSize() {
				Rectangle windowBorders=TranslateClientToWindowRect(Rectangle.Empty);
				Size windowMinSize=SystemInformation.MinimumWindowSize;
				Size size=new Size(200, Math.Min(Items.Count, 10)*Math.Max(Font.Height+2, this.classBrowserIconService.ImageList.ImageSize.Height));
				// Shifts the window left by the icon width plus 4, adjusted by windowBorders.Left.
				// Since Draw starts the text 4 pixels past the icon, the item text lines up with
				// the anchor.
				AnchorOffset=new Point(windowBorders.Left-this.classBrowserIconService.ImageList.ImageSize.Width-4, 0);
				ClientSize=new Size(Math.Max(size.Width, windowMinSize.Width-windowBorders.Width), size.Height);
			}

			protected override void OnSelectionConfirming(WinForms.Editor.IListWindowItem item, bool autoContinue, ref string completionText) {
			}

			protected override void OnSelectionConfirmed(WinForms.Editor.IListWindowItem item, bool autoContinue, string completionText) {
			}
		}

		/// <summary>
		/// Keyboard side of parameter info. Ctrl+Shift+Space shows it at once, and the characters (
		/// ) , &lt; &gt; [ ] show or refresh it after the delay when automatic listing is on. It
		/// lazily owns the parameter window and its timer and disposes both.
		/// </summary>
		private class ParameterListKeyboardController : DisposableObject, WinForms.Editor.IKeyboardController {
			public static readonly int DefaultPriority=-10;
			private readonly Timer delayTimer;
			private readonly TextEditorBase editor;
			private bool autoEnabled=true;
			private int autoDelay=500;
			private ParamsListWindow listWindow;

			public ParameterListKeyboardController(TextEditorBase editor) {
				this.editor=editor;
				this.delayTimer=new Timer();
				this.delayTimer.Tick+=new EventHandler(delayTimer_Tick);
			}

			protected override void Dispose(bool disposing) {
				if (disposing)
				{
					if (listWindow!=null) {
						listWindow.Dispose();
						listWindow=null;
					}
					this.delayTimer.Dispose();
				}
				base.Dispose (disposing);
			}

			#region IKeyboardController Members

			#region IKeyboardController Members
			public bool IsAwaited(WinForms.Editor.TextEditor editor, Keys keyData) {
				switch (keyData) {
					case Keys.Space|Keys.Shift|Keys.Control:
						return true;
					default:
						return false;
				}
			}
			#endregion

			#region IKeyboardController Members
			public bool IsAwaited(WinForms.Editor.TextEditor editor, char charCode, Keys modifierKeys) {
				// As with the member list, any modifier state except Control alone counts.
				if (modifierKeys!=Keys.Control) switch (charCode) {
					case '(':
					case ')':
					case ',':
					case '<':
					case '>':
					case '[':
					case ']':
						return true;
				}
				return false;
			}
			#endregion

			#region IKeyboardController Members
			public WinForms.Editor.KeyboardProcessResult ProcessDown(WinForms.Editor.TextEditor editor, Keys keyData, bool alreadyProcessed) {
				// Only a Ctrl+Shift+Space not already handled is consumed; every other key passes
				// along the chain.
				if (!alreadyProcessed) {
					switch (keyData) {
						case Keys.Space|Keys.Shift|Keys.Control:
							ShowParameterList(false, true);
							return WinForms.Editor.KeyboardProcessResult.Processed;
					}
				}
				return WinForms.Editor.KeyboardProcessResult.ContinueChain;
			}
			#endregion

			#region IKeyboardController Members
			public WinForms.Editor.KeyboardProcessResult ProcessUp(WinForms.Editor.TextEditor editor, Keys keyData, bool alreadyProcessed) {
				return WinForms.Editor.KeyboardProcessResult.ContinueChain;
			}
			#endregion

			#region IKeyboardController Members
			public WinForms.Editor.KeyboardProcessResult ProcessChar(WinForms.Editor.TextEditor editor, char charCode, Keys modifierKeys, bool alreadyProcessed) {
				// Each of these characters re-resolves the parameter list, which hides the window
				// when the new resolution comes back empty. Other characters leave a pending timer
				// running.
				if (modifierKeys!=Keys.Control) switch (charCode) {
					case '(':
					case ')':
					case ',':
					case '<':
					case '>':
					case '[':
					case ']':
						this.delayTimer.Stop();
						if (autoEnabled)
							ShowParameterList(true, false);
						break;
				}
				return WinForms.Editor.KeyboardProcessResult.ContinueChain;
			}
			#endregion

			#endregion

			public bool AutoEnabled {
				get {
					return autoEnabled;
				}
				set {
					autoEnabled=value;
				}
			}

			public int AutoDelay {
				get {
					return this.autoDelay;
				}
				set {
					this.autoDelay=value;
				}
			}

			private delegate void ShowParameterListDelegate(bool autoInvoked);

			/// <summary>
			/// Same scheduling as the member list: the timer when a delay applies, otherwise a
			/// BeginInvoke post. The timer path shows with autoInvoked true.
			/// </summary>
			public void ShowParameterList(bool autoInvoked, bool ignoreAutoDelay) {
				this.delayTimer.Stop();
				if (!ignoreAutoDelay && this.autoDelay!=0) {
					this.delayTimer.Interval=this.autoDelay;
					this.delayTimer.Start();
				} else {
					this.editor.BeginInvoke(new ShowParameterListDelegate(this.ShowParameterListImpl), new object[] {autoInvoked});
				}
			}

			private void ShowParameterListImpl(bool autoInvoked) {
				Cursor.Current=Cursors.WaitCursor;
				try {
					EnsureWindowCreated();
					MELMEREN.SourceCode.TextCoordinates start;
					MELMEREN.SourceCode.TextCoordinates end;
					int currentParameterIndex;
					MELMEREN.SourceCode.TextCoordinates parStart;
					MELMEREN.SourceCode.TextCoordinates parEnd;
					bool genericTypeArguments;
					// Resolution starts from the clipped caret. The visible span comes back in
					// start and end, and the span of the current parameter in parStart and parEnd;
					// both are handed to the window below.
					Populate(this.editor.GetParameterListInformation(this.editor.Document.ClipCoordinates(this.editor.Controller.TextCursor.Coordinates), out start, out end, out currentParameterIndex, out parStart, out parEnd, out genericTypeArguments), currentParameterIndex, genericTypeArguments);
					if (listWindow.Items.Count==0) {
						this.listWindow.Hide();
						if (!autoInvoked) XApplicationUtility.Beep();
						return;
					}
					listWindow.AnchorCoordinates=start;
					// The selected overload resets to the first entry only when the window opens,
					// so a refresh while it is visible keeps the overload the user chose.
					if (!this.listWindow.Visible)
						this.listWindow.SelectedIndex=0;
					this.listWindow.VisibilityRegionSet(start, end);
					this.listWindow.ParameterRegionSet(parStart, parEnd);
					this.listWindow.Show();
				} finally {
					Cursor.Current=Cursors.Default;
				}
			}

			/// <summary>
			/// Built once. Its keyboard controller is registered at priority 9, one below the
			/// member list window's 10.
			/// </summary>
			private void EnsureWindowCreated() {
				if (listWindow==null) {
					this.listWindow=new ParamsListWindow(this);
					this.listWindow.Editor=this.editor;
					this.editor.AddKeyboardController(this.listWindow.KeyboardController, 9);
				}
			}

			/// <summary>
			/// Stopping first makes each timer start produce a single show.
			/// </summary>
			private void delayTimer_Tick(object sender, EventArgs e) {
				this.delayTimer.Stop();
				ShowParameterListImpl(true);
			}

			/// <summary>
			/// Builds one row per distinct signature between BeginUpdate and EndUpdate, so the list
			/// changes in one batch. An empty resolution leaves the list empty, and the caller then
			/// hides the window.
			/// </summary>
			private void Populate(CodeCompletion.ICodeCompletionNameResolution resolution, int currentParameterIndex, bool genericTypeArguments) {
				this.listWindow.BeginUpdate();
				try {
					this.listWindow.Items.Clear();
					if (resolution.Count==0) return;

					ItemBuilder itemBuilder=new ItemBuilder();
					itemBuilder.Initialize();
					foreach(CodeCompletion.ICodeCompletionObjectResolution objectResolution in resolution) {
						foreach(CodeCompletion.ObjectResolutionItem resolutionItem in objectResolution) {
							if (this.editor.IsEditorBrowsable(resolutionItem.Object)) {
								// For explicit generic type arguments, candidates without type
								// parameters are skipped; otherwise every browsable candidate is
								// kept.
								if (!genericTypeArguments || resolutionItem.Object.TypeParameters.Count!=0)
									itemBuilder.Add(resolutionItem);
							}
						}
					}
					itemBuilder.OutputParameterListItems(this.listWindow.Items);
					this.listWindow.ParameterIndex=currentParameterIndex;
				} finally {
					this.listWindow.EndUpdate();
				}
			}
		}

		private class ParamsListWindow : WinForms.Editor.ParameterListWindow {
			private readonly ParameterListKeyboardController parentKbController;

			public ParamsListWindow(ParameterListKeyboardController parentKbController) {
				if (parentKbController==null) throw new ArgumentNullException("parentKbController");
				this.parentKbController=parentKbController;
			}

			/// <summary>
			/// Leaving either the visibility region or the parameter region schedules a fresh
			/// resolve through the controller. It counts as automatic, so an empty result hides the
			/// window without a beep.
			/// </summary>
			protected override void OnVisibilityRegionEscaped(TextPointCoordinatesEventArgs e) {
				base.OnVisibilityRegionEscaped (e);
				this.parentKbController.ShowParameterList(true, false);
			}

			protected override void OnParameterRegionEscaped(TextPointCoordinatesEventArgs e) {
				base.OnParameterRegionEscaped (e);
				this.parentKbController.ShowParameterList(true, false);
			}

			public class ParamsListWindowItem : WinForms.Editor.IParameterListWindowItem {
				private readonly CodeCompletion.ObjectResolutionItem resolutionItem;
				
				public ParamsListWindowItem(CodeCompletion.ObjectResolutionItem resolutionItem) {
					if (resolutionItem==null) throw new ArgumentNullException("resolutionItem");
					this.resolutionItem=resolutionItem;
				}

				public void AppendText(StringBuilder output, int parameterIndex) {
					CodeCompletionUIFormatting.FormatHeader(output, this.resolutionItem, 0, parameterIndex, false, false);
				}

				public void AppendDocumentationText(StringBuilder output, int parameterIndex) {
					CodeCompletion.CodeCompletionClassification classification=this.resolutionItem.Object.Classification;
					if (CodeCompletion.Utility.IsFormalParametrized(classification)) {
						CodeCompletion.ICodeCompletionParameters formalParameters=this.resolutionItem.Object.FormalParameters;
						// An index outside the formal parameters yields no parameter, and the
						// documentation is then formatted with an empty parameter name. For
						// example, index 2 on a method with two parameters gives no parameter.
						// Objects without formal parameters append nothing.
						CodeCompletion.ICodeCompletionObject formalParameter=(parameterIndex<0 || parameterIndex>=formalParameters.Count) ? null : formalParameters[parameterIndex];
						using (System.Xml.XmlReader xmlDocumentationReader=this.resolutionItem.Object.XmlDocumentation) {
							CodeCompletionUIFormatting.FormatXmlMethodDoc(output, xmlDocumentationReader, (formalParameter==null) ? string.Empty : formalParameter.Name, true);
						}
					}
				}
			}
		}
	}
}
