/*
 * Mirrors a tree template into a collection of TreeItems. Each TreeTemplateAbstractNode in the
 * template gets one factory-made TreeItem, which sits in the host collection while it is visible.
 * A TopGroup wraps the root item set and a SubGroup wraps each nested set. Each group listens to
 * its set's Added, Removed and VisibleChanged events and turns them into add, remove, hide and
 * unhide calls on the builder. itemMap keeps one NodeMapRecord per node, counting how many
 * memberships reference the node and how many currently show it, so a node listed in several sets
 * yields a single TreeItem. Each record whose node has child Items owns a nested TreeBuilder that
 * fills that TreeItem's own Items, which makes the structure recurse.
 */
namespace MELMEREN.Windows.Forms.TreeManagement
{
    #region using

    using System;
    using System.Collections;
    using System.Collections.Generic;

    #endregion

    public class TreeBuilder : IDisposable
    {
        private readonly TreeItem.TreeItemCollection hostItemCollection;

        private readonly ITreeItemFactory treeItemFactory;

        /// <summary>
        /// Null means items are appended in the order they become visible, with no sorting.
        /// </summary>
        private IComparer sortComparer;

        /// <summary>
        /// Maps each referenced node to its NodeMapRecord. The map is shared by every group of this
        /// builder, but not with nested builders.
        /// </summary>
        private readonly Hashtable itemMap;

        /// <summary>
        /// Null while no template is set, and then the host collection gets no items from this
        /// builder.
        /// </summary>
        private TopGroup topLevelGroup;

        public TreeBuilder(
            TreeItem.TreeItemCollection hostItemCollection,
            ITreeItemFactory treeItemFactory)
            : this(
                hostItemCollection,
                treeItemFactory,
                null,
                null)
        {
        }

        public TreeBuilder(
            TreeItem.TreeItemCollection hostItemCollection,
            ITreeItemFactory treeItemFactory,
            TreeTemplateItemSet template)
            : this(
                hostItemCollection,
                treeItemFactory,
                null,
                template)
        {
        }

        public TreeBuilder(
            TreeItem.TreeItemCollection hostItemCollection,
            ITreeItemFactory treeItemFactory,
            IComparer sortComparer)
            : this(
                hostItemCollection,
                treeItemFactory,
                sortComparer,
                null)
        {
        }

        public TreeBuilder(
            TreeItem.TreeItemCollection hostItemCollection,
            ITreeItemFactory treeItemFactory,
            IComparer sortComparer,
            TreeTemplateItemSet template)
        {
            if (hostItemCollection == null)
            {
                throw new ArgumentNullException("hostItemCollection");
            }
            if (treeItemFactory == null)
            {
                throw new ArgumentNullException("treeItemFactory");
            }

            this.hostItemCollection = hostItemCollection;
            this.treeItemFactory = treeItemFactory;
            this.sortComparer = sortComparer;
            this.itemMap = new Hashtable();

            // Startup fills the host collection immediately when a template is given.
            this.Reset(template);
        }

        public TreeItem.TreeItemCollection HostItemCollection
        {
            get
            {
                return this.hostItemCollection;
            }
        }

        public TreeTemplateItemSet Template
        {
            get
            {
                if (this.topLevelGroup == null)
                {
                    return null;
                }
                return this.topLevelGroup.Template;
            }
            set
            {
                // Only a different reference triggers a rebuild. A new set with the same content
                // still tears down and recreates every item.
                if (!object.ReferenceEquals(value, this.Template))
                {
                    this.Reset(value);
                }
            }
        }

        public IComparer SortComparer
        {
            get
            {
                return this.sortComparer;
            }
            set
            {
                if (!object.ReferenceEquals(value, this.sortComparer))
                {
                    TreeControl hostControl = this.HostItemCollection.ParentControl;
                    if (hostControl != null)
                    {
                        hostControl.BeginUpdate();
                    }
                    // The finally block closes the control's update bracket even if a comparer
                    // throws while sorting.
                    try
                    {
                        this.SetSortComparerInternal(value);
                    }
                    finally
                    {
                        if (hostControl != null)
                        {
                            hostControl.EndUpdate();
                        }
                    }
                }
            }
        }

        public void Dispose()
        {
            // Reset(null) shuts the groups down, which unsubscribes from the template and releases
            // and destroys every created TreeItem. A second call does nothing because the template
            // is already null.
            this.Template = null;
        }

        /// <summary>
        /// Collects every TreeItem created for the node, both at this level and in all nested
        /// builders. The result is an empty array when no template is set.
        /// </summary>
        public ICollection GetPhysicalTreeItems(TreeTemplateAbstractNode navigatorNode)
        {
            List<TreeItem> temp = new List<TreeItem>();
            this.AddPhysicalTreeItems(navigatorNode, temp);
            return temp.ToArray();
        }

        private void AddPhysicalTreeItems(TreeTemplateAbstractNode navigatorNode, List<TreeItem> result)
        {
            if (navigatorNode == null)
            {
                throw new ArgumentNullException("navigatorNode");
            }
            if (result == null)
            {
                throw new ArgumentNullException("result");
            }

            if (this.topLevelGroup != null)
            {
                this.topLevelGroup.AddPhysicalTreeItems(navigatorNode, result);
            }
        }

        private void Reset(TreeTemplateItemSet template)
        {
            // The old group is fully shut down before the new one starts, so items from both
            // templates never coexist. A new group is stored only after its Startup returns.
            if (this.topLevelGroup != null)
            {
                this.topLevelGroup.Shutdown();
                this.topLevelGroup = null;
            }
            if (template != null)
            {
                TopGroup temp = new TopGroup(this, template);
                temp.Startup();
                this.topLevelGroup = temp;
            }
        }

        private NodeMapRecord AddTreeItem(TreeTemplateAbstractNode navigatorNode)
        {
            // The first reference creates the TreeItem and its record. Later references only raise
            // RedundancyCount and share the same record.
            NodeMapRecord temp = (NodeMapRecord)this.itemMap[navigatorNode];
            if (temp == null)
            {
                TreeItem treeItem = this.treeItemFactory.Create(navigatorNode);
                try
                {
                    temp = new NodeMapRecord(
                        treeItem,
                        this.treeItemFactory,
                        this.sortComparer,
                        navigatorNode);
                    try
                    {
                        this.itemMap.Add(navigatorNode, temp);
                    }
                    catch
                    {
                        // If registration fails, the record's subscription and nested builder are
                        // released. The outer catch then destroys the TreeItem, so nothing is left
                        // half-built.
                        temp.Disconnect(navigatorNode);
                        throw;
                    }
                }
                catch
                {
                    this.treeItemFactory.Destroy(treeItem, navigatorNode);
                    throw;
                }
            }
            else
            {
                temp.RedundancyCount++;
            }
            return temp;
        }

        private NodeMapRecord GetTreeItem(TreeTemplateAbstractNode navigatorNode)
        {
            NodeMapRecord temp = (NodeMapRecord)this.itemMap[navigatorNode];
            if (temp == null)
            {
                // Callers pass only nodes already added, so a missing entry means the counts are
                // out of step.
                throw new InvalidOperationException();
            }
            return temp;
        }

        private void RemoveTreeItem(TreeTemplateAbstractNode navigatorNode)
        {
            NodeMapRecord temp = (NodeMapRecord)this.itemMap[navigatorNode];
            int nextRedundancyCount = temp.RedundancyCount - 1;
            // When the last reference goes, the item leaves the map and whatever collection holds
            // it. Destroy runs in a finally block, so the factory always gets the item back even
            // if Disconnect throws.
            if (nextRedundancyCount == 0)
            {
                this.itemMap.Remove(navigatorNode);
                if (temp.TreeItem.ParentItems != null)
                {
                    temp.TreeItem.ParentItems.Remove(temp.TreeItem);
                }
                try
                {
                    temp.Disconnect(navigatorNode);
                }
                finally
                {
                    this.treeItemFactory.Destroy(temp.TreeItem, navigatorNode);
                }
            }
            // Keeps VisibilityCount no larger than the remaining references. For example,
            // redundancy 2 and visibility 2 become 1 and 1.
            if (temp.VisibilityCount > nextRedundancyCount)
            {
                temp.VisibilityCount = nextRedundancyCount;
            }
            temp.RedundancyCount = nextRedundancyCount;
        }

        private void SetSortComparerInternal(IComparer newSortComparer)
        {
            this.sortComparer = newSortComparer;

            // A null comparer leaves the current order as it is. A non-null one re-sorts this
            // level, and each record passes it on to its nested builder.
            if (newSortComparer != null)
            {
                this.HostItemCollection.Sort(newSortComparer);
            }

            foreach (NodeMapRecord i in this.itemMap.Values)
            {
                i.SetSortComparer(newSortComparer);
            }
        }

        #region Private Utility Class AbstractGroup

        /// <summary>
        /// State for one template item set. A group registers its nodes in the shared itemMap and
        /// creates a child group for each nested set.
        /// </summary>
        private abstract class AbstractGroup
        {
            private readonly TreeBuilder builder;

            private readonly AbstractGroup parentGroup;

            private readonly TreeTemplateItemSet template;

            /// <summary>
            /// Created on the first nested set and keyed by that set.
            /// </summary>
            private Hashtable subGroups;

            public AbstractGroup(
                TreeBuilder builder,
                AbstractGroup parentGroup,
                TreeTemplateItemSet template)
            {
                if (builder == null)
                {
                    throw new ArgumentNullException("builder");
                }
                if (template == null)
                {
                    throw new ArgumentNullException("template");
                }

                this.builder = builder;
                this.parentGroup = parentGroup;
                this.template = template;
            }

            #region Protected Interface

            public TreeTemplateItemSet Template
            {
                get
                {
                    return this.template;
                }
            }

            public void Startup()
            {
                // Subscribes before adding the existing items. Shutdown undoes both steps in the
                // same order.
                this.template.Added +=
                    new TreeTemplateItemSetChangeEventHandler(this.template_Added);
                this.template.Removed +=
                    new TreeTemplateItemSetChangeEventHandler(this.template_Removed);
                this.template.VisibleChanged +=
                    new EventHandler(this.template_VisibleChanged);
                foreach (TreeTemplateItem i in this.template)
                {
                    this.AddItem(i);
                }
            }

            public void Shutdown()
            {
                this.template.Added -=
                    new TreeTemplateItemSetChangeEventHandler(this.template_Added);
                this.template.Removed -=
                    new TreeTemplateItemSetChangeEventHandler(this.template_Removed);
                this.template.VisibleChanged -=
                    new EventHandler(this.template_VisibleChanged);
                foreach (TreeTemplateItem i in this.template)
                {
                    this.RemoveItem(i);
                }
            }

            /// <summary>
            /// Scans the builder's whole itemMap rather than only this group's items, then descends
            /// into each record's nested builder. Which group it is called on does not change the
            /// result.
            /// </summary>
            public void AddPhysicalTreeItems(TreeTemplateAbstractNode navigatorNode, List<TreeItem> result)
            {
                if (navigatorNode == null)
                {
                    throw new ArgumentNullException("navigatorNode");
                }
                if (result == null)
                {
                    throw new ArgumentNullException("result");
                }

                foreach (DictionaryEntry i in this.builder.itemMap)
                {
                    NodeMapRecord nodeMap = (NodeMapRecord)i.Value;
                    if (object.ReferenceEquals(i.Key, navigatorNode))
                    {
                        result.Add(nodeMap.TreeItem);
                    }
                    nodeMap.AddPhysicalTreeItems(navigatorNode, result);
                }
            }

            /// <summary>
            /// A group is hidden if its own set is invisible or any enclosing set is. The check
            /// climbs through IsParentHidden until it reaches TopGroup, which returns false.
            /// </summary>
            protected bool IsHidden
            {
                get
                {
                    if (!this.template.Visible)
                    {
                        return true;
                    }
                    return this.IsParentHidden;
                }
            }

            protected abstract bool IsParentHidden
            {
                get;
            }

            #endregion

            #region Private Stuff

            private void AddItem(TreeTemplateItem navigatorItem)
            {
                TreeTemplateItemSet navigatorSubGroup = navigatorItem as TreeTemplateItemSet;
                if (navigatorSubGroup != null)
                {
                    if (this.subGroups == null)
                    {
                        this.subGroups = new Hashtable();
                    }
                    SubGroup subGroup = new SubGroup(this, navigatorSubGroup);
                    // The subgroup is registered before Startup and unregistered again if Startup
                    // throws. Adding the same set twice to one group throws on the duplicate key.
                    this.subGroups.Add(navigatorSubGroup, subGroup);
                    try
                    {
                        subGroup.Startup();
                    }
                    catch
                    {
                        this.subGroups.Remove(navigatorSubGroup);
                        throw;
                    }
                    return;
                }
                TreeTemplateAbstractNode navigatorNode = navigatorItem as TreeTemplateAbstractNode;
                if (navigatorNode != null)
                {
                    NodeMapRecord nodeMap = this.builder.AddTreeItem(navigatorNode);
                    navigatorItem.VisibleChanged +=
                        new EventHandler(this.navigatorItem_VisibleChanged);
                    
                    // justAdded stops an invisible new node from being hidden. It was never
                    // counted as visible, so HideItem would push VisibilityCount below zero.
                    this.AfterVisibleChanged(navigatorNode, nodeMap, true);
                    return;
                }
                // A template item that is neither a set nor a node is not supported.
                throw new InvalidOperationException();
            }

            private void RemoveItem(TreeTemplateItem navigatorItem)
            {
                TreeTemplateItemSet navigatorSubGroup = navigatorItem as TreeTemplateItemSet;
                if (navigatorSubGroup != null)
                {
                    SubGroup subGroup = (SubGroup)this.subGroups[navigatorSubGroup];
                    this.subGroups.Remove(navigatorSubGroup);
                    try
                    {
                        subGroup.Shutdown();
                    }
                    catch
                    {
                        // If Shutdown fails, the subgroup is put back so the group's state still
                        // matches the template.
                        this.subGroups.Add(navigatorSubGroup, subGroup);
                        throw;
                    }
                    return;
                }
                TreeTemplateAbstractNode navigatorNode = navigatorItem as TreeTemplateAbstractNode;
                if (navigatorNode != null)
                {
                    navigatorItem.VisibleChanged -=
                        new EventHandler(this.navigatorItem_VisibleChanged);
                    // There is no HideItem call here; RemoveTreeItem adjusts the visibility count
                    // as it releases the reference.
                    this.builder.RemoveTreeItem(navigatorNode);
                    return;
                }
                throw new InvalidOperationException();
            }

            private void AfterVisibleChanged(
                TreeTemplateAbstractNode navigatorNode,
                NodeMapRecord nodeMap,
                bool justAdded)
            {
                // Acts only when every enclosing set is visible, because otherwise the node was
                // never counted as visible.
                if (!this.IsHidden)
                {
                    if (navigatorNode.Visible)
                    {
                        this.UnhideItem(nodeMap);
                    }
                    else if (!justAdded)
                    {
                        this.HideItem(nodeMap);
                    }
                }
            }

            private void HideItem(NodeMapRecord nodeMap)
            {
                int nextNodeMapVisibilityCount = nodeMap.VisibilityCount - 1;
                // The item leaves the host collection only when the last membership showing it
                // goes away. A count going from 2 to 1 keeps it shown, and from 1 to 0 removes it.
                if (nextNodeMapVisibilityCount == 0)
                {
                    this.builder.HostItemCollection.Remove(nodeMap.TreeItem);
                }
                nodeMap.VisibilityCount = nextNodeMapVisibilityCount;
            }

            private void UnhideItem(NodeMapRecord nodeMap)
            {
                int nextNodeMapVisibilityCount = nodeMap.VisibilityCount + 1;
                // Inserts only on the change from 0 to 1, so a node shown through several
                // memberships appears once.
                if (nextNodeMapVisibilityCount == 1)
                {
                    IComparer comparer = this.builder.sortComparer;
                    if (comparer != null)
                    {
                        TreeItem.TreeItemCollection hostItemCollection = this.builder.HostItemCollection;
                        // The collection is kept sorted by SetSortComparerInternal, so
                        // BinarySearch is valid. A negative result is the complement of the
                        // insertion point; for example, -3 means insert at index 2.
                        int index = hostItemCollection.BinarySearch(nodeMap.TreeItem, comparer);
                        hostItemCollection.Insert(index < 0 ? ~index : index, nodeMap.TreeItem);
                    }
                    else
                    {
                        this.builder.HostItemCollection.Add(nodeMap.TreeItem);
                    }
                }
                nodeMap.VisibilityCount = nextNodeMapVisibilityCount;
            }

            private void HideItems()
            {
                foreach (TreeTemplateItem i in this.template)
                {
                    // Items whose own Visible is false were never counted, so they are skipped.
                    // This also skips whole subgroups that are hidden.
                    if (i.Visible)
                    {
                        TreeTemplateItemSet navigatorSubGroup = i as TreeTemplateItemSet;
                        if (navigatorSubGroup != null)
                        {
                            SubGroup subGroup = (SubGroup)this.subGroups[navigatorSubGroup];
                            subGroup.HideItems();
                            continue;
                        }
                        TreeTemplateAbstractNode navigatorNode = i as TreeTemplateAbstractNode;
                        if (navigatorNode != null)
                        {
                            this.HideItem(this.builder.GetTreeItem(navigatorNode));
                            continue;
                        }
                        throw new InvalidOperationException();
                    }
                }
            }

            private void UnhideItems()
            {
                foreach (TreeTemplateItem i in this.template)
                {
                    if (i.Visible)
                    {
                        TreeTemplateItemSet navigatorSubGroup = i as TreeTemplateItemSet;
                        if (navigatorSubGroup != null)
                        {
                            SubGroup subGroup = (SubGroup)this.subGroups[navigatorSubGroup];
                            subGroup.UnhideItems();
                            continue;
                        }
                        TreeTemplateAbstractNode navigatorNode = i as TreeTemplateAbstractNode;
                        if (navigatorNode != null)
                        {
                            this.UnhideItem(this.builder.GetTreeItem(navigatorNode));
                            continue;
                        }
                        throw new InvalidOperationException();
                    }
                }
            }

            #endregion

            #region Event Handlers

            private void template_Added(object sender, TreeTemplateItemSetChangeEventArgs e)
            {
                this.AddItem(e.Item);
            }

            private void template_Removed(object sender, TreeTemplateItemSetChangeEventArgs e)
            {
                this.RemoveItem(e.Item);
            }

            private void template_VisibleChanged(object sender, EventArgs e)
            {
                // When an enclosing set is hidden, nothing under this group is counted, so a
                // change in the group's own visibility needs no work.
                if (!this.IsParentHidden)
                {
                    if (this.template.Visible)
                    {
                        this.UnhideItems();
                    }
                    else
                    {
                        this.HideItems();
                    }
                }
            }

            private void navigatorItem_VisibleChanged(object sender, EventArgs e)
            {
                // The sender is the node whose handler was attached in AddItem, so its record
                // exists.
                TreeTemplateAbstractNode navigatorNode = (TreeTemplateAbstractNode)sender;
                this.AfterVisibleChanged(
                    navigatorNode,
                    this.builder.GetTreeItem(navigatorNode),
                    false);
            }

            #endregion

            #region Private Subclass SubGroup

            private class SubGroup : AbstractGroup
            {
                /// <summary>
                /// Throws ArgumentNullException before the base constructor call would dereference
                /// parentGroup.builder.
                /// </summary>
                private static AbstractGroup CheckNotNull(AbstractGroup parentGroup)
                {
                    if (parentGroup == null)
                    {
                        throw new ArgumentNullException("parentGroup");
                    }
                    return parentGroup;
                }

                /// <summary>
                /// Shares the parent's builder, so nodes in nested sets go into the same host
                /// collection and itemMap. Visual nesting comes only from node Items.
                /// </summary>
                public SubGroup(AbstractGroup parentGroup, TreeTemplateItemSet template)
                    : base(CheckNotNull(parentGroup).builder, parentGroup, template)
                {
                }

                protected override bool IsParentHidden
                {
                    get
                    {
                        return this.parentGroup.IsHidden;
                    }
                }
            }

            #endregion
        }

        #endregion

        #region Private Utility Class TopGroup

        private class TopGroup : AbstractGroup
        {
            public TopGroup(TreeBuilder builder, TreeTemplateItemSet template)
                : base(builder, null, template)
            {
            }

            protected override bool IsParentHidden
            {
                get
                {
                    return false;
                }
            }
        }

        #endregion

        #region Private Utility Class NodeMapRecord

        private class NodeMapRecord
        {
            /// <summary>
            /// Number of memberships that currently show this item. The item is in the host
            /// collection while this is above zero.
            /// </summary>
            public int VisibilityCount;

            public readonly TreeItem TreeItem;

            private readonly ITreeItemFactory treeItemFactory;

            private IComparer sortComparer;

            /// <summary>
            /// Nested builder that fills TreeItem.Items. It is null while the node has no Items
            /// set.
            /// </summary>
            private TreeBuilder builder;

            /// <summary>
            /// Starts at 1 for the reference that created the record.
            /// </summary>
            public int RedundancyCount = 1;

            public NodeMapRecord(
                TreeItem treeItem,
                ITreeItemFactory treeItemFactory,
                IComparer sortComparer,
                TreeTemplateAbstractNode navigatorNode)
            {
                this.TreeItem = treeItem;
                this.treeItemFactory = treeItemFactory;
                this.sortComparer = sortComparer;
                // The nested builder is built before the item is inserted anywhere, so the
                // children are already present when the item first appears.
                this.SetupBuilder(navigatorNode.Items);
                navigatorNode.ItemsChanged +=
                    new EventHandler(this.navigatorNode_ItemsChanged);
            }

            public void Disconnect(TreeTemplateAbstractNode navigatorNode)
            {
                // Disposing the nested builder releases and destroys the child items recursively.
                navigatorNode.ItemsChanged -=
                    new EventHandler(this.navigatorNode_ItemsChanged);
                if (this.builder != null)
                {
                    this.builder.Dispose();
                    this.builder = null;
                }
            }

            public void SetSortComparer(IComparer newSortComparer)
            {
                if (!object.ReferenceEquals(newSortComparer, this.sortComparer))
                {
                    this.sortComparer = newSortComparer;
                    if (this.builder != null)
                    {
                        this.builder.SetSortComparerInternal(this.sortComparer);
                    }
                }
            }

            public void AddPhysicalTreeItems(TreeTemplateAbstractNode navigatorNode, List<TreeItem> result)
            {
                if (navigatorNode == null)
                {
                    throw new ArgumentNullException("navigatorNode");
                }
                if (result == null)
                {
                    throw new ArgumentNullException("result");
                }

                if (this.builder != null)
                {
                    this.builder.AddPhysicalTreeItems(navigatorNode, result);
                }
            }

            private void SetupBuilder(TreeTemplateItemSet items)
            {
                // A null set drops the nested builder. An existing builder is given the new set,
                // and only a different reference rebuilds it. Otherwise a builder is created for
                // TreeItem.Items with the current comparer.
                if (items == null)
                {
                    if (this.builder != null)
                    {
                        this.builder.Dispose();
                        this.builder = null;
                    }
                }
                else
                {
                    if (this.builder != null)
                    {
                        this.builder.Template = items;
                    }
                    else
                    {
                        this.builder = new TreeBuilder(
                            this.TreeItem.Items,
                            this.treeItemFactory,
                            this.sortComparer,
                            items);
                    }
                }
            }

            private void navigatorNode_ItemsChanged(object sender, EventArgs e)
            {
                this.SetupBuilder(((TreeTemplateAbstractNode)sender).Items);
            }
        }

        #endregion
    }
}
