// Stands in for the SuperTreeView plug-in's TreeViewItem: the component of each tree item (id, children, expand state, custom events).
using UnityEngine;

namespace SuperTreeView
{
    /// <summary>
    /// One item of a TreeView, on the root object of the item prefab. Its children lie in a child
    /// object named "ChildTree" under the item's own object, made when ChildTree is first asked for;
    /// collapsing deactivates that object and expanding activates it. A new item is expanded.
    /// </summary>
    public class TreeViewItem : MonoBehaviour
    {
        private int mItemId;
        private string mItemPrefabName;
        private ExpandStatus mExpandStatus = ExpandStatus.ExpandEnd;
        private TreeView mTreeView;
        private TreeList mChildTree;

        public int ItemId
        {
            get { return mItemId; }
            set { mItemId = value; }
        }

        public string ItemPrefabName
        {
            get { return mItemPrefabName; }
            set { mItemPrefabName = value; }
        }

        /// <summary> The list of this item's children. </summary>
        public TreeList ChildTree
        {
            get
            {
                if (mChildTree == null)
                {
                    GameObject go = new GameObject("ChildTree", typeof(RectTransform));
                    RectTransform rt = go.GetComponent<RectTransform>();
                    rt.SetParent(transform, false);
                    rt.anchoredPosition = new Vector2(mTreeView.ItemIndent, 0);
                    go.SetActive(IsExpand);
                    mChildTree = new TreeList(mTreeView, this, rt);
                }
                return mChildTree;
            }
        }

        public bool IsExpand
        {
            get { return mExpandStatus == ExpandStatus.ExpandEnd || mExpandStatus == ExpandStatus.Expanding; }
        }

        public bool IsCollapse
        {
            get { return mExpandStatus == ExpandStatus.CollapseEnd || mExpandStatus == ExpandStatus.Collapsing; }
        }

        internal bool HasChildTree
        {
            get { return mChildTree != null; }
        }

        internal void SetOwner(TreeView treeView)
        {
            mTreeView = treeView;
        }

        /// <summary>
        /// Collapses an expanded item or expands a collapsed one, at once: raises OnItemCollapseBegin
        /// or OnItemExpandBegin, then hides or shows the children.
        /// </summary>
        public void DoExpandOrCollapse()
        {
            if (IsExpand)
            {
                mExpandStatus = ExpandStatus.Collapsing;
                if (mTreeView != null && mTreeView.OnItemCollapseBegin != null)
                {
                    mTreeView.OnItemCollapseBegin(this);
                }
                if (mChildTree != null)
                {
                    mChildTree.Container.gameObject.SetActive(false);
                }
                mExpandStatus = ExpandStatus.CollapseEnd;
            }
            else
            {
                mExpandStatus = ExpandStatus.Expanding;
                if (mTreeView != null && mTreeView.OnItemExpandBegin != null)
                {
                    mTreeView.OnItemExpandBegin(this);
                }
                if (mChildTree != null)
                {
                    mChildTree.Container.gameObject.SetActive(true);
                }
                mExpandStatus = ExpandStatus.ExpandEnd;
            }
        }

        /// <summary> Hands the event to the tree's OnItemCustomEvent with this item. </summary>
        public void RaiseCustomEvent(CustomEvent customEvent, object param)
        {
            if (mTreeView != null && mTreeView.OnItemCustomEvent != null)
            {
                mTreeView.OnItemCustomEvent(this, customEvent, param);
            }
        }
    }
}
