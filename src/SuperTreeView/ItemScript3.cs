/*
 * Sets the label text, forces its ContentSizeFitter to lay out at once so the measured height is
 * current, then sizes the row to that height.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SuperTreeView
{
    public class ItemScript3 : MonoBehaviour
    {
        public Text mLabelText;
        public void SetText(string txt)
        {
            this.mLabelText.text = txt;
            this.mLabelText.GetComponent<ContentSizeFitter>().SetLayoutVertical();
            float height = this.mLabelText.GetComponent<RectTransform>().rect.height;
            this.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);

        }
    }
}
