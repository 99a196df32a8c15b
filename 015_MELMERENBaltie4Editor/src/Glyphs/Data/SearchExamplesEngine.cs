using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;

using MELMEREN.XUtility;
using MELMEREN.XSpace;
using MELMEREN.Baltie4.IconCode;
using MELMEREN.Baltie4.Editor.Glyphs.Design;

namespace MELMEREN.Baltie4.Editor.Glyphs.Data
{
	using IconCode = MELMEREN.Baltie4.IconCode.IconCode;

	/// <summary>
	/// Looks through the example programs for those that use a command and lists them in a
	/// <see cref="SearchExamplesForm"/>, from which one can be copied into the editor. An example is
	/// a picture (*.png) in the Examples folder beside the program, carrying its icon code and
	/// description in chunks of its own (see <see cref="PngFileGenerator"/>).
	/// </summary>
	public class SearchExamplesEngine
	{
		/// <summary>
		/// Folder of the examples, beside the program.
		/// </summary>
		public const string ExamplesFolderName = "Examples";

		private ClipboardEngine clipboardEngine;
		private IconCommand searchFor;
		private SearchExamplesForm form;
		private volatile bool stop;

		public SearchExamplesEngine(ClipboardEngine clipboardEngine)
		{
			this.clipboardEngine = clipboardEngine;
		}

		/// <summary>
		/// Shows the form owned by <paramref name="owner"/> and searches in the background.
		/// </summary>
		public void SearchFor(IconCommand command, IWin32Window owner)
		{
			if (command == null)
				throw new ArgumentNullException("command");
			searchFor = command;
			form = new SearchExamplesForm();
			form.ClipboardEngine = clipboardEngine;
			form.SearchFor = command;
			form.StopSearching += new EventHandler(OnStopSearching);
			form.Disposed += new EventHandler(OnStopSearching);
			form.Show(owner);
			form.BeginSearching();

			Thread thread = new Thread(new ThreadStart(Search));
			thread.IsBackground = true;
			thread.Name = "SearchExamplesEngine";
			thread.Start();
		}

		private void OnStopSearching(object sender, EventArgs e)
		{
			stop = true;
		}

		private void Search()
		{
			try
			{
				string folder = Path.Combine(XFileResourceLocator.AppFolder, ExamplesFolderName);
				string[] files = Directory.Exists(folder) ? Directory.GetFiles(folder, "*.png", SearchOption.AllDirectories) : new string[0];
				for (int i = 0; i < files.Length && !stop; i++)
				{
					SearchFile(files[i]);
					form.ReportState((double)(i + 1) / files.Length);
				}
			}
			catch (Exception ex)
			{
				ErrorReportingLogger.ReportNonfatalException(ex);
			}
			finally
			{
				form.EndSearching();
			}
		}

		private void SearchFile(string file)
		{
			byte[] image = File.ReadAllBytes(file);
			string description;
			byte[] code;
			using (MemoryStream stream = new MemoryStream(image))
			{
				code = PngFileGenerator.ReadChunk(stream, out description);
			}
			if (code == null)
				return;
			IconCodeFragment fragment = CodeFragmentGenerator.FromByteArray(code);
			if (fragment == null)
				return;
			int count = CountOccurences(fragment, searchFor);
			if (count > 0)
				form.AddSearchResult(fragment, Path.GetFileNameWithoutExtension(file), count, null, description, image);
		}

		/// <summary>
		/// Counts the commands of the fragment's code of the same kind as <paramref name="command"/>.
		/// </summary>
		internal static int CountOccurences(IconCodeFragment fragment, IconCommand command)
		{
			IconCommandMatchSettings settings = new IconCommandMatchSettings(IconCommandMatchOptions.MatchIconTypeOnly);
			int count = 0;
			foreach (IconCode code in fragment.AvailableIconCodes)
			{
				for (IconCommand c = code.Icons.FirstCommand; c != null; c = c.FollowingCommand)
				{
					if (command.Matchs(c, settings))
						count++;
				}
			}
			return count;
		}
	}
}
