using System;
using System.Windows.Forms;
using MELMEREN.IDE.Controls;
using MELMEREN.Baltie4.Editor.Glyphs.Data;
using MELMEREN.Baltie4.Editor.Glyphs;

namespace MELMEREN.Baltie4.Editor
{
	/// <summary>
	/// GlyphExchange is a usefull class for moving glyphs, it provides informations
	/// about the copy action: new glyphs, old glyphs, fragment flags, and if is this a copy operation or a move operation.
	/// </summary>
	/// <remarks>GlyphExchange class is an extended version of an object (containing all neeed indormations)
	/// wich can be passed in any IDataObject and can be converted (from an IDataObject to GlyphExchange) using "as" operator.
	/// </remarks>
	[Serializable]
	public class GlyphExchange
	{
		#region Static methods

		public static GlyphExchange FromDataObject(IDataObject dataObject)
		{
			// This format name must match the one GetDataObject() uses, or a paste will not find
			// the data written by a copy.
			return FromDataObject(dataObject, "Baltie4EditorInternalExchange_1.1");
		}

		/// <summary>
		/// A method to get a GlyphExchange object from systemClipboard (as a DataObject)
		/// </summary>
		public static GlyphExchange FromDataObject(IDataObject dataObject, string formatName)
		{
			try
			{
				object o = dataObject.GetData(formatName);
				// Data of another type, or a missing format, gives null rather than an exception.
				return o as GlyphExchange;
			}
			catch (Exception ex)
			{
				// Errors while reading the clipboard or drag data are shown to the user and
				// reported as null, never thrown on.
				HandledExceptionForm.ShowHandledException(ex);
				return null;
			}
		}

		#endregion

		#region GetDataObject operators

		public IDataObject GetDataObject(string formatName)
		{
			// The exchange is stored under a private format name, so it round-trips only through
			// FromDataObject with the same name.
			return new DataObject(formatName, this);
		}

		public IDataObject GetDataObject()
		{
			return GetDataObject("Baltie4EditorInternalExchange_1.1");
		}

		#endregion

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the GlyphExchange class.
		/// </summary>
		/// <param name="newGlyphs">Glyphs to be inserted after copy-paste operation.</param>
		/// <param name="oldGlyphs">Glyphs where insert operation should be done.</param>
		/// <param name="allowOnlyCopy">Indicate if only copy operation is allowed.</param>
		/// <param name="flags">Flags to describe copied Glyphs state.</param>
		public GlyphExchange(Glyph[] newGlyphs, Glyph[] oldGlyphs, bool allowOnlyCopy, bool selectAfterDrop, IconCodeFragmentFlags flags)
		{
			if (newGlyphs == null)
			{
				throw new ArgumentNullException("newGlyphs");
			}
			// The new glyphs are deselected when packaged, and null entries in the array are
			// skipped.
			foreach (Glyph g in newGlyphs)
			{
				if (g != null)
				{
					g.IsSelected = false;
				}
			}
			this.flags = flags;
			this.selectGlyphsAfterDrop = selectAfterDrop;
			this.allowOnlyCopy = allowOnlyCopy;
			// The old glyphs may be null; only the new glyphs are required.
			this.oldGlyphs = oldGlyphs;
			this.newGlyphs = newGlyphs;
		}

		#endregion

		#region Private fields

		private IconCodeFragmentFlags flags;
		private Glyph[] newGlyphs;
		private Glyph[] oldGlyphs;
		private bool inCopyState;
		private bool allowOnlyCopy;
		private bool selectGlyphsAfterDrop;

		#endregion

		#region Public properties

		/// <summary>
		/// IconCodeFragmentFlags describe glyphs in copied text,
		/// such as they were done in the same program as the folowing text etc.
		/// </summary>
		public IconCodeFragmentFlags Flags
		{
			get
			{
				return flags;
			}
			set
			{
				flags = value;
			}
		}

		/// <summary>
		/// Returns new glyphs array.
		/// </summary>
		public Glyph[] NewGlyphs
		{
			get
			{
				return newGlyphs;
			}
		}

		/// <summary>
		/// Returns old glyphs array.
		/// </summary>
		public Glyph[] OldGlyphs
		{
			get
			{
				return oldGlyphs;
			}
		}

		/// <summary>
		/// Indicates if copy operation state is in.
		/// Notifies Drop-targets if it have visual feedback to show it.
		/// </summary>
		public bool InCopyState
		{
			get
			{
				return inCopyState;
			}
			set
			{
				// The event is raised only on a real change, so a drop target sees each copy or
				// move switch once.
				if (inCopyState != value)
				{
					inCopyState = value;
					CopyActionChanged?.Invoke(this, EventArgs.Empty);
				}
			}
		}

		public bool SelectGlyphsAfterDrop
		{
			get
			{
				return selectGlyphsAfterDrop;
			}
			set
			{
				selectGlyphsAfterDrop = value;
			}
		}

		/// <summary>
		/// Idicates if only copy action is allowed and can not be interleaved for move action.
		/// </summary>
		public bool AllowOnlyCopy
		{
			get
			{
				return allowOnlyCopy;
			}
			set
			{
				allowOnlyCopy = value;
			}
		}

		public event EventHandler CopyActionChanged;
		#endregion
	}
}
