using System;
using System.IO;
using System.Windows.Forms;

using MELMEREN.XSpace;
using MELMEREN.Baltie4.IconCode;

namespace MELMEREN.Baltie4.Editor.Glyphs
{
	/// <summary>
	/// File choice for glyphs whose value names a file: the dialog opens where the glyph's file
	/// is (a relative name counts from the project folder), or in the project folder.
	/// </summary>
	public sealed class FileDialogGlyph
	{
		private FileDialogGlyph()
		{
		}

		public static DialogResult ChooseFile(Glyph glyph, FileDialog dialog)
		{
			if (dialog == null)
				throw new ArgumentNullException("dialog");

			string projectFolder = XFileResourceLocator.ProjectFolder;
			string current = null;
			LiteralCommand literal = glyph == null ? null : glyph.IconCommand as LiteralCommand;
			if (literal != null && literal.Text.Value != null)
				current = literal.Text.Value.Trim('"');

			Uri uri;
			if (current != null && Uri.TryCreate(current, UriKind.Absolute, out uri) && uri.IsFile)
				current = uri.LocalPath;
			if (current != null && current.Length > 0 && current.IndexOfAny(Path.GetInvalidPathChars()) == -1)
			{
				if (!Path.IsPathRooted(current) && projectFolder != null && projectFolder.Length > 0)
					current = Path.Combine(projectFolder, current);
				dialog.InitialDirectory = Path.GetDirectoryName(current);
				dialog.FileName = Path.GetFileName(current);
			}
			else if (projectFolder != null && projectFolder.Length > 0)
			{
				dialog.InitialDirectory = projectFolder;
			}

			return glyph != null && glyph.Editor != null ? dialog.ShowDialog(glyph.Editor) : dialog.ShowDialog();
		}
	}
}
