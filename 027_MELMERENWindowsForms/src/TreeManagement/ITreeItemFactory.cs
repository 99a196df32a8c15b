/*
 * Creates a TreeItem for a template node; Destroy receives that item together with its node.
 */
namespace MELMEREN.Windows.Forms.TreeManagement
{
    public interface ITreeItemFactory
    {
        TreeItem Create(TreeTemplateAbstractNode navigatorNode);
        void Destroy(TreeItem treeItem, TreeTemplateAbstractNode navigatorNode);
    }
}
