// Stands in for the SuperTreeView plug-in's ResManager: the shared holder of the item icons, looked up by sprite name.
using System.Collections.Generic;
using UnityEngine;

namespace SuperTreeView
{
    /// <summary>
    /// Holds the icon sprites (spriteObjArray) and gives them by name. Instance is the last one woken
    /// (Awake); where none is alive, one is made on an object named "ResManager".
    /// </summary>
    public class ResManager : MonoBehaviour
    {
        public Sprite[] spriteObjArray = new Sprite[0];

        private static ResManager mInstance;

        private Dictionary<string, Sprite> mSpriteObjDict;

        public static ResManager Instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = new GameObject("ResManager").AddComponent<ResManager>();
                }
                return mInstance;
            }
        }

        void Awake()
        {
            mInstance = this;
        }

        /// <summary> The sprite of that name, or null when there is none. </summary>
        public Sprite GetSpriteByName(string spriteName)
        {
            if (mSpriteObjDict == null)
            {
                mSpriteObjDict = new Dictionary<string, Sprite>();
                foreach (Sprite sprite in spriteObjArray)
                {
                    mSpriteObjDict[sprite.name] = sprite;
                }
            }
            Sprite result;
            if (mSpriteObjDict.TryGetValue(spriteName, out result))
            {
                return result;
            }
            return null;
        }
    }
}
