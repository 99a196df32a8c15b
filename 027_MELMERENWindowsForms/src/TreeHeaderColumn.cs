/*
 * Holds the state of one column of a TreeHeader (width, text, image index, bitmap, right-to-left
 * mode, content and image alignment, sort mark and tag) and keeps most of it mirrored as Win32
 * header format bits in fFormat. Each public setter skips equal values, updates the field and its
 * format bits through an internal _Set* method, and then notifies the owning TreeHeader, which it
 * reaches through the collection, via the matching _On*Changed call. Constructors call the _Set*
 * methods directly, so they notify nothing. ComposeNativeData turns the state into an HDITEM whose
 * mask names only the members that are present. A GDI handle for the bitmap is created lazily and
 * deleted when the bitmap is replaced, on Dispose or on finalization.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Security.Permissions;
using System.Runtime.InteropServices;

using MELMEREN.Win32;

namespace MELMEREN.Windows.Forms
{
	/// <summary>
	/// Internal header column object.
	/// </summary>
	[
	ToolboxItem(false),
	Description("TreeHeaderColumn component"),
	DefaultProperty("Text"),
	DesignTimeVisible(false),
	SecurityPermission(SecurityAction.LinkDemand, Flags=SecurityPermissionFlag.UnmanagedCode)
	]
	public class TreeHeaderColumn : Component, ICloneable
	{
		#region Backing fields
		/// <summary>
		/// Bit that _SetImageAlign sets in fFormat to draw the bitmap on the right; when it is
		/// clear, _GetImageAlign reports Left.
		/// </summary>
		private const int					HDF_BITMAP_ON_RIGHT = 0x1000;

		/// <summary>
		/// Owning collection, assigned through the internal Collection property. While it is null,
		/// TreeHeader is null, Index is -1 and the public setters notify no one.
		/// </summary>
		private TreeHeaderColumnCollection	collection;

		/// <summary>
		/// Width in pixels, 100 unless a constructor or setter changes it; _SetWidth keeps it
		/// non-negative.
		/// </summary>
		private int							cxWidth = 100;

		/// <summary>
		/// Accumulated HDF_* flags for string, image, bitmap, alignment, bitmap side and sort
		/// marks. The right-to-left reading flag is never stored here; Format adds it on each read.
		/// </summary>
		private int							fFormat;

		private string						text;
		/// <summary>
		/// -1 means no image; _SetImageIndex accepts only -1 or a non-negative index.
		/// </summary>
		private int							iImage = -1;

		private Bitmap						bitmap;
		/// <summary>
		/// GDI handle made from bitmap on first use by _GetHBitmap; IntPtr.Zero means none has been
		/// created yet.
		/// </summary>
		private IntPtr						hBitmap = IntPtr.Zero;

		/// <summary>
		/// Inherit means the effective direction comes from the owning header; see
		/// _GetActualRightToLeft.
		/// </summary>
		private RightToLeft					enRightToLeft = RightToLeft.Inherit;

		private System.Object				tag;

		#endregion
		#region Internal methods

		/// <summary>
		/// Internal collection on which the header column is kept
		/// </summary>
		[
		Browsable(false),
		Description("Collection which column is kept in."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		internal TreeHeaderColumnCollection						Collection
		{
			get
			{
				return collection;
			}
			set
			{
				collection = value;
			}
		}

		#endregion
		#region Members

		/// <summary>
		/// Header associated with this header item.
		/// </summary>
		[
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Browsable(false),
		Description("Owner header control.")
		]
		public TreeHeader										TreeHeader
		{
			get
			{
				if(collection == null)
				{
					return null;
				}
				return collection.TreeHeader;
			}
		}

		/// <summary>
		/// Index of the column in the collection.
		/// </summary>
		[
		Description("Index of the column."),
		Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public int										Index
		{
			get
			{
				if(collection == null)
				{
					return -1;
				}
				// The position is looked up in the collection on every read and is not cached.
				return collection.IndexOf(this);
			}
		}

		/// <summary>
		/// Raw column width functions
		/// </summary>
		internal void _SetWidth(int cx)
		{
			// Zero is allowed; a negative width throws before cxWidth changes, so the old width
			// stays.
			if(cx < 0)
			{
				throw new ArgumentOutOfRangeException("cx", cx, "");
			}
			cxWidth = cx;
		}

		/// <summary>
		/// Width in pixels
		/// </summary>
		[
		Description("Specifies column width."),
		Category("Data")
		]
		public int										Width
		{
			get
			{
				return cxWidth;
			}
			set
			{
				// An unchanged value returns early and raises no header notification.
				if(value != cxWidth)
				{
					_SetWidth(value);

					TreeHeader							header = TreeHeader;
					if(header != null)
					{
						// The header is told only after cxWidth holds the new value, so it reads
						// the updated width.
						header._OnColumnWidthChanged(this);
					}
				}
			}
		}

		/// <summary>
		/// Raw format functions
		/// </summary>
		internal void _SetFormat(int fFormat)
		{
			this.fFormat = fFormat;
		}

		/// <summary>
		/// Raw format
		/// </summary>
		[
		Browsable(false),
		Description("Raw window styles.")
		]
		internal int									Format
		{
			get
			{
				// The RTL flag is added at read time, so a column set to Inherit follows the
				// header's current RightToLeft without rewriting fFormat.
				if(_GetActualRightToLeft() == RightToLeft.Yes)
				{
					return fFormat | Win32.Const.HDF_RTLREADING;
				}
				return fFormat;
			}
		}

		/// <summary>
		/// Raw header text
		/// </summary>
		internal void _SetText(string text)
		{
			this.text = text;
			// HDF_STRING tracks whether text exists: null clears it, and an empty string still
			// sets it.
			if(text != null)
			{
				fFormat |= Win32.Const.HDF_STRING;
			}
			else
			{
				fFormat &= ~Win32.Const.HDF_STRING;
			}
		}

		/// <summary>
		/// Header text
		/// </summary>
		[
		DefaultValue("Column"),
		Category("Data"),
		Description("Text to be displayed.")
		]
		public string									Text
		{
			get
			{
				return text;
			}
			set
			{
				if(value != text)
				{
					_SetText(value);

					TreeHeader							header = TreeHeader;
					if(header != null)
					{
						header._OnColumnTextChanged(this);
					}
				}
			}
		}

		/// <summary>
		/// Raw image variable functions.
		/// </summary>
		internal void _SetImageIndex(int index)
		{
			iImage = index;
			// For example, 3 sets HDF_IMAGE, -1 clears it, and -2 throws ArgumentException.
			if(iImage >= 0)
			{
				fFormat |= Win32.Const.HDF_IMAGE;
			}
			else if(iImage == -1)
			{
				fFormat &= ~Win32.Const.HDF_IMAGE;
			}
			else
			{
				throw new ArgumentException("value");
			}
		}

		/// <summary>
		/// Image index
		/// </summary>
		[
		Category("Data"),
		DefaultValue(-1),
		Description("Index of image associated with column."),
		TypeConverter(typeof(ImageIndexConverter)),
		Localizable(true)
		]
		public int										ImageIndex
		{
			get
			{
				return iImage;
			}
			set
			{
				if(value != iImage)
				{
					_SetImageIndex(value);

					TreeHeader							header = TreeHeader;
					if(header != null)
					{
						header._OnColumnImageIndexChanged(this);
					}
				}
			}
		}

		/// <summary>
		/// Raw bitmap functions
		/// </summary>
		internal IntPtr									_GetHBitmap()
		{
			// The handle is created once and reused until _SetBitmap or Dispose deletes it and
			// resets it to zero.
			if(hBitmap == IntPtr.Zero && bitmap != null)
			{
				hBitmap = bitmap.GetHbitmap();
			}
			return hBitmap;
		}
		internal void									_SetBitmap(Bitmap bitmap)
		{
			// The old handle belongs to the previous bitmap, so it is deleted and zeroed here; the
			// next _GetHBitmap then builds one from the new bitmap.
			if(hBitmap != IntPtr.Zero)
			{
				NativeMethods.DeleteObject(new HandleRef(null, hBitmap));
				hBitmap = IntPtr.Zero;
			}

			this.bitmap = bitmap;
			if(this.bitmap != null)
			{
				fFormat |= Win32.Const.HDF_BITMAP;
			}
			else
			{
				fFormat &= ~Win32.Const.HDF_BITMAP;
			}		
		}

		/// <summary>
		/// Bitmap associated with the header column.
		/// </summary>
		[
		Category("Data"),
		Description("Bitmap to be drawn on the column.")
		]
		public Bitmap									Bitmap
		{
			get
			{
				return bitmap;
			}
			set
			{
				if(value != bitmap)
				{
					_SetBitmap(value);

					TreeHeader							header = TreeHeader;
					if(header != null)
					{
						header._OnColumnBitmapChanged(this);
					}
				}
			}
		}

		/// <summary>
		/// Raw right to left layout support.
		/// </summary>
		internal RightToLeft							_GetActualRightToLeft()
		{
			TreeHeader									header = TreeHeader;

			// An explicit setting wins, and so does having no header. For example, No gives No;
			// Inherit with a header set to Yes gives Yes; Inherit with no header returns Inherit
			// itself.
			if(enRightToLeft != RightToLeft.Inherit || header == null)
			{
				return enRightToLeft;
			}
			return header.RightToLeft;
		}
		internal void									_SetRightToLeft(RightToLeft enRightToLeft)
		{
			this.enRightToLeft = enRightToLeft;
		}

		/// <summary>
		/// Right to left layout support.
		/// </summary>
		[
		Description("Right to left layout."),
		Category("Appearance")
		]
		public RightToLeft								RightToLeft
		{
			get
			{
				// Returns the stored value, which may be Inherit; Format and native data use
				// _GetActualRightToLeft instead.
				return enRightToLeft;
			}
			set
			{
				if(enRightToLeft != value)
				{
					_SetRightToLeft(value);

					TreeHeader							header = TreeHeader;
					if(header != null)
					{
						header._OnColumnRightToLeftChanged(this);
					}
				}
			}
		}

		/// <summary>
		/// Raw content alignment
		/// </summary>
		internal HorizontalAlignment							_GetContentAlign()
		{
			// Only the three alignment bits are examined, and any combination that matches none of
			// the cases reports Left.
			switch(fFormat & (Win32.Const.HDF_LEFT | Win32.Const.HDF_RIGHT | Win32.Const.HDF_CENTER))
			{
			case Win32.Const.HDF_LEFT:
				return HorizontalAlignment.Left;
			case Win32.Const.HDF_RIGHT:
				return HorizontalAlignment.Right;
			case Win32.Const.HDF_CENTER:
				return HorizontalAlignment.Center;
			default:
				return HorizontalAlignment.Left;
			}
		}
		internal void									_SetContentAlign(HorizontalAlignment enValue)
		{
			int												v;
			switch(enValue)
			{
			case HorizontalAlignment.Left:
				v = Win32.Const.HDF_LEFT;
				break;
			case HorizontalAlignment.Right:
				v = Win32.Const.HDF_RIGHT;
				break;
			case HorizontalAlignment.Center:
				v = Win32.Const.HDF_CENTER;
				break;
			default:
				throw new NotSupportedException(enValue.ToString());
			}
			// All three alignment bits are cleared before the new one is ORed in, so exactly one
			// alignment remains. An unsupported value throws earlier, leaving fFormat untouched.
			fFormat &= ~(Win32.Const.HDF_LEFT | Win32.Const.HDF_RIGHT | Win32.Const.HDF_CENTER);
			fFormat |= v;
		}

		/// <summary>
		/// Content alignment.
		/// </summary>
		[
		Category("Appearance"),
		Description("Specifies content alignment.")
		]
		public HorizontalAlignment						ContentAlign
		{
			get
			{
				return _GetContentAlign();
			}
			set
			{
				if(value != _GetContentAlign())
				{
					_SetContentAlign(value);

					TreeHeader							header = TreeHeader;
					if(header != null)
					{
						header._OnColumnContentAlignChanged(this);
					}
				}
			}
		}

		/// <summary>
		/// Raw image alignment
		/// </summary>
		internal LeftRightAlignment							_GetImageAlign()
		{
			if((fFormat & HDF_BITMAP_ON_RIGHT) != 0)
			{
				return LeftRightAlignment.Right;
			}
			return LeftRightAlignment.Left;
		}
		internal void									_SetImageAlign(LeftRightAlignment enValue)
		{
			int												v;
			switch(enValue)
			{
			case LeftRightAlignment.Left:
				v = 0;
				break;
			case LeftRightAlignment.Right:
				v = HDF_BITMAP_ON_RIGHT;
				break;
			default:
				throw new NotSupportedException();
			}
			// Left is represented by the bit being clear, so clearing it and ORing 0 is enough.
			fFormat &= ~(HDF_BITMAP_ON_RIGHT);
			fFormat |= v;
		}

		/// <summary>
		/// Image alignment.
		/// </summary>
		[
		Category("Appearance"),
		Description("Specifies image placement.")
		]
		public LeftRightAlignment						ImageAlign
		{
			get
			{
				return _GetImageAlign();
			}
			set
			{
				if(value != _GetImageAlign())
				{
					_SetImageAlign(value);

					TreeHeader							header = TreeHeader;
					if(header != null)
					{
						header._OnColumnImageAlignChanged(this);
					}
				}
			}
		}

		/// <summary>
		/// Raw sort mark
		/// </summary>
		internal TreeHeaderColumnSortMarks						_GetSortMark()
		{
			// The cast yields the enum member whose value equals the masked sort bits; other
			// fFormat bits are excluded by the mask.
			return (TreeHeaderColumnSortMarks)(fFormat & (Win32.Const.HDF_SORTDOWN | Win32.Const.HDF_SORTUP));
		}
		internal void									_SetSortMark(TreeHeaderColumnSortMarks enValue)
		{
			int												v;
			switch(enValue)
			{
			case TreeHeaderColumnSortMarks.Non:
				v = 0;
				break;
			case TreeHeaderColumnSortMarks.Up:
				v = Win32.Const.HDF_SORTUP;
				break;
			case TreeHeaderColumnSortMarks.Down:
				v = Win32.Const.HDF_SORTDOWN;
				break;
			default:
				throw new NotSupportedException();
			}
			// Both sort bits are cleared first, so Non leaves neither set and Up or Down sets
			// exactly one.
			fFormat &= ~(Win32.Const.HDF_SORTDOWN | Win32.Const.HDF_SORTUP);
			fFormat |= v;
		}

		/// <summary>
		/// Header column sort mark.
		/// </summary>
		[
		Description("Defines sort mark to be shown on the column."),
		Category("Appearance")
		]
		public TreeHeaderColumnSortMarks								SortMark
		{
			get
			{
				return _GetSortMark();
			}
			set
			{
				if(value != _GetSortMark())
				{
					_SetSortMark(value);

					TreeHeader							header = TreeHeader;
					if(header != null)
					{
						header._OnColumnSortMarkChanged(this);
					}
				}
			}
		}

		/// <summary>
		/// Raw tag.
		/// </summary>
		internal void									_SetTag(Object tag)
		{
			this.tag = tag;
		}

		/// <summary>
		/// Object associated with item.
		/// </summary>
		[
		Browsable(false)
		]
		public object									Tag
		{
			get
			{
				return tag;
			}
			set
			{
				// Tag is not part of the native item, so the header is not notified.
				if(tag != value)
				{
					tag = value;
				}
			}
		}
		#endregion
		// Constructors
		public TreeHeaderColumn()
		{
			
		}

		/// <summary>
		/// These constructors use the raw _Set* methods, so format bits follow the arguments and no
		/// header is notified. A negative width or an image index below -1 throws.
		/// </summary>
		public TreeHeaderColumn(int cxWidth)
		{
			_SetWidth(cxWidth);
		}

		public TreeHeaderColumn(string text, int cxWidth)
		{
			_SetText(text);
			_SetWidth(cxWidth);
		}

		public TreeHeaderColumn(string text, int cxWidth, int iImage)
		{
			_SetText(text);
			_SetWidth(cxWidth);
			_SetImageIndex(iImage);
		}

		public TreeHeaderColumn(string text, int cxWidth, Object tag)
		{
			_SetText(text);
			_SetWidth(cxWidth);
			_SetTag(tag);
		}

		public TreeHeaderColumn(string text, int cxWidth, int iImage, Object tag)
		{
			_SetText(text);
			_SetWidth(cxWidth);
			_SetImageIndex(iImage);
			_SetTag(tag);
		}

		public TreeHeaderColumn(string text, int cxWidth, Bitmap bitmap)
		{
			_SetText(text);
			_SetWidth(cxWidth);
			_SetBitmap(bitmap);
		}

		public TreeHeaderColumn(string text, int cxWidth, int iImage, Bitmap bitmap)
		{
			_SetText(text);
			_SetWidth(cxWidth);
			_SetImageIndex(iImage);
			_SetBitmap(bitmap);
		}

		public TreeHeaderColumn(string text, int cxWidth, int iImage, Bitmap bitmap, HorizontalAlignment enContentAlign)
		{
			_SetText(text);
			_SetWidth(cxWidth);;
			_SetImageIndex(iImage);
			_SetBitmap(bitmap);
			_SetContentAlign(enContentAlign);
		}

		public TreeHeaderColumn(string text, int cxWidth, int iImage, Bitmap bitmap, HorizontalAlignment enContentAlign, LeftRightAlignment enImageAlign)
		{
			_SetText(text);
			_SetWidth(cxWidth);
			_SetImageIndex(iImage);
			_SetBitmap(bitmap);
			_SetContentAlign(enContentAlign);
			_SetImageAlign(enImageAlign);
		}

		public TreeHeaderColumn(string text, int cxWidth, int iImage, Bitmap bitmap, HorizontalAlignment enContentAlign, LeftRightAlignment enImageAlign, Object tag)
		{
			_SetText(text);
			_SetWidth(cxWidth);
			_SetImageIndex(iImage);
			_SetBitmap(bitmap);
			_SetContentAlign(enContentAlign);
			_SetImageAlign(enImageAlign);
			_SetTag(tag);
		}

		public TreeHeaderColumn(string text, int cxWidth, int iImage, Bitmap bitmap, RightToLeft enRightToLeft, HorizontalAlignment enContentAlign, LeftRightAlignment enImageAlign, TreeHeaderColumnSortMarks enSortMark, Object tag)
		{
			_SetText(text);
			_SetWidth(cxWidth);
			_SetImageIndex(iImage);
			_SetBitmap(bitmap);
			// RightToLeft is stored in its own field rather than in fFormat; it reaches the native
			// item through Format.
			_SetRightToLeft(enRightToLeft);
			_SetContentAlign(enContentAlign);
			_SetImageAlign(enImageAlign);
			_SetSortMark(enSortMark);
			_SetTag(tag);
		}

		protected TreeHeaderColumn(int cxWidth, string text, int iImage, Bitmap bitmap, RightToLeft enRightToLeft, int fFormat, Object tag)
		{
			_SetText(text);
			_SetWidth(cxWidth);
			_SetImageIndex(iImage);
			_SetBitmap(bitmap);
			_SetRightToLeft(enRightToLeft);
			// _SetFormat runs after the other setters and overwrites the bits they set, so the new
			// object ends up with exactly the fFormat passed in, as Clone relies on.
			_SetFormat(fFormat);
			_SetTag(tag);
		}

		~TreeHeaderColumn()
		{
			// Finalization only releases the GDI handle; passing false skips removal from the
			// collection.
			this.Dispose(false);
		}

		/// <summary>
		/// Returns a text describing the header item.
		/// </summary>
		public override string ToString() 
		{
			return "TreeHeaderColumn: {"+text+"}";
		}


		/// <summary>
		/// frees up native resources.
		/// </summary>
		protected override void							Dispose(bool bDisposing)
		{
			// The native handle is released on both the dispose and finalize paths. Removal from
			// the collection happens only on an explicit Dispose.
			if(hBitmap != IntPtr.Zero)
			{
				NativeMethods.DeleteObject(new HandleRef(null, hBitmap));
				hBitmap = IntPtr.Zero;
			}
			if(bDisposing && collection != null)
			{
				collection.Remove(this);
			}
			base.Dispose(bDisposing);
		}

		public virtual object							Clone()
		{
			// The clone gets the same Bitmap and tag references and no collection, and its hBitmap
			// starts at zero, so it creates its own handle when first needed.
			return new TreeHeaderColumn(cxWidth, text, iImage, bitmap, enRightToLeft, fFormat, tag);
		}

		// interface functions
		internal void									ComposeNativeData(int iOrder, out NativeMethods.HDITEM item)
		{
			// Builds a fresh item each call; the mask collects one HDI_* flag for each member
			// filled in.
			item = new NativeMethods.HDITEM();

			item.mask = Win32.Const.HDI_WIDTH;
			item.cxy = cxWidth;
			// check for valid text
			if(text != null)
			{
				item.mask |= Win32.Const.HDI_TEXT;
				item.lpszText = text;
				item.cchTextMax = 0;
			}
			// check for image list
			if(iImage >= 0)
			{
				item.mask |= Win32.Const.HDI_IMAGE;
				item.iImage = iImage;
			}
			// check for bitmap
			if(bitmap != null && _GetHBitmap() != IntPtr.Zero)
			{
				item.mask |= Win32.Const.HDI_BITMAP;
				item.hbm = _GetHBitmap();
			}
			// set format
			item.mask |= Win32.Const.HDI_FORMAT;
			// Format is always sent, with the RTL flag included when the effective direction is
			// Yes.
			item.fmt = Format;
			// check for order
			if(iOrder >= 0)
			{
				item.mask |= Win32.Const.HDI_ORDER;
				item.iOrder = iOrder;
			}
		}
	}
}
