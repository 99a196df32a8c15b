using System;
using System.Collections;
using System.Text;

namespace MELMEREN.SourceCode.Project
{
	/// <summary>
	/// Prepares a project before it is saved or built, and holds the synonyms (such as
	/// %AssemblyName% or %ConfigurationName%) that may stand in the project's paths and settings.
	/// </summary>
	public abstract class ProjectInitializer
	{
		private Project project;

		/// <summary>
		/// Synonym name, including its percent signs, mapped to the text that replaces it.
		/// </summary>
		private Hashtable synonyms = new Hashtable(StringComparer.OrdinalIgnoreCase);

		protected ProjectInitializer(Project project)
		{
			if (project == null)
				throw new ArgumentNullException("project");
			this.project = project;
		}

		public Project Project
		{
			get { return this.project; }
		}

		/// <summary>
		/// Adds a synonym or replaces the text of one already added. A null text removes nothing;
		/// the synonym then translates to the empty string.
		/// </summary>
		public void AddSynonym(string synonym, string text)
		{
			if (synonym == null || synonym.Length == 0)
				throw new ArgumentNullException("synonym");
			this.synonyms[synonym] = text == null ? string.Empty : text;
		}

		/// <summary>
		/// Replaces every synonym found in text (compared without regard to case) by its text.
		/// The replacements are not translated again. Null stays null.
		/// </summary>
		public string TranslateSynonyms(string text)
		{
			if (text == null || text.IndexOf('%') < 0)
				return text;

			StringBuilder result = new StringBuilder(text.Length);
			int pos = 0;
			while (pos < text.Length)
			{
				string found = null;
				if (text[pos] == '%')
				{
					foreach (string synonym in this.synonyms.Keys)
					{
						if (string.Compare(text, pos, synonym, 0, synonym.Length, StringComparison.OrdinalIgnoreCase) == 0
							&& (found == null || synonym.Length > found.Length))
							found = synonym;
					}
				}
				if (found != null)
				{
					result.Append((string)this.synonyms[found]);
					pos += found.Length;
				}
				else
				{
					result.Append(text[pos]);
					pos++;
				}
			}
			return result.ToString();
		}

		/// <summary>
		/// Prepares the project; the work is done by <see cref="InitializeImpl"/>.
		/// </summary>
		public void Initialize()
		{
			InitializeImpl(new ProjectInitializerEventArgs(this.project));
		}

		protected abstract void InitializeImpl(ProjectInitializerEventArgs e);
	}
}
