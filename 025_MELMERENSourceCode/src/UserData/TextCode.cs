/*
 * Holds code as an editable text document guarded by a reader-writer lock, with an undo/redo
 * buffer chosen by a static flag at construction. Each edit makes the document raise Changed,
 * which the nested text source passes on as SourceChanged to the code-completion updater, which
 * reads the text back through that source. Setting Text replaces the whole document in one undo
 * transaction. XML saving writes a CDATA section with a newline on each side and "]]>" replaced by
 * a marker, and loading undoes both.
 */
namespace MELMEREN.SourceCode.UserData
{
	using System;
	using System.Runtime.CompilerServices;
	using System.Text;
	using System.Xml;

	using MELMEREN;
	using MELMEREN.CodeCompletion;
	using MELMEREN.CSharpParser.CodeCompletion;
	using MELMEREN.SourceCode.Languages;
	using MELMEREN.TextDocument;
	using MELMEREN.Threading;
	using MELMEREN.XUtility;

	[Serializable]
	public class TextCode : Code, IXmlCustomSerializer
	{
		/// <summary>
		/// Read only by the constructors, so a change affects only TextCode objects created later.
		/// </summary>
		public static bool UndoRedoBufferIncluded
		{
			get
			{
				return undoRedoBufferIncluded;
			}
			set
			{
				undoRedoBufferIncluded = value;
			}
		}
		private static bool undoRedoBufferIncluded = true;

		public override ICodeGenerator CreateCodeGenerator()
		{
			return new TextCodeGenerator();
		}

		protected TextCode(XmlLoaderInfo info) : base(info)
		{
			// The lock comes from the loader's superior values under "SyncLock"; unlike the public
			// constructor, it is not checked for null.
			IReaderWriterLock syncLock = (IReaderWriterLock)info.SuperiorValues["SyncLock"];

			document = new Document(
				syncLock,
				(undoRedoBufferIncluded ? AbstractUndoRedoBufferCreator.Default : AbstractUndoRedoBufferCreator.None)
				);
			// Subscribing here makes every text edit raise this object's Changed event.
			document.Text.Changed += new TextReplaceEventHandler(document_Text_Changed);

			// Starts in the Source area; owners such as DirectClassContent change it afterwards.
			updater = new CodeCompletionUpdater(CodeCompletionArea.Source);
			textSource = new TextSourceImpl(this);
			updater.Source = textSource;
		}

		public TextCode(LanguageEntity owner, IReaderWriterLock syncLock) : base(owner)
		{
			if (syncLock == null)
			{
				throw new ArgumentNullException("syncLock");
			}

			document = new Document(
				syncLock,
				(undoRedoBufferIncluded ? AbstractUndoRedoBufferCreator.Default : AbstractUndoRedoBufferCreator.None)
				);
			document.Text.Changed += new TextReplaceEventHandler(document_Text_Changed);

			updater = new CodeCompletionUpdater(CodeCompletionArea.Source);
			textSource = new TextSourceImpl(this);
			updater.Source = textSource;
		}

		public IReaderWriterLock SyncLock
		{
			get
			{
				return document.SyncLock;
			}
		}

		public Document Document
		{
			get
			{
				return document;
			}
		}

		public CodeCompletionUpdater Updater
		{
			get
			{
				return updater;
			}
		}

		public ICodeCompletionTextSource TextSource
		{
			get
			{
				return textSource;
			}
		}

		public override bool IsEmpty
		{
			get
			{
				return(document.Text.Length == 0);
			}
		}

		public string Text
		{
			get
			{
				return(document.Text.Contents);
			}

			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}

				// The document's writer lock is taken first and then the undo controller's; a null
				// in the using statement is skipped.
				using (document.SyncLock.AcquireWriter())
				{
					IUndoRedoBufferController undoController = document.UndoRedoBufferController;

					using ((undoController == null) ? null : undoController.SyncLock.AcquireWriter())
					{
						if (undoController != null)
						{
							undoController.BeginTransaction();
						}

						try
						{
							TextCoordinates start = document.StartCoordinates;
							TextCoordinates end = document.EndCoordinates;
							// The old text is captured only when there is an undo controller to
							// record it.
							string oldText = ((undoController == null) ? null : document.Text.Contents);
							TextCoordinates newEnd;
							// Replaces everything between the document's start and end
							// coordinates; newEnd receives where the new text ends.
							document.Text.Replace(start, end, value, out newEnd);

							if (undoController != null)
							{
								// The replacement is recorded and committed as one transaction; on
								// an exception, it is reported, rolled back and rethrown.
								undoController.Replacement(
									start, end, oldText,
									newEnd, value,
									ControllerState.Empty, ControllerState.Empty);
								undoController.CommitTransaction(null);
							}
						}
						catch (Exception solution)
						{
							ErrorReportingLogger.ReportNonfatalException(solution);

							if (undoController != null)
							{
								undoController.RollbackTransaction(null);
							}

							throw;
						}
					}
				}
			}
		}

		protected override ExtensionCodeNode GetCodeCompletionNode()
		{
			return updater.CodeNode;
		}

		private void document_Text_Changed(object sender, TextReplaceEventArgs e)
		{
			OnChanged(new ChangeEventArgs(this));
		}

		public void Save(IXmlSaverObjectManager saverObjManager, XmlElement element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}

			StringBuilder str = new StringBuilder();
			// The newline on each side is removed again by Load; "]]>" would end the CDATA
			// section, so the marker takes its place, for example "a]]>b" saves as a newline, "a",
			// the marker, "b" and a newline.
			str.Append('\n');
			str.Append(document.Text.Contents);
			str.Append('\n');
			str.Replace(__CDataEnd, __CDataEndReplace);

			element.AppendChild(element.OwnerDocument.CreateCDataSection(str.ToString()));
		}

		public void Load(IXmlLoaderObjectManager loaderObjManager, XmlElement element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}

			StringBuilder str;
			// Only CDATA content has the marker turned back into "]]>"; a plain text child is
			// taken as it is, and any other first child loads an empty document.
			if (element.FirstChild is XmlCDataSection)
			{
				str = new StringBuilder();
				str.Append(((XmlCDataSection)element.FirstChild).Data);
				str.Replace(__CDataEndReplace, __CDataEnd);
			}
			else if (element.FirstChild is XmlText)
			{
				str = new StringBuilder();
				str.Append(((XmlText)element.FirstChild).InnerText);
			}
			else
			{
				document.Load(String.Empty);
				return;
			}

			// Line ends are normalised to "\n", one trailing and then one leading "\n" are
			// dropped, and "\n" becomes the document's newline; a lone "\n" loads as an empty
			// text.
			str.Replace(Environment.NewLine, "\n");

			if ((str.Length > 0) && (str[str.Length - 1] == '\n'))
			{
				str.Remove(str.Length - 1, 1);
			}

			if ((str.Length > 0) && (str[0] == '\n'))
			{
				str.Remove(0, 1);
			}

			str.Replace("\n", document.Text.LineDelimiterFinder.NewLine);
			document.Load(str.ToString());
		}

		public const string __CDataEnd = "]]>";
		/// <summary>
		/// Replaces "]]&gt;" in saved CDATA and is turned back into it on load.
		/// </summary>
		public const string __CDataEndReplace = "$CDataEnd_81344CF6_6798_42C3_B806_A70CE7842E24";

		private Document document;
		private CodeCompletionUpdater updater;
		private TextSourceImpl textSource;

		#region Text source
		/// <summary>
		/// Gives the code-completion updater read access to the text under the document's lock and
		/// tells it when the text or its parent changes.
		/// </summary>
		private class TextSourceImpl : ICodeCompletionTextSource
		{
			public TextSourceImpl(TextCode textCode)
			{
				if (textCode == null)
				{
					throw new ArgumentNullException("textCode");
				}

				this.textCode = textCode;
				parentObjectProvider = CodeCompletionUtilities.CreateWeakParentObjectProvider(this.textCode);

				// One handler serves both Changed and ParentChanged, so either one raises
				// SourceChanged.
				ChangeEventHandler changeEvent = new ChangeEventHandler(textCode_Changed);
				this.textCode.Changed += changeEvent;
				this.textCode.ParentChanged += changeEvent;
			}

			public IReaderWriterLock SyncLock
			{
				get
				{
					return textCode.document.SyncLock;
				}
			}

			[method: MethodImpl(MethodImplOptions.Synchronized)]
			public event EventHandler SourceChanged;

			public IParentObjectProvider ParentObjectProvider
			{
				get
				{
					IParentObjectProvider ret;

					using (SyncLock.AcquireReader())
					{
						ret = parentObjectProvider;
					}

					return ret;
				}
			}

			public TextLocation ParentTextLocation
			{
				get
				{
					return textCode.ParentTextLocation;
				}
			}

			public System.IO.TextReader GetText()
			{
				Document document = textCode.document;
				System.IO.TextReader ret;

				// The text is copied out under the reader lock, so the returned reader is not
				// affected by later edits.
				using (document.SyncLock.AcquireReader())
				{
					ret = ((document == null) ? System.IO.TextReader.Null : new System.IO.StringReader(document.Text.Contents));
				}

				return ret;
			}

			public System.IO.TextReader GetText(TextCoordinates start, TextCoordinates end)
			{
				Document document = textCode.document;
				System.IO.TextReader ret;

				using (document.SyncLock.AcquireReader())
				{
					// Only the text between the two coordinates goes into the reader.
					ret = ((document == null) ? System.IO.TextReader.Null : new System.IO.StringReader(document.Text.Substring(start, end)));
				}

				return ret;
			}

			private void textCode_Changed(object sender, ChangeEventArgs e)
			{
				// Passed on with empty arguments, as SourceChanged carries no detail of the
				// change.
				if (SourceChanged != null)
				{
					SourceChanged(this, EventArgs.Empty);
				}
			}

			private TextCode textCode;
			private IParentObjectProvider parentObjectProvider;
		}
		#endregion Text source
	}
}
