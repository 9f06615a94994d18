// Stands in for the SuperTreeView plug-in's TreeView: the tree component that makes items from pools and raises the item callbacks.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SuperTreeView
{
    /// <summary>
    /// The tree. mItemPrefabDataList names the item prefabs (one ItemPool each, keyed by the prefab
    /// object's name, which AppendItem takes). Top-level items lie under the TreeView's own object;
    /// each item's children lie under that item (in its ChildTree object).
    /// </summary>
    public class TreeView : MonoBehaviour
    {
        public List<ItemPrefabConfData> mItemPrefabDataList = new List<ItemPrefabConfData>();

        public Action<TreeList> OnTreeListAddOneItem;
        public Action<TreeList> OnTreeListDeleteOneItem;
        public Action<TreeViewItem> OnItemExpandBegin;
        public Action<TreeViewItem> OnItemCollapseBegin;
        public Action<TreeViewItem, CustomEvent, object> OnItemCustomEvent;

        private float mItemIndent = 20;
        private Dictionary<string, ItemPool> mItemPoolDict = new Dictionary<string, ItemPool>();
        private TreeList mRootTreeList;

        /// <summary> Horizontal offset of a child list from its parent item. </summary>
        public float ItemIndent
        {
            get { return mItemIndent; }
            set { mItemIndent = value; }
        }

        /// <summary> Makes one pool for each entry of mItemPrefabDataList, and the empty top-level list. </summary>
        public void InitView()
        {
            mItemPoolDict.Clear();
            foreach (ItemPrefabConfData data in mItemPrefabDataList)
            {
                string prefabName = data.mItemPrefab.name;
                ItemPool pool = new ItemPool(data.mItemPrefab, data.mInitCreateCount);
                pool.Init();
                mItemPoolDict.Add(prefabName, pool);
            }
            mRootTreeList = new TreeList(this, null, transform);
        }

        /// <summary> Adds an item made from the named prefab at the end of the top level. </summary>
        public TreeViewItem AppendItem(string itemPrefabName, object param)
        {
            return mRootTreeList.AppendItem(itemPrefabName, param);
        }

        /// <summary> The item with that id anywhere in the tree, or null. </summary>
        public TreeViewItem GetTreeItemById(int itemId)
        {
            return mRootTreeList.FindItemById(itemId);
        }

        /// <summary> Expands every item of the tree (this stand-in has no animation: at once). </summary>
        public void ExpandAllItem(bool animate)
        {
            mRootTreeList.SetAllExpanded(true);
        }

        /// <summary> Collapses every item of the tree (at once). </summary>
        public void CollapseAllItem(bool animate)
        {
            mRootTreeList.SetAllExpanded(false);
        }

        internal TreeViewItem GetItemFromPool(string itemPrefabName)
        {
            return mItemPoolDict[itemPrefabName].GetItem();
        }
    }
}
