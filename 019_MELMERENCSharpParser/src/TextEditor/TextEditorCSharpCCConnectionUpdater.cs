/*
 * Serves completion queries from a CodeCompletionUpdater's source text and code tree, acting as
 * the single connection for every position. Coordinates pass through unchanged and no real lock is
 * used. Context lookup instead suspends the updater while it searches the code tree. The updater's
 * Area selects which finder entry point runs.
 */
using System;
using MELMEREN;
using MELMEREN.CodeCompletion;
using MELMEREN.CodeCompletion.TextEditor;
using MELMEREN.CSharpParser.CodeCompletion;
using MELMEREN.SourceCode;
using MELMEREN.Threading;

namespace MELMEREN.CSharpParser.TextEditor
{
	//===========================================================
	//  Class TextEditorCSharpCCConnectionUpdater
	//-----------------------------------------------------------
	
	public class TextEditorCSharpCCConnectionUpdater : TextEditorCSharpCCConnectionBase, ICCConnectionProvider
	{
		protected readonly CodeCompletionUpdater Updater;

		public TextEditorCSharpCCConnectionUpdater(CodeCompletionUpdater updater)
		{
			if (updater == null)
				throw new ArgumentNullException("updater");
			
			Updater = updater;
		}

		#region ICCConnection Members

		/// <summary>
		/// NullLock is returned here; GetContext relies on Suspend/Resume rather than this lock.
		/// </summary>
		public override IReaderWriterLock SyncLock { get { return ReaderWriterLock.NullLock; } }

		public override TextLocation ParentTextLocation
		{ 
			get { return Updater.Source.ParentTextLocation; }
		}

		/// <summary>
		/// Connection and global coordinates are the same here, so both conversions return their
		/// input.
		/// </summary>
		public override TextCoordinates FromConnectionCoordinates(TextCoordinates connCoords)
		{
			return connCoords;
		}

		public override TextCoordinates ToConnectionCoordinates(TextCoordinates globalCoords)
		{
			return globalCoords;
		}

		public override ICodeCompletionObject GetContext(TextCoordinates connCoords, out TextCoordinates contextCoords)
		{
			// Suspend comes before reading CodeNode, and Resume runs in finally, so it still
			// happens after an early return or an exception.
			Updater.Suspend();
			try
			{
				contextCoords = connCoords;
				CodeNode codeNode = Updater.CodeNode;
				if (codeNode != null)
				{
					CodeNode node = codeNode.Find(connCoords);
					// If no node is found at the position, the search falls back to the root node,
					// so the root's nearest completion object is used.
					ICodeCompletionObject nearestCCObject = (node ?? codeNode).NearestCCObject;
					if (nearestCCObject != null)
						return Utility.GetResolutionObject(nearestCCObject);
				}
				return null;
			}
			finally
			{
				Updater.Resume();
			}
		}
	
		#endregion

		#region TextEditorCSharpCCConnectionBase methods

		protected override System.IO.TextReader CreateTextReader()
		{
			return Updater.Source.GetText();
		}

		protected override System.IO.TextReader CreateTextReader(TextCoordinates connStart, TextCoordinates connEnd)
		{

			return Updater.Source.GetText(connStart, connEnd);
		}

		protected override bool FindActivePoint(CSharpActivePointFinder activePtFinder)
		{
			// Each area picks the matching finder entry, with Statements and StatementBlock both
			// using the block search; any other area returns false, so the base query yields empty
			// results.
			switch (Updater.Area)
			{
				case CodeCompletionArea.CompilationUnit:
					activePtFinder.FindInFile();
					return true;
				case CodeCompletionArea.Statements:
				case CodeCompletionArea.StatementBlock:
					activePtFinder.FindInBlock();
					return true;
				case CodeCompletionArea.Expression:
					activePtFinder.FindInExpression();
					return true;
				case CodeCompletionArea.ClassBody:
					activePtFinder.FindInClassBody();
					return true;
				case CodeCompletionArea.NamespaceBody:
					activePtFinder.FindInNamespaceBody();
					return true;
				default:
					return false;
			}
		}
		#endregion

		#region ICCConnectionProvider Members

		public ICCConnection GetConnection(TextCoordinates globalCoords)
		{
			// The same instance serves every position, which matches the identity coordinate
			// conversions above.
			return this;
		}

		#endregion
	}

}
