/*
 * Builds a tree view from tab-separated text and forwards row selection to a model manager. Start
 * registers callbacks on the TreeView and initializes it. SetSuperData builds the tree once: it
 * sizes the row prefab from ScreenInfo, clears GLB.folders, and appends one item per line, finding
 * each parent by its path key. The add and delete callbacks keep each row's expand button in step
 * with whether its child list has items. A click highlights the row, unhighlights the previous one
 * tracked by item id, and passes the row's path key to ModelManager.ChangeNodePath.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;

public enum MenuNodeType
{
    structure,
    data
}

namespace SuperTreeView
{
    /// <summary>
    /// TreeView 组件演示类.
    /// <para>用于演示 SuperTreeView 插件的用法.</para>
    /// </summary>
    public class TreeViewHandler : MonoBehaviour
    {
        public TreeView superTv;
        public ModelManager modelManager;
        public RectTransform rtPrefab;
        public RectTransform rtClick;
        public RectTransform rtSelect;
        public RectTransform rtExpand;
        public RectTransform rtIcon;
        public Text text;

        void Start()
        {

            superTv.OnTreeListAddOneItem = OnTreeListAddOneItem;
            superTv.OnTreeListDeleteOneItem = OnTreeListDeleteOneItem;
            superTv.OnItemExpandBegin = OnItemExpandBegin;
            superTv.OnItemCollapseBegin = OnItemCollapseBegin;
            superTv.OnItemCustomEvent = OnItemCustomEvent;
            superTv.InitView();

            Debug.Log("TreeViewHandler.Start");
        }

        /// <summary>
        /// Prefab name passed to AppendItem for every row, the root included.
        /// </summary>
        string prefabName = "ItemPrefab";

        /// <summary>
        /// Sizes the row parts from ScreenInfo. For example, with height 40 the click area sits at
        /// x=80, the expand button is 40 by 40 centred at (20,-20), and the icon sits at x=40.
        /// </summary>
        void Layout()
        {
            ScreenInfo.Init();
            float height = ScreenInfo.GetCtlHeight();
            int width = ScreenInfo.GetMaxWidth();
            int fontSize = ScreenInfo.GetFontSize();

            rtPrefab.sizeDelta = new Vector2(width, height );
            rtClick.sizeDelta = new Vector2(width, height);
            rtClick.anchoredPosition = new Vector2(2*height, 0);
            rtSelect.sizeDelta = new Vector2(width, height);
            rtExpand.anchoredPosition = new Vector2(height / 2, - height / 2);
            rtExpand.sizeDelta = new Vector2(height, height);
            rtIcon.anchoredPosition = new Vector2(height, 0);
            text.fontSize = fontSize;
        }

        /// <summary>
        /// Item made from the first line; once it is set, later SetSuperData calls do nothing.
        /// </summary>
        TreeViewItem superRoot;

        /// <summary> 设置super数据源 </summary>
        public void SetSuperData( string txt)
        {
            // Builds only once, so later calls are ignored even when the text differs.
            if (superRoot == null)
            {
                Layout();
                GLB.folders.Clear();

                // 假设有个数据列表是 照顺序排列的

                Dictionary<string, TreeViewItem> nameMap = new Dictionary<string, TreeViewItem>();

                // Each line must be "path<tab>label"; a line that does not split into exactly two
                // parts is skipped.
                string[] paths = txt.Split('\n');
                for (int j = 0; j < paths.Length; j++)
                {
                    string[] chunks = paths[j].Replace("\n", "").Split('\t');
                    if (chunks.Length == 2)
                    {
                        // Trims a trailing slash so "/A/B/" splits the same as "/A/B" rather than
                        // with an empty last part.
                        if( chunks[0].EndsWith ("/"))
                        {
                            chunks[0] = chunks[0].Substring (0, chunks[0].Length - 1);
                        }
                        string[] folders = chunks[0].Split ('/');
                        string label = chunks[1];
                        string key = "";
                        if( label.Length == 0)
                        {
                            // Uses the line index j, which counts skipped lines too.
                            label = "Assembly #" + j.ToString ();
                        }
                        // Only line index 0 can create the root, keyed "/" whatever its path; if
                        // that line is skipped, superRoot stays null and no "/" key exists.
                        if (j == 0)
                        { // root
                            superRoot = superTv.AppendItem(prefabName, null);
                            superRoot.GetComponent<ItemScript>().SetItemInfo(label, "/");
                            nameMap.Add("/", superRoot);
                            GLB.folders.Add("/");
                        }
                        else
                        {
                            // For "/A/B" the folders are "", "A" and "B", so parentKey becomes
                            // "/A/" and key becomes "/A/B/". A single-segment path leaves both
                            // keys empty.
                            for (int k = 0; k < folders.Length - 1; k++)
                            {
                                key += folders[k] + "/";
                            }
                            string parentKey = key;
                            if (folders.Length > 1 )
                            {
                                key += folders[folders.Length-1] + "/";
                            }

                            TreeViewItem parent = null;

                            try
                            {
                                // A missing key throws, the catch logs it and leaves parent null,
                                // and the line is dropped. A parent must therefore appear on an
                                // earlier line than its children.
                                parent = nameMap[parentKey];
                            }
                            catch(Exception e)
                            {
                                Debug.Log(e);
                                parent = null;
                            }

                            if (parent != null)
                            {
                                TreeViewItem item = parent.ChildTree.AppendItem(prefabName, null);
                                item.GetComponent<ItemScript>().SetItemInfo(label, key);
                                // Add throws on a key that is already present, outside the try, so
                                // a repeated path stops the build at that line.
                                nameMap.Add(key, item);
                                // Keys are added in creation order, with the root "/" first.
                                GLB.folders.Add( key);
                            }
                            else
                            {
                                Debug.Log("Parent not found!");
                            }
                        }

                       


                    }
                }
            }


        }


        private void OnItemExpandBegin(TreeViewItem item)
        {
            item.GetComponent<ItemScript>().SetExpandStatus(true);
        }

        private void OnItemCollapseBegin(TreeViewItem item)
        {
            item.GetComponent<ItemScript>().SetExpandStatus(false);
        }

        /// <summary>
        /// Zero means nothing is selected; only ids above zero are treated as real items.
        /// </summary>
        int mCurSelectedItemId = 0;

        private void OnItemCustomEvent(TreeViewItem item, CustomEvent customEvent, object param)
        {
            if (customEvent == CustomEvent.ItemClicked)
            {
                ItemScript itemScript = item.GetComponent<ItemScript>();
                if (mCurSelectedItemId > 0)
                {
                    // Clicking the selected row again returns early, so ChangeNodePath is not
                    // repeated.
                    if (item.ItemId == mCurSelectedItemId)
                    {
                        return;
                    }
                    else
                    {
                        // The previous row may be gone, in which case the lookup gives null and
                        // only the id is cleared.
                        TreeViewItem oldTreeItem = superTv.GetTreeItemById(mCurSelectedItemId);
                        if (oldTreeItem != null)
                        {
                            oldTreeItem.GetComponent<ItemScript>().IsSelected = false;
                        }
                        mCurSelectedItemId = 0;
                    }
                }
                itemScript.IsSelected = true;
                mCurSelectedItemId = item.ItemId;
                // Data holds the path key set in SetSuperData, such as "/A/B/" or "/" for the
                // root.
                modelManager.ChangeNodePath(itemScript.Data);
            }
        }

        /// <summary> 当一个TreeList中添加一项后的回调方法 </summary>
        private void OnTreeListAddOneItem(TreeList treeList)
        {
            int count = treeList.ItemCount;
            TreeViewItem treeItem = treeList.ParentTreeItem;
            // Shows the parent row's expand button once its child list has items; a list with no
            // parent item is skipped.
            if (count > 0 && treeItem != null)
            {
                ItemScript item = treeItem.GetComponent<ItemScript>();
                item.SetExpandBtnVisible(true);
                item.SetExpandStatus(treeItem.IsExpand);
            }
        }

        /// <summary> 当一个TreeList中删除一项后的回调方法 </summary>
        private void OnTreeListDeleteOneItem(TreeList treeList)
        {
            int count = treeList.ItemCount;
            TreeViewItem treeItem = treeList.ParentTreeItem;
            // Hides the expand button only when the last child has been removed.
            if (count == 0 && treeItem != null)
            {
                treeItem.GetComponent<ItemScript>().SetExpandBtnVisible(false);
            }
        }

        #region 通用方法
        private TreeViewItem CurSelectedItem
        {
            get
            {
                if (mCurSelectedItemId <= 0)
                {
                    return null;
                }
                TreeViewItem item = superTv.GetTreeItemById(mCurSelectedItemId);
                if (item == null)
                {
                    // Clears a stale id so later clicks do not try to unhighlight an item that no
                    // longer exists.
                    mCurSelectedItemId = 0;
                    return null;
                }
                return item;
            }
        }

        /// <summary>
        /// 改变RectTransform的高度
        /// </summary>
        private void SetRectTransformHeight(RectTransform rt, float height)
        {
            // sizeDelta returns a copy, so the height is changed on the copy and the copy is
            // assigned back.
            Vector2 size = rt.sizeDelta;
            size.y = height;
            rt.sizeDelta = size;
        }
        #endregion

    }

}
