using System;
using System.Reflection;

namespace MELMEREN.CodeCompletion // Top Namespace
{
    #region AssemblyReference
    /// <summary>
    /// Implementation of <see cref="ICodeCompletionReference"/> for files (assembly reference).
    /// </summary>
    /// <seealso cref="AbstractReference"/>
    public class AssemblyReference : AbstractReference
    {
        private readonly AssemblyName assemblyName;

        #region Initialization
        
        /// <summary>
        /// Creates a <see cref="AssemblyReference"/> instance providing information about a specified assembly.
        /// </summary>
        /// <param name="assemblyName">The <see cref="AssemblyName"/> identifying the assembly, e.g. by full name (fully specified with <i>version</i> and <i>public key token</i>).</param>
        /// <exception cref="ArgumentNullException"><paramref name="assemblyName"/> is <c>null</c>.</exception>
        public AssemblyReference(AssemblyName assemblyName)
        {
            if (assemblyName == null)
            {
                throw new ArgumentNullException("assemblyName");
            }
            // The AssemblyName object is kept by reference, not copied, so changes the caller
            // makes to it later show through.
            this.assemblyName = assemblyName;
        }

        #endregion Initialization

        #region ICodeCompletionReference Members
        
        /// <inheritdoc/>
        public override CodeCompletionReferenceCategory Category
        {
            get
            {
                // This class always reports the Assembly category; other categories need another
                // subclass of AbstractReference.
                return CodeCompletionReferenceCategory.Assembly;
            }
        }

        /// <inheritdoc/>
        public override AssemblyName AssemblyName
        {
            get
            {
                return assemblyName;
            }
        }
        
        #endregion ICodeCompletionReference Members
    }
    #endregion AssemblyReference
}
