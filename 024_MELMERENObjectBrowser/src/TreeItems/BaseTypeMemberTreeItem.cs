/*
 * Base for tree nodes that stand for members of a type. Each node's full name comes from the
 * current language, composed from the representant object of the node's resolution.
 */
using System;

namespace MELMEREN.ObjectBrowser.TreeItems
{
	using CodeCompletion;

	using SourceCode.Navigator;
	using SourceCode.Languages;

	internal abstract class BaseTypeMemberTreeItem : BaseSourceCodeTreeItem
	{
		protected override string ItemFullName
		{
			get
			{
				ICodeCompletionObjectResolution resolution = Resolution;
				ICodeCompletionObject ccObject = resolution.Representant.Object;
				return LanguageManager.CurrentLanguage.ComposeFullName(ccObject);
			}
		}

		public BaseTypeMemberTreeItem(ICodeCompletionObjectResolution resolution)
			: base(resolution)
		{
		}
	}
}
