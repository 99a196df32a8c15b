/*
 * Base for type nodes. It provides a factory that picks the node class matching a resolution's
 * classification, and shared naming rules. Nodes sort by the plain type name, and the full name is
 * composed by the current language.
 */
using System;

namespace MELMEREN.ObjectBrowser.TreeItems
{
	using CodeCompletion;
	using SourceCode.Navigator;
	using SourceCode.Languages;

	using Windows.Forms;

	internal abstract class TypeDeclarationTreeItem : BaseSourceCodeTreeItem
	{
		public static TypeDeclarationTreeItem Create(
			ICodeCompletionObjectResolution resolution,
			ItemVisibilityFlags flags)
		{
			// A null resolution is rejected outright, whereas an empty one still yields a node.
			if (resolution == null)
			{
				throw new ArgumentNullException("resolution");
			}

			// Only a non-empty resolution whose objects agree in classification is dispatched.
			// Empty, mixed or unlisted cases fall back to UnknownTypeDeclarationTreeItem, which
			// receives no visibility flags.
			if ((resolution.Count > 0) && resolution.IsClassificationConsistent)
			{
				switch (resolution.Representant.Object.Classification)
				{
					case CodeCompletionClassification.Class:
						return new ClassTreeItem(resolution, flags);
					case CodeCompletionClassification.Structure:
						return new StructureTreeItem(resolution, flags);
					case CodeCompletionClassification.Interface:
						return new InterfaceTreeItem(resolution, flags);
					case CodeCompletionClassification.Delegate:
						return new DelegateTreeItem(resolution, flags);
					case CodeCompletionClassification.Enumeration:
						return new EnumerationTreeItem(resolution, flags);
				}
			}

			return new UnknownTypeDeclarationTreeItem(resolution);
		}

		public TypeDeclarationTreeItem(ICodeCompletionObjectResolution resolution)
			: base(resolution)
		{
		}

		protected override string SortString
		{
			get
			{
				ICodeCompletionObjectResolution resolution = Resolution;
				ICodeCompletionObject ccObject = resolution.Representant.Object;
				return ccObject.Name;
			}
		}

		protected override string ItemFullName
		{
			get
			{
				ICodeCompletionObjectResolution resolution = Resolution;
				ICodeCompletionObject ccObject = resolution.Representant.Object;
				return LanguageManager.CurrentLanguage.ComposeFullName(ccObject);
			}
		}
	}
}
