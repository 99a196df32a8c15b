/*
 * Builds the chain of XmlInfoItem nodes from the root of an object's parent chain down to the
 * object itself, and returns the root. Every level holds a resolution in BasicInfo mode. The
 * deepest node is marked IsMain and handed to SetItemInfo, which subclasses override to pick its
 * mode and add children.
 */
using System;

using MELMEREN.CodeCompletion;
using MELMEREN.ObjectBrowser.Controls;

namespace MELMEREN.ObjectBrowser.Services
{
	internal class BaseXmlInfoItemCreator : IXmlInfoItemCreator
	{
		protected ICodeCompletionObject _ccObject;
		
		private NavigatorTree.NavigatorTreeSettings settings;
		public NavigatorTree.NavigatorTreeSettings Settings { get { return settings; } }

		/// <summary>
		/// Throws when settings is null, because subclasses filter with it.
		/// </summary>
		public BaseXmlInfoItemCreator(ICodeCompletionObject ccObject, NavigatorTree.NavigatorTreeSettings settings)
		{
			if(settings==null)
				throw new ArgumentNullException("settings");
			this.settings= settings;
			_ccObject= ccObject;
		}
		
		/// <summary>
		/// Returns the root node, not the main one, so callers get the whole path.
		/// </summary>
		public XmlInfoItem Create()
		{
			XmlInfoItem rootInfo;
			XmlInfoItem mainInfo= Create_Parent(_ccObject, out rootInfo);
			mainInfo.IsMain= true;
			SetItemInfo(mainInfo);
			return rootInfo;
		}

		protected virtual void SetItemInfo(XmlInfoItem item)
		{
			item.Mode= GeneratorModes.FullInfo;
		}

		/// <summary>
		/// Recurses to the parentless ancestor, which becomes the root with only itself in its
		/// resolution. Below the root, a namespace or type is looked up again by name in every
		/// container of the parent's resolution, so all same-named matches of the same kind and
		/// generic arity gather into one resolution. Any other member is added directly.
		/// </summary>
		private XmlInfoItem Create_Parent(ICodeCompletionObject ccObject, out XmlInfoItem rootInfo)
		{
			if(ccObject.Parent==null)
			{
				DefaultCodeCompletionObjectResolution resolution= new DefaultCodeCompletionObjectResolution();
				resolution.Add(ccObject, TypeSubstitutionMap.EmptyMap);
				XmlInfoItem xmlInfoItem= new XmlInfoItem(resolution,GeneratorModes.BasicInfo);
				rootInfo= xmlInfoItem;
				return xmlInfoItem;
			}
			XmlInfoItem item= Create_Parent(ccObject.Parent,out rootInfo);
			DefaultCodeCompletionObjectResolution resolution2= new DefaultCodeCompletionObjectResolution();
			if(Utility.IsNamespaceOrTypeDeclaration(ccObject.Classification))
			{
				// Matches must share the object's classification and type-parameter count, so a
				// type with one type parameter excludes a same-named non-generic type.
				CreateParentCCResult ccResult= new CreateParentCCResult(resolution2,ccObject.Classification,ccObject.TypeParameters.Count);
				foreach(ObjectResolutionItem objectResolutionItem in item.Resolution)
				{
					ICodeCompletionContainer container= objectResolutionItem.Object.Container;
					container.ListNamespaces(ccObject.Name, ccResult);
					container.ListTypes(ccObject.Name, ccResult);
				}
			}
			else
				resolution2.Add(ccObject, TypeSubstitutionMap.EmptyMap);
			XmlInfoItem newInfoItem= new XmlInfoItem(resolution2,GeneratorModes.BasicInfo);
			item.Items.Add(newInfoItem);
			return newInfoItem;
		}
		
		#region class CreateParentCCResult
		/// <summary>
		/// Receives listing callbacks and keeps only objects with the given classification and
		/// type-parameter count.
		/// </summary>
		private class CreateParentCCResult : ICodeCompletionResult
		{
			private readonly DefaultCodeCompletionObjectResolution resolution;
			private readonly CodeCompletionClassification filterClassification;
			private readonly int typeParameterCount;
			
			public CreateParentCCResult(DefaultCodeCompletionObjectResolution resolution, CodeCompletionClassification filterClassification, int typeParameterCount)
			{
				this.resolution= resolution;
				this.filterClassification= filterClassification;
				this.typeParameterCount= typeParameterCount;
			}

			public void Add(ICodeCompletionObject ccObject)
			{
				if(ccObject.Classification==filterClassification && ccObject.TypeParameters.Count==typeParameterCount)
					resolution.Add(ccObject, TypeSubstitutionMap.EmptyMap);
			}
		}
		#endregion
	}
}
