using System;
using UnityEngine;

namespace SuperTreeView
{
    /// <summary>
    /// Serializable so each prefab and its pool size show in the Inspector.
    /// </summary>
    [Serializable]
    public class ItemPrefabConfData
    {
        //the prefab
        public GameObject mItemPrefab;
        //init pool count
        public int mInitCreateCount = 0;
    }
}
