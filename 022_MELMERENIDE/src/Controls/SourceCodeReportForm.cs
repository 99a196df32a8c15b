/*
 * Shows a dialog that lists project reports in a sorted list with two columns: an icon and a
 * message. Setting Reports rebuilds the list. Each report is wrapped in a nested list item that
 * takes an icon from the shared menu icon service and builds a localized message from the report's
 * subtype. The message column is resized to fill the list's client width whenever the list resizes
 * and after the UI texts are re-localized. The image box beside the explanation is painted with
 * the system warning icon.
 */
namespace MELMEREN.IDE.Controls {
    using System;
    using System.Windows.Forms;
    using System.Drawing;
    using MELMEREN.Windows.Forms;
    using MELMEREN.SourceCode;
    using MELMEREN.SourceCode.Project;
    using MELMEREN.SourceCode.UserData;
    using MELMEREN.Localization;
    using MELMEREN.IDE.Services;
    using MELMEREN.XUtility;

    [PersistFormKey( "MELMEREN.IDE.Controls.SourceCodeReportForm" )]
    public class SourceCodeReportForm : PersistFloatingForm {
        private Label lblExplanation;
        private PictureBox stopImage;
        private EtchedControl etchedControl1;
        private MELMEREN.Windows.Forms.SortedListView lvErrors;
        private ColumnHeader columnHeaderErrorText;
        private ColumnHeader columnHeaderIcon;
        private Button btnOK;

        private IMenuIconService menuIconService;

        /// <summary>
        /// One shared font for every report row. Each ReportListViewItem takes it from its owning
        /// form.
        /// </summary>
        private Font itemsFont = MELMEREN.XUtility.XFontUtility.CreateFont( "Tahoma", 8 );

        /// <summary>
        /// The icon service is fetched before InitializeComponent, and its image list is attached
        /// only after lvErrors exists. Report rows and their ImageIndex values depend on that list.
        /// </summary>
        public SourceCodeReportForm() {
            menuIconService = ( IMenuIconService ) XServiceManager.Services.GetService( typeof( IMenuIconService ) );
            InitializeComponent();
            stopImage.Paint += new PaintEventHandler( stopImage_Paint );
            lvErrors.SmallImageList = menuIconService.Icons.ImageList;
        }
        /// <summary>
        /// ResizeColumns runs after the header text is replaced, so the message column fills the
        /// space left beside the icon column.
        /// </summary>
        protected override void OnLocalizationChanged( EventArgs e ) {
            base.OnLocalizationChanged( e );

            Text                            = GetString( "Text" );
            lblExplanation.Text             = GetString( "lblExplanation.Text" );
            columnHeaderErrorText.Text      = GetString( "columnErrorText.HeaderText" );
            btnOK.Text                      = GetString( "btnOK.Text" );
            ResizeColumns();
        }
        private void InitializeComponent() {
            this.lblExplanation = new System.Windows.Forms.Label();
            this.stopImage = new System.Windows.Forms.PictureBox();
            this.etchedControl1 = new MELMEREN.Windows.Forms.EtchedControl();
            this.lvErrors = new MELMEREN.Windows.Forms.SortedListView();
            this.columnHeaderIcon = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderErrorText = new System.Windows.Forms.ColumnHeader();
            this.btnOK = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblExplanation
            // 
            this.lblExplanation.Anchor = (AnchorStyles.Top | AnchorStyles.Left ) | AnchorStyles.Right;
            this.lblExplanation.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.lblExplanation.Font = MELMEREN.XUtility.XFontUtility.CreateFont( "Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 238);
            this.lblExplanation.Location = new System.Drawing.Point( 64, 24 );
            this.lblExplanation.Name = "lblExplanation";
            this.lblExplanation.Size = new System.Drawing.Size( 560, 28 );
            this.lblExplanation.TabIndex = 1;
            // 
            // stopImage
            // 
            this.stopImage.Location = new System.Drawing.Point( 16, 16 );
            this.stopImage.Name = "stopImage";
            this.stopImage.Size = new System.Drawing.Size( 32, 32 );
            this.stopImage.TabIndex = 2;
            this.stopImage.TabStop = false;
            // 
            // etchedControl1
            // 
            this.etchedControl1.Anchor = (AnchorStyles.Top | AnchorStyles.Left ) | AnchorStyles.Right;
            this.etchedControl1.EtchedStyle = MELMEREN.Windows.Forms.EtchedStyle.Horizontal;
            this.etchedControl1.Location = new System.Drawing.Point( 8, 56 );
            this.etchedControl1.Name = "etchedControl1";
            this.etchedControl1.Size = new System.Drawing.Size( 624, 2 );
            this.etchedControl1.TabIndex = 2;
            // 
            // lvErrors
            // 
            this.lvErrors.Anchor = ( ( ( ( AnchorStyles.Top | AnchorStyles.Bottom )
                        | AnchorStyles.Left )
                        | AnchorStyles.Right ) );
            this.lvErrors.Columns.AddRange( new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderIcon,
            this.columnHeaderErrorText} );
            this.lvErrors.FullRowSelect = true;
            this.lvErrors.Location = new System.Drawing.Point( 16, 72 );
            this.lvErrors.MultiSelect = false;
            this.lvErrors.Name = "lvErrors";
            this.lvErrors.Size = new System.Drawing.Size( 608, 112 );
            this.lvErrors.TabIndex = 3;
            this.lvErrors.View = System.Windows.Forms.View.Details;
            this.lvErrors.Resize += new System.EventHandler( this.lvErrors_Resize );
            // 
            // columnHeaderIcon
            // 
            this.columnHeaderIcon.Text = "";
            this.columnHeaderIcon.Width = 20;
            // 
            // columnHeaderErrorText
            // 
            this.columnHeaderErrorText.Text = "Description";
            this.columnHeaderErrorText.Width = 581;
            // 
            // btnOK
            // 
            this.btnOK.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnOK.Location = new System.Drawing.Point( 544, 197 );
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size( 80, 24 );
            this.btnOK.TabIndex = 0;
            this.btnOK.Text = "OK";
            // 
            // SourceCodeReportForm
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleBaseSize = new System.Drawing.Size( 5, 13 );
            this.ClientSize = new System.Drawing.Size( 640, 235 );
            this.Controls.Add( this.btnOK );
            this.Controls.Add( this.lvErrors );
            this.Controls.Add( this.etchedControl1 );
            this.Controls.Add( this.stopImage );
            this.Controls.Add( this.lblExplanation );
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SourceCodeReportForm";
            this.Text = "Project loading errors";
            this.ResumeLayout( false );

        }
        MELMEREN.SourceCode.Project.Report[] reports;
        /// <summary>
        /// Assigning replaces every row. If the array is null, foreach throws after the list has
        /// already been cleared. BeginUpdate is matched by EndUpdate in the finally block, so the
        /// list redraws even if building a row throws.
        /// </summary>
        public MELMEREN.SourceCode.Project.Report[] Reports {
            get {
                return reports;
            }
            set {
                reports = value;
                lvErrors.BeginUpdate();
                lvErrors.Items.Clear();
                try {
                    ListViewItem item;
                    foreach( Report a in reports ) {
                        item = new ReportListViewItem( this, a );
                        lvErrors.Items.Add( item );
                    }
                }
                finally {
                    lvErrors.EndUpdate();
                }
            }
        }
        /// <summary>
        /// The message column takes all client width not used by the icon column. With a client
        /// width of 604 and an icon column of 20, it becomes 584.
        /// </summary>
        private void ResizeColumns() {
            columnHeaderErrorText.Width = lvErrors.ClientSize.Width - columnHeaderIcon.Width;
        }
        /// <summary>
        /// A row whose first cell has empty text and only shows the icon. The message goes into an
        /// added subitem, which fills the Description column.
        /// </summary>
        private class ReportListViewItem : ListViewItem {
            public ReportListViewItem( SourceCodeReportForm form, Report report ) : base( string.Empty ) {
                this.Font = form.itemsFont;
                UseItemStyleForSubItems = true;

                // Only ReportKind.Error gets the build-error icon. Every other kind gets the
                // build-event icon.
                if( report.Kind == ReportKind.Error ) {
                    ImageIndex = form.menuIconService.Icons.GetImageIndex( "Build.Error" );
                }
                else {
                    ImageIndex = form.menuIconService.Icons.GetImageIndex( "Build.BuildEvent" );
                }

                string message = string.Empty;
                // The more specific subtypes are tested first. Both format the assembly name and
                // version into a localized string, and the version-not-found message also adds the
                // version that was found.
                if( report is AssemblyReference.Report ) {
                    if( report is AssemblyReference.AssemblyNotFoundReport ) {
                        message = LocalizationManager.GetString( "MELMEREN.SourceCode.AssemblyReference.AssemblyNotFoundReport", ( ( AssemblyReference.Report ) report ).AssemblyName, ( ( AssemblyReference.Report ) report ).AssemblyVersion );
                    }
                    else if( report is AssemblyReference.AssemblyVersionNotFoundReport ) {
                        message = LocalizationManager.GetString( "MELMEREN.SourceCode.AssemblyReference.AssemblyVersionNotFoundReport", ( ( AssemblyReference.Report ) report ).AssemblyName, ( ( AssemblyReference.Report ) report ).AssemblyVersion, ( ( AssemblyReference.AssemblyVersionNotFoundReport ) report ).AssemblyFoundVersion );
                    }
                    else {
                        // An unrecognized assembly report subtype is traced and shown as a plain
                        // "name version" text, formatted with the invariant culture.
                        System.Diagnostics.Trace.WriteLine( string.Format( System.Globalization.CultureInfo.InvariantCulture, "SourceCode.Report: uknown AssemblyReference.Report {0}", report.GetType().Name ) );
                        message = string.Format( System.Globalization.CultureInfo.InvariantCulture, "{0} {1}", ( ( AssemblyReference.Report ) report ).AssemblyName, ( ( AssemblyReference.Report ) report ).AssemblyVersion );
                    }
                }
                else {
                    // A report outside the AssemblyReference family falls back to its own ToString
                    // text, and its type name is traced.
                    message = report.ToString();
                    System.Diagnostics.Trace.WriteLine( string.Format( System.Globalization.CultureInfo.InvariantCulture, "SourceCode.Report: uknown {0}", report.GetType().Name ) );
                }
                SubItems.Add( new ListViewSubItem( this, message ) );
            }
        }

        /// <summary>
        /// Draws the warning icon at the top-left of the 32 by 32 image box on each paint.
        /// </summary>
        private void stopImage_Paint( object sender, PaintEventArgs e ) {
            e.Graphics.DrawIcon( SystemIcons.Warning, 0, 0 );
        }

        /// <summary>
        /// Keeps the message column matched to the list width whenever the list is resized.
        /// </summary>
        private void lvErrors_Resize( object sender, EventArgs e ) {
            ResizeColumns();
        }

    }
}
