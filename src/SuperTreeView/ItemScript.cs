/*
 * Drives one tree row's visuals: an expand button, an icon, a selection highlight, a label, and an
 * opaque data string. Start wires the expand button to the sibling TreeViewItem's expand or
 * collapse. It wires the click button to raise an ItemClicked custom event on that TreeViewItem,
 * so the owning view's handler decides selection. SetItemInfo resets the row through Init before
 * it sets the label and data. Selection state lives only in the highlight image's active flag.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace SuperTreeView
{
    /// <summary>
    /// TreeView 组件类.
    /// <para>用于演示 SuperTreeView 插件的用法.</para>
    /// </summary>
    public class ItemScript : MonoBehaviour
    {
        public Button mExpandBtn;
        public Image mIcon;
        public Image mSelectImg;
        public Button mClickBtn;
        public Text mLabelText;
        public Sprite defaultSprite;
        public Sprite foundSprite;

        /// <summary>
        /// Starts empty, and SetItemInfo overwrites it with an empty string when no data argument
        /// is given.
        /// </summary>
        private string mData = "";
        public string Data
        {
            get { return mData; }
            set { mData = value; }
        }

        // Use this for initialization
        void Start()
        {
            mExpandBtn.onClick.AddListener(OnExpandBtnClicked);
            mClickBtn.onClick.AddListener(OnItemClicked);
        }

        /// <summary>
        /// Returns the row to a blank state: expand button hidden but posed as expanded, highlight
        /// off. The button reappears only when SetExpandBtnVisible(true) is called.
        /// </summary>
        public void Init()
        {
            SetExpandBtnVisible(false);
            SetExpandStatus(true);
            this.IsSelected = false;
        }

        private void OnExpandBtnClicked()
        {
            // Needs a TreeViewItem on the same GameObject; GetComponent returns null otherwise and
            // this call throws.
            this.GetComponent<TreeViewItem>().DoExpandOrCollapse();
        }

        public void SetItemInfo(string labelTxt, string data = "")
        {
            this.Init();
            mLabelText.text = labelTxt;
            mData = data;
        }

        private void OnItemClicked()
        {
            this.GetComponent<TreeViewItem>().RaiseCustomEvent(CustomEvent.ItemClicked, null);
        }

        //设置折叠展开按钮是否可见
        public void SetExpandBtnVisible(bool visible)
        {
            if (visible)
            {
                mExpandBtn.gameObject.SetActive(true);
            }
            else
            {
                mExpandBtn.gameObject.SetActive(false);
            }
        }

        public bool IsSelected
        {
            get
            {
                // Reads activeSelf, so the row counts as selected even if a parent of the
                // highlight is inactive.
                return mSelectImg.gameObject.activeSelf;
            }
            set
            {
                mSelectImg.gameObject.SetActive(value);
            }
        }

        //设置折叠按钮为展开或折叠
        public void SetExpandStatus(bool expand)
        {
            if (expand)
            {
                // Expanded is shown by turning the button -90 degrees about z; collapsed resets it
                // to zero.
                mExpandBtn.transform.localEulerAngles = new Vector3(0, 0, -90);
            }
            else
            {
                mExpandBtn.transform.localEulerAngles = new Vector3(0, 0, 0);
            }
        }

        ///<summary>切换图标</summary>
        public void ShowIcon(bool visible)
        {
            if (!visible)
            {
                mIcon.sprite = defaultSprite;
            }
            else
            {
                mIcon.sprite = foundSprite;
            }
        }

        ///<summary> 通过代码触发 button 点击事件 </summary>
        public void SelectButton()
        {
            // Sends a submit event to the click button, which a Button answers by invoking onClick
            // when active and interactable, so this goes through OnItemClicked like a real click.
            ExecuteEvents.Execute(mClickBtn.gameObject, new BaseEventData(EventSystem.current), ExecuteEvents.submitHandler);
        }
    }
}
