/*
 * Builds the parent chain for an object without adding children or changing the main node's
 * BasicInfo mode.
 */
using MELMEREN.CodeCompletion;
using MELMEREN.ObjectBrowser.Controls;

namespace MELMEREN.ObjectBrowser.Services
{
	internal class OverloadsXmlInfoItemCreator : BaseXmlInfoItemCreator
	{
		public OverloadsXmlInfoItemCreator(ICodeCompletionObject ccObject, NavigatorTree.NavigatorTreeSettings settings) : base (ccObject, settings)
		{}
		
		protected override void SetItemInfo(XmlInfoItem info)
		{
		}
	}
}
