using System;
using System.Collections;
using System.Collections.Generic;

using MELMEREN.Baltie4.IconCode;

namespace MELMEREN.Baltie4.Editor.Glyphs.Data
{
	/// <summary>
	/// One row of the editor: the glyphs from left to right. A row in an editor's
	/// <see cref="RowCollection"/> links every glyph put into it to the editor (which remeasures
	/// and repaints), and passes each change to its <see cref="RowRegion"/>, which keeps the code
	/// model in step. Leading indent glyphs make the row's <see cref="Indent"/>.
	/// </summary>
	public class GlyphCollection : IEnumerable<Glyph>, IDisposable
	{
		#region IndentStrategyManager
		/// <summary>
		/// Tells how far a new row is indented.
		/// </summary>
		public sealed class IndentStrategyManager
		{
			private static readonly IndentStrategy defaultIndentStrategy = new IndentStrategy();

			private IndentStrategyManager()
			{
			}

			/// <summary>
			/// Gets the strategy used when a new row is started.
			/// </summary>
			public static IndentStrategy DefaultIndentStrategy
			{
				get { return defaultIndentStrategy; }
			}
		}

		/// <summary>
		/// A new row keeps the indent of the row it is broken from, one step deeper for each brace
		/// left open before the break and one step shallower for each brace closed there.
		/// </summary>
		public class IndentStrategy
		{
			/// <summary>
			/// Gets the indent of a row started after the first <paramref name="count"/> glyphs of
			/// <paramref name="row"/>.
			/// </summary>
			public virtual int GetNewLineIndent(GlyphCollection row, int count)
			{
				if (row == null)
					throw new ArgumentNullException("row");
				count = Math.Min(count, row.Count);
				int indent = row.Indent;
				for (int i = indent; i < count; i++)
				{
					IconCommand command = row[i].IconCommand;
					if (DefaultCommandVisitor.Instance.IsOpenBraceCommand(command))
						indent++;
					else if (DefaultCommandVisitor.Instance.IsCloseBraceCommand(command) && indent > 0)
						indent--;
				}
				return indent;
			}
		}
		#endregion

		private FastArray<Glyph> list = new FastArray<Glyph>();
		private BaltieEditorControl editor;
		private RowCollection rows;
		private RowRegion rowRegion;

		/// <summary>
		/// Row number cached by the owning <see cref="RowCollection"/>; -1 while unknown.
		/// </summary>
		internal int rowId = -1;

		#region Row
		/// <summary>
		/// Gets the number of the row in its <see cref="Rows"/>, or -1 outside any.
		/// </summary>
		public int Row
		{
			get
			{
				if (rows == null)
					return -1;
				rows.UpdateIndicies(this);
				return rowId;
			}
		}

		/// <summary>
		/// Gets the rows this row belongs to.
		/// </summary>
		public RowCollection Rows
		{
			get { return rows; }
		}

		/// <summary>
		/// Gets the region that owns the row and keeps its glyphs in the code model.
		/// </summary>
		public RowRegion RowRegion
		{
			get { return rowRegion; }
		}

		/// <summary>
		/// Sets the region without telling anyone; regions and the row collection keep their own
		/// bookkeeping.
		/// </summary>
		internal void InternalSetRowRegion(RowRegion region)
		{
			rowRegion = region;
		}

		/// <summary>
		/// Links the row to an editor and its rows, or unlinks it (both null); every glyph of the
		/// row moves along.
		/// </summary>
		internal void LinkObject(BaltieEditorControl editor, RowCollection rows)
		{
			this.editor = editor;
			this.rows = rows;
			this.rowId = -1;
			foreach (Glyph glyph in list.ToArray())
			{
				glyph.LinkObject(editor, this);
			}
		}
		#endregion

		#region Items
		public Glyph this[int index]
		{
			get { return list[index]; }
		}

		public int Count
		{
			get { return list == null ? 0 : list.Count; }
		}

		/// <summary>
		/// Gets the width of the row in grid columns.
		/// </summary>
		public double Width
		{
			get
			{
				double width = 0;
				for (int i = 0; i < Count; i++)
					width += list[i].Width;
				return width;
			}
		}

		/// <summary>
		/// Gets or sets how many indent glyphs open the row. Setting it adds or removes indent
		/// glyphs at the row start; glyphs after them move along.
		/// </summary>
		public int Indent
		{
			get
			{
				int indent = 0;
				while (indent < Count && DefaultCommandVisitor.Instance.IsIndentCommand(list[indent].IconCommand))
					indent++;
				return indent;
			}
			set
			{
				if (value < 0)
					throw new ArgumentOutOfRangeException("value", value, string.Empty);
				int indent = Indent;
				for (; indent < value; indent++)
					Insert(0, GlyphFactory.CreateInstance(new IndentCommand()));
				for (; indent > value; indent--)
					RemoveAt(0);
			}
		}

		/// <summary>
		/// Gets the position of the glyph by reference, or -1.
		/// </summary>
		public int IndexOfFast(Glyph glyph)
		{
			for (int i = 0; i < Count; i++)
			{
				if (object.ReferenceEquals(list[i], glyph))
					return i;
			}
			return -1;
		}

		/// <summary>
		/// Asks the row's region whether the glyph may stand at <paramref name="x"/>; a row
		/// without a region takes anything.
		/// </summary>
		public bool CanInsertGlyph(Glyph glyph, int x)
		{
			if (rowRegion == null)
				return true;
			return rowRegion.CanInsertGlyph(glyph, x);
		}

		public Glyph[] ToArray()
		{
			return list.ToArray();
		}

		/// <summary>
		/// Gets the glyphs from <paramref name="index"/> to the row end.
		/// </summary>
		public Glyph[] ToArray(int index)
		{
			Glyph[] glyphs = new Glyph[Math.Max(0, Count - index)];
			for (int i = 0; i < glyphs.Length; i++)
				glyphs[i] = list[index + i];
			return glyphs;
		}
		#endregion

		#region Insert
		public void Add(Glyph glyph)
		{
			Insert(Count, glyph);
		}

		/// <summary>
		/// Shows the command as a new glyph at the row end.
		/// </summary>
		public Glyph Add(IconCommand command)
		{
			return Insert(Count, command);
		}

		/// <summary>
		/// Shows the command as a new glyph at <paramref name="index"/>.
		/// </summary>
		public Glyph Insert(int index, IconCommand command)
		{
			Glyph glyph = GlyphFactory.CreateInstance(command);
			Insert(index, glyph);
			return glyph;
		}

		/// <summary>
		/// Puts the glyph at <paramref name="index"/>, taking it out of the row it was in. The
		/// glyph is linked to the editor first, so its region finds its place when it adds the
		/// glyph's command to the code.
		/// </summary>
		public void Insert(int index, Glyph glyph)
		{
			if (glyph == null)
				throw new ArgumentNullException("glyph");
			CheckIsDisposed();
			if (glyph.GlyphCollection != null)
			{
				// Within the same row, the glyph's own removal shifts the later positions.
				if (glyph.GlyphCollection == this && glyph.Index < index)
					index--;
				glyph.GlyphCollection.Remove(glyph);
			}
			if (index < 0 || index > Count)
				throw new ArgumentOutOfRangeException("index", index, string.Empty);

			list.Insert(index, glyph);
			glyph.LinkObject(editor, this);
			if (rowRegion != null)
				rowRegion.AddGlyphCommand(glyph);
			glyph.LinkObjectComplete(editor, this);
			if (editor != null)
				editor.InvalidateLineToEnd(glyph);
		}

		/// <summary>
		/// Puts the glyphs one after another from <paramref name="index"/>.
		/// </summary>
		public void InsertRange(int index, Glyph[] glyphs)
		{
			if (glyphs == null)
				throw new ArgumentNullException("glyphs");
			foreach (Glyph glyph in glyphs)
			{
				Insert(index, glyph);
				index = glyph.Index + 1;
			}
		}
		#endregion

		#region Remove
		/// <summary>
		/// Takes the glyph out of the row; its region removes its command from the code while the
		/// glyph still knows its place.
		/// </summary>
		public void Remove(Glyph glyph)
		{
			if (glyph == null)
				throw new ArgumentNullException("glyph");
			int index = IndexOfFast(glyph);
			if (index == -1)
				throw new ArgumentOutOfRangeException("glyph");
			RemoveAt(index);
		}

		public void RemoveAt(int index)
		{
			CheckIsDisposed();
			Glyph glyph = list[index];
			if (editor != null)
				editor.InvalidateLineToEnd(glyph);
			if (rowRegion != null)
				rowRegion.RemoveGlyphCommand(glyph);
			list.RemoveAt(index);
			glyph.LinkObject(null, null);
		}

		/// <summary>
		/// Removes the glyphs from <paramref name="index"/> to the row end.
		/// </summary>
		public void RemoveRange(int index)
		{
			while (Count > index)
				RemoveAt(Count - 1);
		}

		/// <summary>
		/// Removes every glyph, last first.
		/// </summary>
		public void Clear()
		{
			RemoveRange(0);
		}
		#endregion

		#region IEnumerable
		public IEnumerator<Glyph> GetEnumerator()
		{
			return list.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
		#endregion

		#region Dispose
		private void CheckIsDisposed()
		{
			if (list == null)
				throw new ObjectDisposedException("this");
		}

		/// <summary>
		/// Disposes the glyphs; the row cannot be used afterwards.
		/// </summary>
		public void Dispose()
		{
			if (list == null)
				return;
			foreach (Glyph glyph in list.ToArray())
				glyph.Dispose();
			list.Clear(false);
			list = null;
			editor = null;
			rows = null;
			rowRegion = null;
		}
		#endregion
	}
}
