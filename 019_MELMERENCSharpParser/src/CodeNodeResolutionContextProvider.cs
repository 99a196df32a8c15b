using System;
using MELMEREN.CodeCompletion;
using MELMEREN.SourceCode;

namespace MELMEREN.CSharpParser
{
	/// <summary>
	/// Implements ICodeDomResolutionContextProvider for CodeNode objects
	/// that contain resolution results.
	/// </summary>
	/// <remarks>
	/// The locations where the provided resolution context is limited by
	/// location of the provided code node.
	/// </remarks>
	public class CodeNodeResolutionContextProvider : ICodeDomResolutionContextProvider
	{
		private readonly CodeNode codeNode;

		public CodeNodeResolutionContextProvider(CodeNode codeNode)
		{
			if (codeNode == null)
			{
				throw new ArgumentNullException("codeNode");
			}
			
			this.codeNode = codeNode;
		}

		/// <summary>
		/// Falls back to the root's NearestCCObject when no inner node covers the coordinates, so a
		/// context is always returned.
		/// </summary>
		public ResolutionContext GetResolutionContext(TextCoordinates coordinates)
		{
			// use NearestCCObject from innermose available code node
			CodeNode findNode = this.codeNode.Find(coordinates);
			return new ResolutionContext(((findNode != null) ? findNode : this.codeNode).NearestCCObject);
		}
	}
}
