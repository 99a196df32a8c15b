/*
 * Draws a page header made of a document/part name on the left and page numbering on the right,
 * with a rule under both. Font and string formats are static, created once and shared by every
 * instance. OnCalculateMargin grows the top margin by two font heights so OnPrintHeader has room.
 * OnPrintHeader draws inside HeaderBoundsMargin. Both methods enable the header area only when the
 * document-name, part-name or page-number flag is set; allowPageCount alone does not enable it.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using MELMEREN.XUtility;
using MELMEREN.Localization;
using MELMEREN.Windows.Forms;
using MELMEREN.IDE.Utilities;

namespace MELMEREN.IDE.Printing
{
    /// <summary>
    /// The Default Header of the PrintMultiPartDocument
    /// </summary>
    public class PrintDocumentDefaultHeader : PrintDocumentHeader
    {

        /// <summary>
        /// Shared by all headers, so every instance prints with the same 8pt font and formats.
        /// </summary>
        private static Font font;
        private static LocalizedString fromString;
        private static StringFormat numberFormat;
        private static StringFormat nameFormat;

        private bool allowPageNumbers = true;
        private bool allowPageCount = true;
        private bool allowDocumentName = true;
        private bool allowPartName = true;


        /// <summary>
        /// Allows the Page Numbers in the Header
        /// </summary>
        public bool AllowPageNumbers
        {
            get { return allowPageNumbers; }
            set { allowPageNumbers = value; }
        }

        /// <summary>
        /// Allos the DocumentName in Header
        /// </summary>
        public bool AllowDocumentName
        {
            get { return allowDocumentName; }
            set { allowDocumentName = value; }
        }

        /// <summary>
        /// Allows the PartName in Header
        /// </summary>
        public bool AllowPartName
        {
            get { return allowPartName; }
            set { allowPartName = value; }
        }

        /// <summary>
        /// Allows the PageCount in the Header
        /// </summary>
        public bool AllowPageCount
        {
            get { return allowPageCount; }
            set { allowPageCount = value; }
        }

        static PrintDocumentDefaultHeader()
        {

            font = XFontUtility.CreateFont("Tahoma", 8f);
            numberFormat = new StringFormat();
            // Far alignment right-aligns the page numbers within the full header bounds.
            numberFormat.Alignment = StringAlignment.Far;

            nameFormat = new StringFormat();
            // EllipsisPath trims long names by eliding their middle rather than their end.
            nameFormat.Trimming = StringTrimming.EllipsisPath;

            // The localized value is later used as a format string with the one-based page and the
            // page count as its two arguments.
            fromString = new LocalizedString("MELMEREN.IDE.Printing.PrintDocumentDefaultHeader.From", new object[0]);
        }

        protected internal override void OnCalculateMargin(PrintPageEventArgs e)
        {

            base.OnCalculateMargin(e);
                
            // Reserves two font heights above the existing top margin, e.g. a top margin of 100
            // with a 13-unit font height becomes 126.
            if (allowDocumentName || allowPageNumbers || allowPartName)
                e.PageSettings.Margins = new Margins(e.PageSettings.Margins.Left, e.PageSettings.Margins.Right, e.PageSettings.Margins.Top + (font.Height * 2), e.PageSettings.Margins.Bottom);
        }

        protected internal override void OnPrintHeader(PrintMultiPartDocument document, PrintDocumentPart printPart, PrintPageEventArgs e)
        {
            if (allowDocumentName || allowPageNumbers || allowPartName)
            {
                // The rule sits 1.5 font heights below the header top, between the text line and
                // the added margin.
                e.Graphics.DrawLine(Pens.Black, HeaderBoundsMargin.X, HeaderBoundsMargin.Y + (font.Height * 1.5f), HeaderBoundsMargin.Right, HeaderBoundsMargin.Y + (font.Height * 1.5f));

                if (allowDocumentName || allowPartName)
                {
                    string name = "";
                    if (allowPartName && allowDocumentName)
                        name = FileNameUtility.GetSafeFileName(document.DocumentName) + " - " + FileNameUtility.GetSafeFileName(printPart.PartName);
                    else if (allowPartName)
                        name = name = FileNameUtility.GetSafeFileName(printPart.PartName);
                    else if (allowDocumentName)
                        name = FileNameUtility.GetSafeFileName(document.DocumentName);

                    // The width of ten 'M' characters is reserved at the right for the page
                    // numbers. The name rectangle is the header width minus that amount, and it is
                    // one line high.
                    SizeF sizeNumber = e.Graphics.MeasureString(new string('M', 10), font);

                    e.Graphics.DrawString(name, font, Brushes.Black, new Rectangle(HeaderBoundsMargin.Left, HeaderBoundsMargin.Top, HeaderBoundsMargin.Width - (int)(Math.Floor(sizeNumber.Width)), (int)(Math.Ceiling(sizeNumber.Height))), nameFormat);
                }

                if (allowPageNumbers || allowPageCount)
                {
                    string pageNumbers = "";
                    if (allowPageCount && allowPageNumbers)
                    {
                        // CurrentPrintingPage is incremented for display, turning a zero-based
                        // index into the one-based page number.
                        pageNumbers = string.Format(LocalizationManager.CurrentUICulture, fromString.Value, document.CurrentPrintingPage + 1, document.PageCount);
                    }
                    else if (allowPageCount)
                    {
                        pageNumbers = (document.PageCount).ToString(System.Globalization.CultureInfo.CurrentUICulture);
                    }
                    else if (allowPageNumbers)
                        pageNumbers = (document.CurrentPrintingPage + 1).ToString(System.Globalization.CultureInfo.CurrentUICulture);

                    // Drawn over the whole header bounds and aligned far, so the text lands in the
                    // right-hand space the name rectangle leaves free.
                    e.Graphics.DrawString(pageNumbers, font, Brushes.Black, HeaderBoundsMargin, numberFormat);
                }
            }
        }

}
}
