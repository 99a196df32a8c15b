/*
 * Extension helpers that connect references, code objects and change notifiers to code-completion
 * objects. They collect the root completion object of each reference, walk up parent or owner
 * chains to the nearest completion object, and open an object's XML documentation as a reader. The
 * weak provider stores only the notifier and runs that walk each time ParentObject is read, so the
 * answer follows the notifier's position at read time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using MELMEREN.CodeCompletion;

namespace MELMEREN.SourceCode {
	public static class CodeCompletionUtilities {

		/// <summary>
		/// Fills a fresh list through the other overload and copies it out; an empty collection
		/// gives an empty array, and duplicate roots are kept.
		/// </summary>
		public static ICodeCompletionObject[] ToCompilationUnits(this IReferenceCollection references) {
			List<ICodeCompletionObject> list;
			list = new List<ICodeCompletionObject>();
			ToCompilationUnits(references, list);
			return list.ToArray();
		}

		/// <summary>
		/// Results are appended after whatever the destination already holds; references lacking a
		/// root namespace, or roots lacking a completion root, add nothing.
		/// </summary>
		public static void ToCompilationUnits(this IReferenceCollection references, List<ICodeCompletionObject> destination) {
			if (destination == null) {
				throw new ArgumentNullException("destination");
			}
			if (references == null) {
				throw new ArgumentNullException("references");
			}
			foreach (IReference reference in references) {
				IRootNamespace root;
				root = reference.RootNamespace;
				if (root != null) {
					ICodeCompletionObject ccObj;
					ccObj = root.CodeCompletionRoot;
					if (ccObj != null) {
						destination.Add(ccObj);
					}
				}
			}
		}

		public static IParentObjectProvider CreateWeakParentObjectProvider(this IChangeNotifier changeNotifier) {
			return new WeakNearestCodeCompletionObjectProvider(changeNotifier);
		}

		private class WeakNearestCodeCompletionObjectProvider : IParentObjectProvider {
			private readonly IChangeNotifier changeNotifier;
			public WeakNearestCodeCompletionObjectProvider(IChangeNotifier changeNotifier) {
				if (changeNotifier == null) {
					throw new ArgumentNullException("changeNotifier");
				}
				this.changeNotifier = changeNotifier;
			}
			/// <summary>
			/// Throws rather than returning null when the walk finds no completion object above the
			/// notifier.
			/// </summary>
			public ICodeCompletionObject ParentObject {
				get {
					ICodeCompletionObject container;
					container = changeNotifier.GetNearestObject();
					if (container == null) {
						throw new InvalidOperationException("CC object not connected to root CC database.");
					}
					return container;
				}
			}
		}

		/// <summary>
		/// The object itself counts as a match; for a chain A, B, C where only B is a completion
		/// object, B is returned, and null comes back when the chain ends with no match.
		/// </summary>
		public static ICodeCompletionObject GetNearestObject(this ICodeObject codeObject) {
			while (codeObject != null) {
				ICodeCompletionObject ccObj;
				ccObj = codeObject as ICodeCompletionObject;
				if (ccObj != null) {
					return ccObj;
				}
				codeObject = codeObject.Parent;
			}
			return null;
		}

		/// <summary>
		/// Once a notifier that is also a code object is met, the search moves to its Parent chain
		/// and never returns to the Owner chain, so a null from there is final.
		/// </summary>
		public static ICodeCompletionObject GetNearestObject(this IChangeNotifier notifier) {
			while (notifier != null) {
				ICodeObject codeObject;
				codeObject = notifier as ICodeObject;
				if (codeObject != null) {
					return codeObject.GetNearestObject(); // Better to use codeObject here, in case the result provided is a valid ICCO (otherwise CC graph might miss some links)
				} else {
					ICodeCompletionObject ccObj;
					ccObj = notifier as ICodeCompletionObject;
					if (ccObj != null) {
						return ccObj;
					}
				}
				notifier = notifier.Owner;
			}
			return null;
		}


		/// <summary>
		/// Null comes back when the underlying object lacks IHasXmlDocumentation or has no outer
		/// XML; the resolver is cleared so no external entities are fetched, and the caller must
		/// dispose the reader.
		/// </summary>
		public static XmlReader GetXmlDocumentation(this ICodeCompletionObject ccObj) {
			string xmlDocOuter;
			{
				IHasXmlDocumentation hasXmlDocs;
				hasXmlDocs = ccObj.UnderlyingObject as IHasXmlDocumentation;
				xmlDocOuter = hasXmlDocs != null ? hasXmlDocs.GetXmlDocumentationOuter() : null;
				if (xmlDocOuter == null) {
					return null;
				}
			}
			XmlReader reader;
			reader = new XmlTextReader(new System.IO.StringReader(xmlDocOuter)) { XmlResolver = null };
			return reader;
		}
	}
}
