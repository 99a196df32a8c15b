/*
 * Fills the main node of a members view with the contents of a namespace or type. With
 * FlattenNamespace on, nested namespaces are added first as a flat list under the main node;
 * otherwise namespaces are listed together with types and non-type members. Listings are grouped
 * by name through MemberListCCResult. Each group is then kept as one node, split into one node per
 * object, or filtered by member kind, with the NavigatorTree visibility settings applied
 * throughout. For any other main object, no children are added and the node keeps BasicInfo mode.
 */
using System;

using MELMEREN.CodeCompletion;
using MELMEREN.ObjectBrowser.Controls;

namespace MELMEREN.ObjectBrowser.Services
{
	internal class MembersXmlInfoItemCreator : BaseXmlInfoItemCreator
	{
		public MembersXmlInfoItemCreator(ICodeCompletionObject ccObject, NavigatorTree.NavigatorTreeSettings settings) : base (ccObject, settings)
		{
		}

		#region class MemberListCCResult

		/// <summary>
		/// Acts as the add controller for DefaultCodeCompletionResolution, passing every listed
		/// object into it.
		/// </summary>
		private class MemberListCCResult : ICodeCompletionResult, DefaultCodeCompletionResolution.IAddController
		{
			private readonly DefaultCodeCompletionResolution resolution;

			public MemberListCCResult(DefaultCodeCompletionResolution resolution)
			{
				this.resolution= resolution;
			}

			public void Add(ICodeCompletionObject ccObject)
			{
				resolution.Add(ccObject, this);
			}

			#region IAddController Members

			object DefaultCodeCompletionResolution.IAddController.CreationKey
			{
				get
				{
					return null;
				}
			}

			/// <summary>
			/// Accepts every object, with an empty substitution map.
			/// </summary>
			bool DefaultCodeCompletionResolution.IAddController.AddControl(ICodeCompletionObject ccObject, DefaultCodeCompletionNameResolution resolution, out TypeSubstitutionMap map)
			{
				map= TypeSubstitutionMap.EmptyMap;
				return true;
			}

			#endregion
		}
		#endregion

		protected override void SetItemInfo(XmlInfoItem info)
		{
			//	Are we currently showing a namespace?
			ICodeCompletionObjectResolution resolution= info.Resolution;
			// An empty or mixed resolution, or a main object that is a member, gets no children.
			if(resolution.Count>0 && resolution.IsClassificationConsistent && Utility.IsNamespaceOrTypeDeclaration(resolution.Representant.Object.Classification))
			{
				//	All types and nontype members are shown in this case		
				bool listNamespaces;
				// When namespaces are flattened, they are added by the recursive pass instead of
				// being listed again below.
				if(Settings.FlattenNamespace)
				{
					RecursiveGenerateFlattenNamespace(info, resolution);
					listNamespaces= false;
				}
				else
					listNamespaces= true;

				DefaultCodeCompletionResolution scopedList= new DefaultCodeCompletionResolution();
				MemberListCCResult memberListCCResult= new MemberListCCResult(scopedList);
				foreach(ObjectResolutionItem objectResolutionItem in resolution)
				{
					ICodeCompletionContainer container= objectResolutionItem.Object.Container;
					if(listNamespaces)
						container.ListNamespaces(null, memberListCCResult);
					container.ListTypes(null, memberListCCResult);
					container.ListNontypeMembers(null, memberListCCResult);
				}
				// Each name group yields one or more object resolutions, which are handled case by
				// case below.
				foreach(ICodeCompletionNameResolution scopedListNameResolution in scopedList)
					foreach(ICodeCompletionObjectResolution multipleResolution in scopedListNameResolution)
					{
						int count= multipleResolution.Count;
						if(count!=0)
						{
							if(multipleResolution.IsClassificationConsistent)
							{
								// A consistent group of several non-type members, such as
								// overloads, is split so that each object gets its own node and is
								// filtered on its own. A single object, or a namespace or type
								// group, stays as one node and is filtered as a whole.
								if(count>1 && !Utility.IsNamespaceOrTypeDeclaration(multipleResolution.Representant.Object.Classification))
								{
									foreach(ObjectResolutionItem resolutionItem in multipleResolution)
									{
										if(!NavigatorTree.NavigatorTreeSettings.IsVisible(resolutionItem.Object, Settings))
											continue;
										DefaultCodeCompletionObjectResolution objectResolution= new DefaultCodeCompletionObjectResolution();
										objectResolution.Add(resolutionItem.Object,resolutionItem.SubstitutionMap);
										info.Items.Add(new XmlInfoItem(objectResolution,GeneratorModes.BasicInfo));
									}
								}
								else if(NavigatorTree.NavigatorTreeSettings.IsVisible(multipleResolution, Settings))
									info.Items.Add(new XmlInfoItem(multipleResolution,GeneratorModes.BasicInfo));
							}
							else
							{
								//	No overloads are alloed for members and metatypes
								foreach(ObjectResolutionItem resolutionItem in multipleResolution)
								{
									// From a mixed group, only events, indexers, methods, fields
									// and properties are kept, each as its own node. Other kinds
									// are dropped.
									switch(resolutionItem.Object.Classification)
									{
										case CodeCompletionClassification.Event:
										case CodeCompletionClassification.Indexer:
										case CodeCompletionClassification.Method:
										case CodeCompletionClassification.Field:
										case CodeCompletionClassification.Property:
											if(!NavigatorTree.NavigatorTreeSettings.IsVisible(resolutionItem.Object, Settings))
												continue;
											DefaultCodeCompletionObjectResolution objectResolution= new DefaultCodeCompletionObjectResolution();
											objectResolution.Add(resolutionItem.Object,resolutionItem.SubstitutionMap);
											info.Items.Add(new XmlInfoItem(objectResolution,GeneratorModes.BasicInfo));
											break;
									}
								}
							}
						}
					}
			}
		}
		
		/// <summary>
		/// Adds every visible sub-namespace as a sibling under the same node and recurses into it,
		/// so a whole namespace subtree becomes one flat list. A namespace that fails IsVisible is
		/// skipped together with its descendants. Recursion stops at any resolution that is not a
		/// consistent namespace group.
		/// </summary>
		private void RecursiveGenerateFlattenNamespace(XmlInfoItem info, ICodeCompletionObjectResolution resolution)
		{
			if(resolution.Count>0 && resolution.IsClassificationConsistent && Utility.IsNamespace(resolution.Representant.Object.Classification))
			{
				DefaultCodeCompletionResolution scopedList= new DefaultCodeCompletionResolution();
				MemberListCCResult memberListCCResult= new MemberListCCResult(scopedList);
				foreach(ObjectResolutionItem objectResolutionItem in resolution)
				{
					ICodeCompletionContainer container= objectResolutionItem.Object.Container;
					container.ListNamespaces(null, memberListCCResult);
				}
				foreach(ICodeCompletionNameResolution scopedListNameResolution in scopedList)
					foreach(ICodeCompletionObjectResolution multipleResolution in scopedListNameResolution)
					{
						if(NavigatorTree.NavigatorTreeSettings.IsVisible(multipleResolution, Settings))
						{
							info.Items.Add(new XmlInfoItem(multipleResolution,GeneratorModes.BasicInfo));
							RecursiveGenerateFlattenNamespace(info, multipleResolution);
						}
					}
			}
		}
	}
}
