using System;

namespace MELMEREN.CodeCompletion // Top Namespace
{
    #region ExtensionCodeNode
    /// <summary>
    /// This node class is used as a placeholder for <see cref="IContainerExtension"/>.
    /// </summary>
    public class ExtensionCodeNode : CodeNode, IContainerExtension
    {
        /// <inheritdoc/>
        public override void Add(CodeNode node)
        {
            // Type parameters and formal parameters have to sit directly on their declaring node;
            // putting them in an extension would hide them from ListTypeParameters, which does not
            // search through extensions.
            if (node is TypeParameterCodeNode || node is ParameterCodeNode)
            {
                throw new ArgumentException("Invalid nodes for this container.", "node");
            }
            base.Add(node);
        }

        /// <inheritdoc/>
        public override ICodeCompletionObject NearestCCObject
        {
            get
            {
                // An extension has no code completion object of its own, so it passes the request
                // up to its parent; when detached it gives null.
                CodeNode parentNode = ParentNode;
                return parentNode == null ? null : parentNode.NearestCCObject;
            }
        }
    }
    #endregion ExtensionCodeNode
}
