using System;
using System.Diagnostics;

namespace MELMEREN.CodeCompletion {
	/// <summary>
	/// Used in the internals of the <see cref="MelmerenCodeCompletionConcept"/>.
	/// </summary>
	[DebuggerStepThrough]
	public class ObjectResolutionItem {
		/// <summary>
		/// A shared zero-length array that callers can return in place of allocating a new empty
		/// one.
		/// </summary>
		public static readonly ObjectResolutionItem[] EmptyArray = new ObjectResolutionItem[0];

		/// <summary>
		/// Never <c>null</c>.
		/// </summary>
		public readonly ICodeCompletionObject Object;
		/// <summary>
		/// Never <c>null</c>.
		/// </summary>
		public readonly TypeSubstitutionMap SubstitutionMap;

		/// <summary>
		/// Both arguments are required, which keeps the never-null promise made for both fields.
		/// </summary>
		public ObjectResolutionItem(ICodeCompletionObject obj, TypeSubstitutionMap substitutionMap) {
			if (obj == null) {
				throw new ArgumentNullException("obj");
			}
			if (substitutionMap == null) {
				throw new ArgumentNullException("substitutionMap");
			}
			Object = obj;
			SubstitutionMap = substitutionMap;
		}
	}
}
