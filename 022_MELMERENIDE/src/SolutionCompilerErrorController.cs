/*
 * Applies a project's build errors to the open editors and replaces compiler error texts with
 * localized ones. The controller subscribes to build info from each project in the assigned
 * solution, including projects inserted later. New build info, which may arrive off the UI thread,
 * is marshalled to the main window. There, each open document's editors get the errors that belong
 * to its source file, and the debugger's output listeners get the non-warning errors. A user
 * setting, on by default, keeps a dirty tracker on the solution that clears every highlight once
 * the tracker reports the solution dirty.
 */
namespace MELMEREN.IDE {
    using System;
    using System.Windows.Forms;
    using System.CodeDom.Compiler;
    using System.Threading;
    using System.Collections.Generic;
    using System.Text;
    using MELMEREN.Localization;
    using MELMEREN.IDE.Services;
    using MELMEREN.IDE.DocumentManagement;
    using MELMEREN.SourceCode;
    using MELMEREN.SourceCode.Languages;
    using static MELMEREN.SourceCode.UserData.DataObject;
    using MELMEREN.SourceCode.Project;
    using MELMEREN.XUtility;

    internal class SolutionCompilerErrorController : AbstractXService, ICompilerErrorLocalizatorService {
        private const string __RemoveCompilerErrorAfterEdit     = "RemoveCompilerErrorAfterEdit";
        private const string __Documents__Behavior              = @"Documents\Behavior";

        private IDEBackground ide;
        private IPropertyService        propertyService;
        private XUserSettings.Key       documentBehavior;

        /// <summary>
        /// A one-slot handoff holding the project whose build info is waiting to be shown. It is
        /// filled before the handler runs and cleared by the handler.
        /// </summary>
        private object sender;
        /// <summary>
        /// The final call passes a null setting name, which applies the current
        /// RemoveCompilerErrorAfterEdit value at once. Because no solution is set yet, this can
        /// only clear an existing tracker.
        /// </summary>
        public SolutionCompilerErrorController( IDEBackground ide ) : base() {
            this.ide = ide;
            propertyService         = ( IPropertyService ) XServiceManager.Services[ typeof( IPropertyService ) ];
            documentBehavior        = propertyService.RootKey.OpenSubKey( __Documents__Behavior );
            documentBehavior.KeyValueChanged        += documentBehavior_KeyValueChanged;

            documentBehavior_KeyValueChanged( null, new XUserSettingsKeyValueEventArgs( documentBehavior, null ) );
        }
        public IDEBackground Ide {
            get {
                return ide;
            }
        }

        /// <summary>
        /// Reads the project from the handoff slot, not from the sender argument, and empties the
        /// slot so the next build's notification can claim it.
        /// </summary>
        private void OnBuildInfoAvailable( object sender, EventArgs e ) {
            Project project         = ( Project ) this.sender;
            this.sender             = null;

            if( project != null && ide != null && ide.Documents != null ) {

                if( project.LastBuildInfo != null && project.LastBuildInfo.Errors != null ) {
                    foreach( IDocument document in ide.Documents ) {
                        if( document != null ) {
                            // Each document gets only the errors whose file name the code
                            // navigator matches to the document's build source file. A document
                            // with no matching errors gets an empty array, which clears its
                            // earlier highlights.
                            List<CompilerError> errors = new List<CompilerError>();
                            foreach( CompilerError error in project.LastBuildInfo.Errors ) {
                                if( ide.CodeNavigator.IsBuildSourceFile( document.BuildSourceFile, error.FileName ) ) {
                                    errors.Add( error );
                                }
                            }
                            CompilerError[] errorArray = errors.ToArray();
                            if( document.Editors != null ) {
                                foreach( IDocumentEditor editor in document.Editors ) {
                                    if( editor != null ) {
                                        editor.HighlightCompilerError( errorArray );
                                    }
                                }
                            }
                        }
                    }
                }

                // A failed build says so in the debugger's output, with the compiler's messages.
                if( project.LastBuildInfo != null && project.LastBuildInfo.Errors.HasErrors && ide.Debugger != null ) {
                    // Every output listener receives one localized line per error, made from the
                    // project name and the error text. Warnings are skipped.
                    foreach( MELMEREN.IDE.Debugger.IOutputListener listener in ide.Debugger.OutputListeners ) {
                        foreach( CompilerError error in project.LastBuildInfo.Errors ) {
                            if( !error.IsWarning ) {
                                listener.OutputWriter.WriteLine( LocalizationManager.GetString( "MELMEREN.IDE.SolutionCompilerErrorController.BuildError", project.Name, error.ErrorText ) );
                            }
                        }
                    }
                }

                // Tracking restarts after each build's highlights are applied, so the later edit
                // that clears them is counted from this build.
                if( removeCompilerErrorIsDirtyTracker != null ) {
                    removeCompilerErrorIsDirtyTracker.ResetTracker();
                }
            }
        }
        /// <summary>
        /// If a main window exists and needs an invoke, the work is posted to it, but only while
        /// its handle exists and it is not disposed. Otherwise the notification is dropped.
        /// </summary>
        private void project_BuildInfoAvaiable( object sender, EventArgs e ) {

            if( ide.MainWindow != null && ide.MainWindow.InvokeRequired ) {
                if( ide.MainWindow.IsHandleCreated && !ide.MainWindow.IsDisposed ) {
                    // Waits in 200 ms steps until the slot is empty and then claims it atomically.
                    // A second build that arrives before the UI thread has handled the first
                    // therefore blocks here instead of overwriting it.
                    while( Interlocked.CompareExchange( ref this.sender, sender, null ) != null ) {
                        Thread.Sleep( 200 );
                    }
                    ide.MainWindow.BeginInvoke( new EventHandler( OnBuildInfoAvailable ), new object[] { sender, e } );
                }
            }
            else {
                // On the UI thread, or with no main window, the slot is filled and the handler
                // runs directly.
                this.sender = sender;
                OnBuildInfoAvailable( sender, e );
            }
        }

        Solution solution;
        public Solution Solution {
            get {
                return solution;
            }
            set {
                if( solution != value ) {
                    // Handlers are removed from the old solution's collection and from each of its
                    // projects before the new solution is subscribed, so no project notifies
                    // twice.
                    if( solution != null ) {
                        solution.Projects.Removed     -= Projects_Removed;
                        solution.Projects.Inserted    -= Projects_Inserted;
                        foreach( Project p in solution.Projects ) {
                            p.BuildInfoAvailable        -= project_BuildInfoAvaiable;
                        }
                    }
                    solution = value;
                    if( value != null ) {
                        solution.Projects.Removed     += Projects_Removed;
                        solution.Projects.Inserted    += Projects_Inserted;
                        foreach( Project p in solution.Projects ) {
                            p.BuildInfoAvailable        += project_BuildInfoAvaiable;
                        }
                    }

                    // Re-applies the setting so the dirty tracker is recreated for the new
                    // solution, or dropped if there is none.
                    documentBehavior_KeyValueChanged( this, new XUserSettingsKeyValueEventArgs( documentBehavior, null ) );
                }
            }
        }

        private void Projects_Inserted( object sender, CollectionChangeArgs e ) {
            ( ( Project ) e.Item ).BuildInfoAvailable      += project_BuildInfoAvaiable;
        }

        private void Projects_Removed( object sender, CollectionChangeArgs e ) {
            ( ( Project ) e.Item ).BuildInfoAvailable      -= project_BuildInfoAvaiable;
        }

        /// <summary>
        /// Rewrites error.ErrorText in place from a localized template, if one is found. Text
        /// inside single quotes in the original message is substituted for each {param} in the
        /// template, in order. Errors with no error number are left untouched.
        /// </summary>
        public void Localize( CompilerError error, ILanguage currentLanguage ) {
            if( error.ErrorNumber != null && error.ErrorNumber.Length > 0 ) {

                string basicPath                = currentLanguage.CompilerName;

                // The key is built from the language's compiler name and the error number, e.g.
                // MELMEREN.<compiler>.<number>.
                string key                      = "MELMEREN." + basicPath + "." + error.ErrorNumber;

                string value                    = null;

                // The position of the first quote decides whether the message has parameters to
                // carry over.
                int firstParamStart             = error.ErrorText.IndexOf( '\'' );
                string localizationString       = LocalizationManager.GetString( key, false );
                // The only case skipped is a message without quotes whose template expects
                // {param}. That error keeps its compiler text, because there is nothing to fill
                // the placeholders.
                if( firstParamStart != -1 || ( localizationString == null || localizationString.IndexOf( "{param}" ) == -1 ) ) {

                    if( firstParamStart != -1 ) {
                        
                        // navajdi vsetky moznosti 'xx'
                        List<string> parameters     = new List<string>();

                        int firstParamEnd           = -1;
                        // Collects the text between each pair of quotes. For "name 'foo' not in
                        // 'Bar'" the parameters are foo and Bar. An unclosed last quote takes the
                        // rest of the text, so "x 'abc" yields abc.
                        while( firstParamStart != -1 ) {
                            firstParamEnd           = error.ErrorText.IndexOf( '\'', firstParamStart + 1 );
                            if( firstParamEnd != -1 ) {
                                parameters.Add( error.ErrorText.Substring( firstParamStart + 1, ( firstParamEnd - firstParamStart ) - 1 ) );
                                firstParamStart         = error.ErrorText.IndexOf( '\'', firstParamEnd + 1 );
                            }
                            else {
                                parameters.Add( error.ErrorText.Substring( firstParamStart + 1 ) );
                                firstParamStart         = -1;
                            }
                        }       

                        // prevod
                        if( localizationString != null ) {
                            StringBuilder sb    = new StringBuilder();
                            int start           = 0;
                            int end             = localizationString.IndexOf( "{param}" );
                            int paramCounter    = 0;
                            // Stops at whichever runs out first. Surplus placeholders stay in the
                            // text literally, and surplus parameters are dropped. For example,
                            // "Name {param} missing in {param}" with foo and Bar gives "Name foo
                            // missing in Bar".
                            while( end != -1 && paramCounter < parameters.Count ) {
                                sb.Append( localizationString.Substring( start, ( end - start ) ) );
                                sb.Append( parameters[ paramCounter ++ ] );

                                // 7 is the length of "{param}", so copying resumes just after the
                                // placeholder.
                                start   = end + 7;
                                end     = localizationString.IndexOf( "{param}", start );
                            }
                            sb.Append( localizationString.Substring( start ) );

                            value   = sb.ToString();
                        }
                    }
                    else {
                        // A message without quotes takes the template as it is. If the template is
                        // null, value stays null and the text is kept.
                        value   = localizationString;
                    }
                }

                if( value != null ) {
                    error.ErrorText     = value;
                }
            }
        }

        private void documentBehavior_KeyValueChanged( object sender, XUserSettingsKeyValueEventArgs e ) {
            // A null name stands for a full refresh: both the constructor and the Solution setter
            // pass one to apply the setting.
            if( e.Name == null || e.Name == __RemoveCompilerErrorAfterEdit ) {
                // The setting defaults to true when it is not stored.
                bool removeCompilerErrorAfterEdit = e.Key.GetBooleanValue( __RemoveCompilerErrorAfterEdit, true );

                if( removeCompilerErrorAfterEdit && solution != null ) {
                    // Any previous tracker is disposed before a new one is built on the current
                    // solution, so only one tracker ever raises the clearing event.
                    if( removeCompilerErrorIsDirtyTracker != null ) {
                        removeCompilerErrorIsDirtyTracker.Dispose();
                    }
                    removeCompilerErrorIsDirtyTracker   = new SolutionIsDirtyTracker( solution );
                    removeCompilerErrorIsDirtyTracker.UpdateTracker( null );
                    removeCompilerErrorIsDirtyTracker.IsDirtyTrackedChanged += removeCompilerErrorIsDirtyTracker_IsDirtyTrackedChanged;
                }
                // Turning the setting off disposes and forgets the tracker, so edits no longer
                // clear highlights.
                if( !removeCompilerErrorAfterEdit && removeCompilerErrorIsDirtyTracker != null ) {
                    removeCompilerErrorIsDirtyTracker.Dispose();
                    removeCompilerErrorIsDirtyTracker   = null;
                }
            }
        }

        private SolutionIsDirtyTracker removeCompilerErrorIsDirtyTracker;

        /// <summary>
        /// Acts only when the tracker reports the solution dirty. It then passes an empty error
        /// array to every editor of every open document, which removes the build-error highlights.
        /// </summary>
        private void removeCompilerErrorIsDirtyTracker_IsDirtyTrackedChanged( object sender, EventArgs e ) {
            if( solution != null && removeCompilerErrorIsDirtyTracker.IsDirtyTracked ) {
                CompilerError[] emptyErrors = new CompilerError[ 0 ];
                foreach( Project project in solution.Projects ) {
                    if( project != null ) {
                        foreach( IDocument document in ide.Documents ) {
                            foreach( IDocumentEditor editor in document.Editors ) {
                                editor.HighlightCompilerError( emptyErrors );
                            }
                        }
                    }
                }
            }
        }
    }
}
