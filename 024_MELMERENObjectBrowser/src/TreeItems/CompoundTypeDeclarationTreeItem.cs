/*
 * Tree node for a type that can hold members. Its caption is the short form of the type's simple
 * name. HasChildren and LoadItemsAtOnce both walk every object in the resolution and ask its
 * container to list nested types and non-type members. The emptiness tester only reports whether
 * that listing yields anything. The loader collects the objects that lack the Overriden flag into
 * a fresh resolution and turns them into child nodes. When the type has a base type or any
 * interface, one extra bases-and-interfaces child is added before the members.
 */
using System;

namespace MELMEREN.ObjectBrowser.TreeItems
{
	using CodeCompletion;
	using SourceCode.Navigator;
	using SourceCode.Languages;
	using SourceCode.ReflectedData;

	using Windows.Forms;

	internal abstract class CompoundTypeDeclarationTreeItem : TypeDeclarationTreeItem
	{
		protected class CaptionCell : BaseCaptionCell
		{
			protected override string CurrentText
			{
				get
				{
					ICodeCompletionObjectResolution resolution =
						((CompoundTypeDeclarationTreeItem) Item).Resolution;
					ICodeCompletionObject ccObject = resolution.Representant.Object;
					GeneralName name = Utility.BuildTypeOrMemberSimpleName(ccObject);

					return LanguageManager.CurrentLanguage.FormatNameShort(name);
				}
			}
		}

		/// <summary>
		/// Reports a type as non-empty when any container behind the resolution lists a nested type
		/// or a non-type member.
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
					// Each object in the resolution has its own container, so members from all of
					// its parts are considered together.
					container = item.Object.Container;
					container.ListTypes(null, this);
					container.ListNontypeMembers(null, this);
				}
			}
		}

		/// <summary>
		/// Collects listed objects into the given resolution. As add controller it accepts every
		/// object and gives it an empty type substitution map.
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
				// Objects with the Overriden flag set are skipped. All other objects are added
				// with this instance acting as their add controller.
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

		/// <summary>
		/// Cached HasChildren answer. It is reused only once emptynessLoaded is set, and that
		/// happens only for DataObject representants.
		/// </summary>
		private bool hasChildren;
		private bool emptynessLoaded;

		public CompoundTypeDeclarationTreeItem(ICodeCompletionObjectResolution resolution)
			: base(resolution)
		{
			Cells.Add(new CaptionCell());
		}

		public override bool HasChildren
		{
			get
			{
				ICodeCompletionObjectResolution resolution = Resolution;

				// Only DataObject representants cache the answer; other kinds rescan on every
				// call. The flag is set before the scan, and the assignments below store the
				// result, so the next call returns it directly.
				if (Resolution.Representant.Object is DataObject)
				{
					if (emptynessLoaded)
					{
						return hasChildren;
					}

					emptynessLoaded = true;
				}

				// A base type or any interface is enough to report children, because
				// LoadItemsAtOnce adds a bases-and-interfaces node in that case. The container
				// scan is then skipped.
				ICodeCompletionBaseTypes baseTypes = Utility.GetBaseTypes(resolution);
				if (baseTypes != null)
				{
					if (baseTypes.BaseType != null || baseTypes.Interfaces.Count > 0)
					{
						return hasChildren = true;
					}
				}

				return hasChildren =
					!new ContainerEmptynessTester(resolution).TestEmptyness();
			}
		}

		protected override void LoadItemsAtOnce()
		{
			// These visibility flags are handed to every child so that each child sets its own
			// ItemVisible.
			ItemVisibilityFlags flags = TreeControl.Settings.VisibilityFlags;

			ICodeCompletionObjectResolution resolution = Resolution;

			ICodeCompletionBaseTypes baseTypes = Utility.GetBaseTypes(resolution);
			if (baseTypes != null)
			{
				if (baseTypes.BaseType != null || baseTypes.Interfaces.Count > 0)
				{
					Items.Add(new TreeItemBasesAndInterfaces(resolution));
				}
			}

			// Members from all parts are gathered into this new resolution and grouped into name
			// resolutions, which the loops below walk.
			DefaultCodeCompletionResolution ccResolution =
				new DefaultCodeCompletionResolution();

			LoaderResult loader = new LoaderResult(ccResolution);
			ICodeCompletionContainer container;
			foreach (ObjectResolutionItem item in resolution)
			{
				container = item.Object.Container;
				container.ListTypes(null, loader);
				container.ListNontypeMembers(null, loader);
			}

			ICodeCompletionObject ccObject;
			DefaultCodeCompletionObjectResolution objectResolution;

			TreeItem externalItem;
			foreach (ICodeCompletionNameResolution nameResolution in ccResolution)
			{
				foreach (ICodeCompletionObjectResolution objectResolution_ in nameResolution)
				{
					// Empty object resolutions produce no node.
					if (objectResolution_.Count > 0)
					{
						// A group whose objects all agree on a type-declaration classification
						// becomes one node through the factory. Any other group is split into one
						// node per object.
						if (objectResolution_.IsClassificationConsistent &&
							Utility.IsTypeDeclaration(objectResolution_.Representant.
								Object.Classification))
						{
							Items.Add(Create(objectResolution_, flags));
						}
						else
						{
							foreach (ObjectResolutionItem rItem in objectResolution_)
							{
								ccObject = rItem.Object;
								// Each member gets its own single-object resolution with an empty
								// map. For example, a name with two method overloads yields two
								// separate MethodTreeItem nodes.
								objectResolution = new DefaultCodeCompletionObjectResolution();
								objectResolution.Add(ccObject, TypeSubstitutionMap.EmptyMap);
								switch (ccObject.Classification)
								{
									case CodeCompletionClassification.TypeConstructor:
										externalItem = new TypeConstructorTreeItem(
											objectResolution, flags);
										break;
									case CodeCompletionClassification.Constructor:
										externalItem = new ConstructorTreeItem(
											objectResolution, flags);
										break;
									case CodeCompletionClassification.Destructor:
										externalItem = new DestructorTreeItem(
											objectResolution, flags);
										break;
									case CodeCompletionClassification.Field:
										externalItem = new FieldTreeItem(objectResolution, flags);
										break;
									case CodeCompletionClassification.Property:
										externalItem = new PropertyTreeItem(objectResolution, flags);
										break;
									case CodeCompletionClassification.Method:
										externalItem = new MethodTreeItem(objectResolution, flags);
										break;
									case CodeCompletionClassification.Event:
										externalItem = new EventTreeItem(objectResolution, flags);
										break;
									case CodeCompletionClassification.Indexer:
										externalItem = new IndexerTreeItem(objectResolution, flags);
										break;
									case CodeCompletionClassification.SymbolOperator:
									case CodeCompletionClassification.CastOperator:
										externalItem = new OperatorTreeItem(objectResolution, flags);
										break;
									// Classifications missing from this switch, such as a type
									// inside an inconsistent group, get no node; continue moves on
									// to the next object.
									default:
										continue;
								}

								Items.Add(externalItem);
							}
						}
					}
				}
			}
		}
	}
}
