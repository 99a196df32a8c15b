using MELMEREN.Parser;
using MELMEREN.SourceCode;

namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// A parse run in the GenerateCode stage that collects generated text and issues unique indices
	/// from the generator.
	/// </summary>
	public class IconCodeGenerateRun : IconCodeParseRun
	{
		private IGenerator generator;
		private GenerationText genText;
		private GenerationText containerGenText;
		private IconCodeClass iconCodeClass;

		public IconCodeGenerateRun(IconCode code, Parser.Parser parser, IGenerator generator, bool isClassContent,
			BaltieTokenizer input, bool catchComments, ParserInitConfiguration initConf)
			: base(code, parser, IconCodeParserStage.GenerateCode, isClassContent, input, catchComments, initConf)
		{
			this.generator = generator;
			// Both texts start empty, so GetText and GetContainerText never return null.
			this.genText = new GenerationText(code, new object[0]);
			this.containerGenText = new GenerationText(code, new object[0]);
		}

		#region Public properties

		/// <summary>
		/// The class that holds the code of this run, or null if there is none.
		/// </summary>
		public IconCodeClass IconCodeClass
		{
			get
			{
				// The lookup tries the code as class content, then its parent, then its
				// grandparent; a found class is cached.
				if (this.iconCodeClass == null)
				{
					if (this.code is IconCodeClassContent)
					{
						this.iconCodeClass = ((IconCodeClassContent)this.code).Class;
					}
					if (this.iconCodeClass == null && this.code.Parent is IconCodeClass)
					{
						this.iconCodeClass = (IconCodeClass)this.code.Parent;
					}
					// If the parent exists but the grandparent is not a class, null is returned at
					// once and nothing is cached, so a later call repeats the lookup.
					if (this.iconCodeClass == null && this.code.Parent != null)
					{
						if (this.code.Parent.Parent is IconCodeClass)
						{
							this.iconCodeClass = (IconCodeClass)this.code.Parent.Parent;
						}
						else
						{
							return null;
						}
					}
				}
				return this.iconCodeClass;
			}
		}

		#endregion


		/// <summary>
		/// The counters of the counted cycles being generated, innermost last: each entry holds
		/// the names of the iteration variable and of the final value. They belong to the run, so
		/// runs of one parser on several threads (the build, the background check) keep their own.
		/// </summary>
		internal readonly System.Collections.Generic.List<string[]> CountedCycles = new System.Collections.Generic.List<string[]>();

		#region Public services

		public GenerationText GetText()
		{
			return this.genText;
		}

		public GenerationText GetContainerText()
		{
			return this.containerGenText;
		}

		public int IssueIndex()
		{
			// The index comes from the generator, so it is unique across every run that shares
			// that generator.
			return this.generator.IssueGlobalUniqueIndex();
		}

		#endregion
	}
}
