// Stands in for the SuperTreeView plug-in's TreeList: one level of items, the tree's top level or an item's children.
using System.Collections.Generic;
using UnityEngine;

namespace SuperTreeView
{
    /// <summary>
    /// The items of one level, in order. Their objects lie under mContainer: the TreeView's object
    /// for the top level, an item's ChildTree object for its children.
    /// </summary>
    public class TreeList
    {
        private TreeView mTreeView;
        private TreeViewItem mParentTreeItem;
        private Transform mContainer;
        private List<TreeViewItem> mItemList = new List<TreeViewItem>();

        internal TreeList(TreeView treeView, TreeViewItem parentTreeItem, Transform container)
        {
            mTreeView = treeView;
            mParentTreeItem = parentTreeItem;
            mContainer = container;
        }

        /// <summary> The item whose children these are; null for the top level. </summary>
        public TreeViewItem ParentTreeItem
        {
            get { return mParentTreeItem; }
        }

        public int ItemCount
        {
            get { return mItemList.Count; }
        }

        internal Transform Container
        {
            get { return mContainer; }
        }

        /// <summary>
        /// Takes an item from the pool of the named prefab, puts it last in this list and raises
        /// OnTreeListAddOneItem. param is not used by this stand-in (callers pass null).
        /// </summary>
        public TreeViewItem AppendItem(string itemPrefabName, object param)
        {
            TreeViewItem item = mTreeView.GetItemFromPool(itemPrefabName);
            item.transform.SetParent(mContainer, false);
            item.SetOwner(mTreeView);
            mItemList.Add(item);
            if (mTreeView.OnTreeListAddOneItem != null)
            {
                mTreeView.OnTreeListAddOneItem(this);
            }
            return item;
        }

        internal TreeViewItem FindItemById(int itemId)
        {
            foreach (TreeViewItem item in mItemList)
            {
                if (item.ItemId == itemId)
                {
                    return item;
                }
                if (item.HasChildTree)
                {
                    TreeViewItem found = item.ChildTree.FindItemById(itemId);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }

        internal void SetAllExpanded(bool expand)
        {
            foreach (TreeViewItem item in mItemList)
            {
                if (item.IsExpand != expand)
                {
                    item.DoExpandOrCollapse();
                }
                if (item.HasChildTree)
                {
                    item.ChildTree.SetAllExpanded(expand);
                }
            }
        }
    }
}
