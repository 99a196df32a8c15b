/*
 * Tree node for a namespace. Its children are found by asking every container in the resolution
 * for namespaces and types. Each consistent name group becomes either a type node or a nested
 * NamespaceTreeItem. HasChildren runs a similar container scan through an emptiness tester and
 * caches the answer for DataObject representants. Loading also works without a tree control: it
 * falls back to showing all items and leaves sub-namespaces out.
 */
using System;

namespace MELMEREN.ObjectBrowser.TreeItems
{
	using CodeCompletion;
	using SourceCode.Navigator;
	using SourceCode.ReflectedData;

	using Windows.Forms;

	internal abstract class GeneralNamespaceTreeItem : BaseSourceCodeTreeItem
	{
		/// <summary>
		/// Unlike the loader, this tester always lists namespaces, even when the settings flatten
		/// them.
		/// </summary>
		private class ContainerEmptynessTester : AbstractCodeCompletionContainerEmptynessTester
		{
			private readonly ICodeCompletionObjectResolution resolution;

			public ContainerEmptynessTester(ICodeCompletionObjectResolution resolution)
			{
				this.resolution = resolution;
			}

			protected override void ListContainer()
			{
				ICodeCompletionContainer container;
				foreach (ObjectResolutionItem item in resolution)
				{
					container = item.Object.Container;
					container.ListNamespaces(null, this);
					container.ListTypes(null, this);
				}
			}
		}

		/// <summary>
		/// Skips objects flagged Overriden and accepts the rest with an empty substitution map.
		/// </summary>
		private class LoaderResult : ICodeCompletionResult,
			DefaultCodeCompletionResolution.IAddController
		{
			private readonly DefaultCodeCompletionResolution resolution;

			public LoaderResult(DefaultCodeCompletionResolution resolution)
			{
				this.resolution = resolution;
			}

			public void Add(ICodeCompletionObject ccObject)
			{
				if ((ccObject.Additionals &
					CodeCompletionAdditionals.Overriden) == 0)
				{
					resolution.Add(ccObject, this);
				}
			}

			public Object CreationKey
			{
				get
				{
					return null;
				}
			}

			public bool AddControl(
				ICodeCompletionObject ccObject,
				DefaultCodeCompletionNameResolution resolution,
				out TypeSubstitutionMap map)
			{
				map = TypeSubstitutionMap.EmptyMap;
				return true;
			}
		}

		private bool hasChildren;
		private bool emptynessLoaded;

		public GeneralNamespaceTreeItem(ICodeCompletionObjectResolution resolution)
			: base(resolution)
		{
		}

		public override bool HasChildren
		{
			get
			{
				// The answer is cached only for DataObject representants. The flag is set first
				// and the assignment below stores the result, so later calls skip the scan.
				if (Resolution.Representant.Object is DataObject)
				{
					if (emptynessLoaded)
					{
						return hasChildren;
					}

					emptynessLoaded = true;
				}

				return hasChildren = !new ContainerEmptynessTester(Resolution).
					TestEmptyness();
			}
		}

		protected override NavigatorTreeItem.ItemComparer.Category SortCategory
		{
			get
			{
				return NavigatorTreeItem.ItemComparer.Category.Namespaces;
			}
		}

		protected override void LoadItemsAtOnce()
		{
			// ShowAll is the fallback when the node is not attached to a tree control.
			ItemVisibilityFlags flags = ItemVisibilityFlags.ShowAll;
			if (TreeControl != null)
			{
				flags = TreeControl.Settings.VisibilityFlags;
			}

			// Sub-namespaces are listed only when there is a tree control whose settings do not
			// flatten namespaces; otherwise only types are gathered.
			bool isNamespaceListed = (TreeControl != null) &&
				!TreeControl.Settings.FlattenNamespace;

			ICodeCompletionObjectResolution resolution = Resolution;

			DefaultCodeCompletionResolution ccResolution =
				new DefaultCodeCompletionResolution();

			LoaderResult loader = new LoaderResult(ccResolution);
			ICodeCompletionContainer container;
			foreach (ObjectResolutionItem item in resolution)
			{
				container = item.Object.Container;
				if (isNamespaceListed)
				{
					container.ListNamespaces(null, loader);
				}

				container.ListTypes(null, loader);
			}

			CodeCompletionClassification classification;
			NamespaceTreeItem assemblyItem;

			foreach (ICodeCompletionNameResolution nameResolution in ccResolution)
			{
				foreach (ICodeCompletionObjectResolution objectResolution in nameResolution)
				{
					// Groups that are empty, or whose objects disagree in classification, are
					// dropped entirely.
					if (objectResolution.Count > 0 &&
						objectResolution.IsClassificationConsistent)
					{
						classification = objectResolution.Representant.Object.Classification;

						if (Utility.IsTypeDeclaration(classification))
						{
							Items.Add(TypeDeclarationTreeItem.Create(objectResolution, flags));
						}
						else if (Utility.IsNamespace(classification))
						{
							// NamespaceTreeItem takes no flags in its constructor, so its
							// visibility is computed here, right after it is added.
							assemblyItem = new NamespaceTreeItem(objectResolution);
							Items.Add(assemblyItem);
							assemblyItem.ItemVisible =
								assemblyItem.UpdateVisibilityState(flags);
						}
					}
				}
			}
		}
	}
}
