using UnityEngine;
using UnityEngine.UI;


namespace SuperTreeView
{
    /// <summary> Item拓展状态 </summary>
    public enum ExpandStatus
    {
        Expanding,    // item拓展中
        ExpandEnd,    // item已经拓展
        Collapsing,   // item折叠中
        CollapseEnd,  // item已经折叠
    }

    /// <summary> item自定义事件 </summary>
    public enum CustomEvent
    {
        /// <summary>
        /// TreeViewHandler acts only on ItemClicked and ignores any other event value.
        /// </summary>
        ItemClicked,        // 单击 item
        ItemDoubleClicked,  // 双击 item
    }

    /// <summary> item拓展折叠动画类型 </summary>
    public enum ExpandAnimType
    {
        /// <summary> 立即耍小(默认值)  </summary>
        Immediate = 0,   

        /// <summary> 动态缩放动画(文件夹比前面多一张图片，因此应用场景较少) </summary>
        Scale = 1,

        /// <summary> 遮罩裁剪方式(节省cpu，通用) </summary>
        Clip = 2,
    }

}
