/*
 * Prints a list of parts as one print job, with one page numbering across all parts and a header
 * drawn on every page. On the first page event of a job, the header may adjust the margins. Each
 * part, in order, then reports its page count and is given its start page in the combined
 * numbering. Every page event finds the part that owns the current page, lets the header draw, and
 * asks that part to print its page using an index relative to the part's start. Copies, collation
 * and a FromPage/ToPage range are handled by repeating or resetting the current page counter, and
 * OnBeginPrint re-arms the first-page layout pass for each new job.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Collections;
using System.Windows.Forms;
using MELMEREN.IDE.Utilities;

namespace MELMEREN.IDE.Printing {
	public class PrintMultiPartDocument : PrintDocument {
		/// <summary>
		/// Copies still to print: counted down per page when not collating, and per full pass over
		/// the range when collating.
		/// </summary>
		int			currentCopy;
		int			currentPartId;
		int			currentPrintingPage;
		int			pageCount;
		/// <summary>
		/// True until the first page event of a job runs the layout pass; OnBeginPrint sets it back
		/// to true.
		/// </summary>
		bool		firstTime = true;
		PrintDocumentHeader    header = new PrintDocumentDefaultHeader ();

		PrintDocumentPartCollection	parts;

		public PrintMultiPartDocument():this(null) {}
		public PrintMultiPartDocument(string documentName) {
			// The default constructor passes null here, so the name always goes through
			// GetSafeFileName.
			DocumentName	= FileNameUtility.GetSafeFileName(documentName);
			parts			= new PrintDocumentPartCollection();
		}

		protected override void OnPrintPage(PrintPageEventArgs e) {
			if (firstTime) {
				firstTime		= false;
				pageCount		= 0;
				
				// Printable area is the page minus the margins: for example, a page 850 wide with
				// left and right margins of 100 gives a width of 650.
				Rectangle bounds	= new Rectangle (
					e.PageSettings.Margins.Left,
					e.PageSettings.Margins.Top,              
					e.PageBounds.Width - (e.PageSettings.Margins.Left + e.PageSettings.Margins.Right),
					e.PageBounds.Height - (e.PageSettings.Margins.Top + e.PageSettings.Margins.Bottom)
					);
					
				PrintPageEventArgs pd = new PrintPageEventArgs (e.Graphics, bounds, e.PageBounds, e.PageSettings);

				// The header keeps its own clone of the page margins taken before
				// OnCalculateMargin runs; that clone is reused on every page to compute the header
				// bounds.
				header.headerMargin = (Margins) pd.PageSettings.Margins.Clone();
				header.headerBoundsMargin = new Rectangle(header.headerMargin.Left, 
					header.headerMargin.Top, 
					e.PageBounds.Width - (header.headerMargin.Left + header.headerMargin.Right), 
					e.PageBounds.Height - (header.headerMargin.Top + header.headerMargin.Bottom));

				header.OnCalculateMargin(pd);

				// Recomputed after the header's margin pass, so any change it made to the page
				// settings' margins shapes the area the parts measure against.
				bounds	= new Rectangle (
					e.PageSettings.Margins.Left, 
					e.PageSettings.Margins.Top,
					e.PageBounds.Width - (e.PageSettings.Margins.Left + e.PageSettings.Margins.Right),
					e.PageBounds.Height - (e.PageSettings.Margins.Top + e.PageSettings.Margins.Bottom));

				pd	= new System.Drawing.Printing.PrintPageEventArgs (e.Graphics, bounds, e.PageBounds, e.PageSettings);
					
				// Start pages accumulate in part order: parts of 3, 0 and 2 pages get starts 0, 3
				// and 3, and pageCount becomes 5. A negative count aborts the job.
				foreach (PrintDocumentPart part in parts) {
					part.InternalStartPageNumber	= pageCount;
					int pgCount	= part.OnCalculatePageCount (pd);
					if(pgCount < 0) throw new ArgumentOutOfRangeException();
					pageCount	+= pgCount;
				}
				
				currentPrintingPage	= 0;
				currentPartId		= 0;

				// FromPage is 1-based and currentPrintingPage is zero-based, so FromPage 2 starts
				// at index 1.
				if(e.PageSettings.PrinterSettings.PrintRange==PrintRange.SomePages) {
					currentPrintingPage=e.PageSettings.PrinterSettings.FromPage-1;
				}

				currentCopy=e.PageSettings.PrinterSettings.Copies;

				if(currentPrintingPage<0) currentPrintingPage=0;
				// A start beyond the last page, including a job with no parts or no pages, ends
				// the job before anything is printed.
				if(currentPrintingPage>=pageCount) {
					e.HasMorePages=false;
					return;
				}
				while(currentPartId + 1 < parts.Count && currentPrintingPage >= parts[currentPartId + 1].InternalStartPageNumber) currentPartId++;
		   }
		   
		   base.OnPrintPage (e);

		   PrintDocumentPart pt = parts[currentPartId];


			// The header bounds are rebuilt on every page from the stored header margins and the
			// current page size.
			header.headerBoundsMargin	= new Rectangle (
			header.headerMargin.Left,
			header.headerMargin.Top,              
			e.PageBounds.Width - (header.headerMargin.Left + header.headerMargin.Right),
			e.PageBounds.Height - (header.headerMargin.Top + header.headerMargin.Bottom)
			);

			Rectangle marginBounds	= new Rectangle (
				e.PageSettings.Margins.Left,
				e.PageSettings.Margins.Top,              
				e.PageBounds.Width - (e.PageSettings.Margins.Left + e.PageSettings.Margins.Right),
				e.PageBounds.Height - (e.PageSettings.Margins.Top + e.PageSettings.Margins.Bottom)
				);
			
			// The part gets its own event args built on the margin bounds; Cancel is copied in and
			// then back out, so either the header or the part can cancel the job.
			PrintPageEventArgs partArgs = new PrintPageEventArgs (e.Graphics, marginBounds, e.PageBounds, e.PageSettings);
			partArgs.Cancel = e.Cancel;
			header.OnPrintHeader (this, pt, partArgs);

			// print the wanted page of the document
			pt.OnPartPrint (currentPrintingPage - pt.InternalStartPageNumber, partArgs);
			e.Cancel = partArgs.Cancel;

		   // Without collation, the same page is repeated until its copies run out: with 3 copies,
		   // each page prints three times before the counter advances.
		   if(e.PageSettings.PrinterSettings.Collate==false) {
				currentCopy--;
				if(currentCopy>0) {
					e.HasMorePages=true;
					return;
				}
				currentCopy=e.PageSettings.PrinterSettings.Copies;
		   }
		   
		   currentPrintingPage++;
		   // ToPage is 1-based and inclusive, so comparing the next zero-based index against it
		   // stops correctly: ToPage 4 ends after index 3.
		   e.HasMorePages = currentPrintingPage < pageCount;
		   if(e.PageSettings.PrinterSettings.PrintRange==PrintRange.SomePages) {
				e.HasMorePages=e.HasMorePages && currentPrintingPage<e.PageSettings.PrinterSettings.ToPage;
		   }
		   while (e.HasMorePages && currentPartId + 1 < parts.Count && currentPrintingPage == parts[currentPartId + 1].InternalStartPageNumber) currentPartId++;

		   // With collation, the end of the range starts another full pass from FromPage (or page
		   // 0) until the copy count reaches zero.
		   if(e.HasMorePages==false && e.PageSettings.PrinterSettings.Collate==true) {
				currentCopy--;
				if(currentCopy!=0) {
					e.HasMorePages=true;
					currentPrintingPage=0;
					if(e.PageSettings.PrinterSettings.PrintRange==PrintRange.SomePages && e.PageSettings.PrinterSettings.FromPage>1) currentPrintingPage=e.PageSettings.PrinterSettings.FromPage-1;
					currentPartId=0;
					while(currentPartId + 1 < parts.Count && currentPrintingPage >= parts[currentPartId + 1].InternalStartPageNumber) currentPartId++;
				}
		   }
		}

		protected override void OnBeginPrint(PrintEventArgs e) {
			base.OnBeginPrint (e);
			// Forces the next OnPrintPage to recount pages and reset the counters for this job.
			firstTime = true;
		}

		protected override void OnEndPrint(PrintEventArgs e) {
			base.OnEndPrint (e);
		}

		// the collection of parts to print
		public PrintDocumentPartCollection PartDocuments {
			get { 
				return parts; 
			}
		}

		// total page counts
		public int PageCount {
			get { 
				return pageCount; 
			}
		}

		// current printing page index in the total pages
		public int CurrentPrintingPage {
			get { 
				return currentPrintingPage; 
			}
		}

		public PrintDocumentHeader PrintDocumentHeader {
			get { 
				return header;
			}
			set { 
				// A null header is replaced by NullHeader, whose overrides draw nothing, so
				// OnPrintPage never has to check for null.
				if (value==null) value = PrintDocumentHeader.NullHeader;
				header				   = value;
			}
		}
	}

	/// <summary>
	/// Typed list of parts; OnValidate rejects any value that is not a PrintDocumentPart on every
	/// insert or set.
	/// </summary>
	public class PrintDocumentPartCollection : CollectionBase {
		public PrintDocumentPart this[int i] {
			get { 
				return (PrintDocumentPart) List[i]; 
			}
			set { 
				List[i] = value; 
			}
		}

		public int Add(PrintDocumentPart point) {
			return List.Add(point);
		}

		public void Insert(int index, PrintDocumentPart value) {
			List.Insert(index,value);
		}

		protected override void OnValidate(object value) {
			if (!(value is PrintDocumentPart)) throw new ArgumentException ("value");
		}
	}

	/// <summary>
	/// Base for printable parts: subclasses override OnCalculatePageCount and OnPartPrint. The
	/// default count of 0 means a part contributes no pages.
	/// </summary>
	public abstract class PrintDocumentPart
	{
		/// <summary>
		/// Written by PrintMultiPartDocument during its layout pass; it is only meaningful after
		/// that pass.
		/// </summary>
		int   startPage;
   
		private string partName;

		/// <summary>
		/// The default constructor for the PrintDocumentPart object.
		/// </summary>
		public PrintDocumentPart()
		{
			partName = FileNameUtility.GetSafeFileName(null);
		}

		/// <summary>
		/// Gets or sets the name of the part.
		/// </summary>
		/// <value>A string which contains the name of the part.</value>
		public virtual string PartName
		{
			get { return partName; }
			set { partName = FileNameUtility.GetSafeFileName(value); }
		}


		/// <summary>
		/// Get the number of pages the part occupies.
		/// </summary>
		protected internal virtual int OnCalculatePageCount(PrintPageEventArgs e) {
			return 0;
		}

		/// <summary>
		/// Print a page of the content.
		/// </summary>
		/// <remarks>
		/// pageIndex is relative to the StartPageNumber.
		/// </remarks>
		protected internal virtual void OnPartPrint(int pageIndex, PrintPageEventArgs e) {
		}

		/// <summary>
		/// Gets or sets the page number where the part starts itself.
		/// </summary>
		internal int InternalStartPageNumber{
			get {
				return startPage; 
			} 
			set {
				startPage = value; 
			}
		}

		/// <summary>
		/// Gets the page number where the part starts itself.
		/// </summary>
		protected int StartPageNumber{
			get {
				return startPage; 
			} 
		}
	}


	/// <summary>
	/// Base for page headers: OnCalculateMargin runs once per job before the parts are measured,
	/// and OnPrintHeader runs on each page before the part prints.
	/// </summary>
	public abstract class PrintDocumentHeader {

		public static readonly PrintDocumentHeader NullHeader = new PrintDocumentNullHeader();

		/// <summary>
		/// Both fields are filled in by PrintMultiPartDocument; HeaderMargin stays null until the
		/// first page of a job.
		/// </summary>
		internal Margins               headerMargin;
		internal Rectangle             headerBoundsMargin;

		private class PrintDocumentNullHeader : PrintDocumentHeader {}

		public PrintDocumentHeader () {
			// Intentionally left blank.
		}

		protected internal virtual void OnCalculateMargin(PrintPageEventArgs e) {
		}


		protected internal virtual void OnPrintHeader(PrintMultiPartDocument document, PrintDocumentPart printPart, PrintPageEventArgs e) {
		}

		public Margins HeaderMargin {
			get {
				return headerMargin;
			}
		}
		public Rectangle HeaderBoundsMargin {
			get {
				return headerBoundsMargin;
			}
		}
	}
}
