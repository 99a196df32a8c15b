/*
 * Builds the parent chain for an object and switches the main node to FullInfo, as the base
 * creator does by default.
 */
using MELMEREN.CodeCompletion;
using MELMEREN.ObjectBrowser.Controls;

namespace MELMEREN.ObjectBrowser.Services
{
	internal class OverviewXmlInfoItemCreator : BaseXmlInfoItemCreator
	{
		public OverviewXmlInfoItemCreator(ICodeCompletionObject ccObject, NavigatorTree.NavigatorTreeSettings settings) : base (ccObject, settings)
		{
		}

		protected override void SetItemInfo(XmlInfoItem info)
		{
			info.Mode= GeneratorModes.FullInfo;
		}
	}
}
