/*
 * Keeps a stack of inactive TreeViewItem clones of one prefab so rows can be reused instead of
 * instantiated again. Init deactivates the prefab and pre-creates the configured number of clones,
 * pushing each into the pool. GetItem pops the most recently recycled item or clones a new one
 * when empty, and RecycleItem deactivates an item and pushes it back.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SuperTreeView
{
    public class ItemPool
    {
        private GameObject mPrefabObj;

        private int mInitCreateCount = 1;

        private List<TreeViewItem> mPooledItemList = new List<TreeViewItem>();

        private string mPrefabName;

        /// <summary>
        /// Static, so ids are shared by every pool; it starts at 0, so the first id handed out is
        /// 1.
        /// </summary>
        private static int mCurItemIdCount;


        public ItemPool(GameObject prefabObj, int createCount)
        {
            this.mPrefabObj = prefabObj;

            this.mPrefabName = this.mPrefabObj.name;

            this.mInitCreateCount = createCount;
        }

        public void Init()
        {
            // Clones made after this start inactive, so CreateItem must activate each one itself.
            this.mPrefabObj.SetActive(false);

            for (int i = 0; i < this.mInitCreateCount; i++)
            {
                TreeViewItem item = this.CreateItem();
                this.RecycleItem(item);
            }
        }

        public TreeViewItem GetItem()
        {
            // The counter advances on every call, whether the item is reused or new.
            mCurItemIdCount++;

            int cnt = this.mPooledItemList.Count;

            TreeViewItem item = null;

            if(cnt == 0)
            {
                item = this.CreateItem();
            }
            else
            {
                // Taking from the end avoids shifting the list on removal.
                item = this.mPooledItemList[cnt - 1];
                mPooledItemList.RemoveAt(cnt - 1);

                item.gameObject.SetActive(true);
            }

            item.ItemId = mCurItemIdCount;

            return item;
        }

        public TreeViewItem CreateItem()
        {
            GameObject go = GameObject.Instantiate(this.mPrefabObj);

            go.SetActive(true);

            TreeViewItem item = go.GetComponent<TreeViewItem>();

            item.ItemPrefabName = this.mPrefabName;

            return item;
        }

        public void RecycleItem(TreeViewItem item)
        {
            item.gameObject.SetActive(false);

            this.mPooledItemList.Add(item);
        }
    }
}
