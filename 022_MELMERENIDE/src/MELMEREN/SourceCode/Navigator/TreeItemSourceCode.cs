/*
 * Provides the base for the tree nodes of the source code navigator. Each node holds a non-null
 * code resolution given at construction. `ItemContains` matches a code object against that
 * resolution's items. `FindTreeItem` loads this node's children and scans them through
 * `FindTreeItemInCollection`. `SelectChildDataObject` then expands this node and selects and
 * scrolls to the child it finds.
 */
using System;

using static MELMEREN.Windows.Forms.TreeItem;
using MELMEREN.CodeCompletion;
using MELMEREN.Windows.Forms;


namespace MELMEREN.SourceCode.Navigator
{
    /// <summary>
    /// SourceCode工具窗口树结点的基类。
    /// </summary>
    public abstract class TreeItemSourceCode : NavigatorTreeItem
    {
        /// <summary>
        /// 构造新结点。
        /// </summary>
        /// <param name="resolution">已确认的代码词符解释。</param>
        /// <exception cref="System.ArgumentNullException">参数<paramref name="resolution"/>为NULL值。</exception>
        public TreeItemSourceCode(ICodeCompletionObjectResolution resolution)
        {
            if (resolution == null)
            {
                throw new ArgumentNullException("ccObject");
            }
            this.resolution = resolution;
        }

        /// <summary>
        /// 获取构造新结点时所提供的已确认的代码词符解释。
        /// </summary>
        public ICodeCompletionObjectResolution Resolution
        {
            get
            {
                return resolution;
            }
        }

        /// <summary>
        /// 获取与该结点关联的代码对象的唯一解析项。
        /// </summary>
        /// <exception cref="System.InvalidOperationException">该结点尚未经过正确分类或未包含任何相关的对象。</exception>
        public ObjectResolutionItem ResolutionRepresentant
        {
            get
            {
                // The representant is returned only when the resolution has at least one item and
                // its classification is consistent. An empty resolution, or one whose
                // classification is inconsistent, throws `InvalidOperationException` instead.
                if (resolution.Count > 0 && resolution.IsClassificationConsistent)
                {
                    return resolution.Representant;
                }
                throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// 判断该树结点关联的代码对象是否包含特定的代码对象。
        /// </summary>
        /// <param name="ccObject">一个测试的代码词性。</param>
        /// <returns>如果此树结点关联的代码对象包含代码词性<paramref name="ccObject"/>，则为真，否则为假。</returns>
        public bool ItemContains(ICodeCompletionObject ccObject)
        {
            // A null code object returns false without scanning the resolution.
            if (ccObject != null)
            {
                foreach (ObjectResolutionItem item in resolution)
                {
                    // Both operands are interface types, so `==` compares references: only the
                    // same instance counts as a match, not an equal copy.
                    if (item.Object == ccObject)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 从子节点搜索指定代码对象的树型结点，如果该树结点未被加载到搜索路径上，则加载并搜索该节点。
        /// </summary>
        /// <param name="ccObject">一个代码词性。</param>
        /// <returns>包含代码对象<paramref name="ccObject"/>的树型结点。如果找不到，则为NULL值。</returns>
        public TreeItemSourceCode FindTreeItem(ICodeCompletionObject ccObject)
        {
            // Children must be loaded before the search, or `Items` could lack them and the search
            // would return null.
            ItemsLoaded = true;
            return FindTreeItemInCollection(Items, ccObject);
        }

        /// <summary>
        /// 在集合中搜索包含指定代码对象的树结点的最近祖先结点。
        /// </summary>
        /// <param name="items">树结点集合</param>
        /// <param name="ccObject">一个代码词性。</param>
        /// <returns>在集合<paramref name="items"/>中搜索包含代码对象<paramref name="ccObject"/>的树结点的最近祖先结点。如果找不到，则为NULL值。</returns>
        protected static TreeItemSourceCode FindTreeItemInCollection(TreeItemCollection items, ICodeCompletionObject ccObject)
        {
            // Only the given collection is scanned, with no recursion into grandchildren, and the
            // first matching node in collection order is returned. Entries that are not
            // `TreeItemSourceCode` are skipped.
            foreach (object obj in items)
            {
                TreeItemSourceCode node =
                    obj as TreeItemSourceCode;
                if (node != null && node.ItemContains(ccObject))
                {
                    return node;
                }
            }
            return null;
        }

        /// <summary>
        /// 跳转到树结点中指定的代码对象。
        /// </summary>
        /// <param name="ccObject">一个代码词性。</param>
        /// <returns>关联到代码对象<paramref name="ccObject"/>的树结点。如果找不到，则为NULL值。</returns>
        protected TreeItemSourceCode SelectChildDataObject(ICodeCompletionObject ccObject)
        {
            TreeItemSourceCode node = FindTreeItem(ccObject);
            if (node != null)
            {
                // This node is expanded only when a matching child is found; otherwise the tree is
                // left unchanged.
                Expanded = true;
                TreeControl treeControl = TreeControl;
                // `TreeControl` can be null, in which case the node is only expanded and the found
                // child is still returned without being selected.
                if (treeControl != null)
                {
                    treeControl.SelectedItem = node;
                    treeControl.ScrollToItem(node);
                }
            }
            return node;
        }

        /// <summary>
        /// 关联到结点的已确认的代码词符解释。
        /// </summary>
        protected readonly ICodeCompletionObjectResolution resolution;
    }
}
