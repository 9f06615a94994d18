/*
 * Drives one tree row's visuals: an expand button whose rotation shows the expanded state, an
 * icon, a label, a selection highlight and a string payload. Button clicks are wired in Start and
 * forwarded to the TreeViewItem on the same object, either to expand or collapse it or to raise an
 * ItemClicked event. SetItemInfo calls Init before filling the row, so a reused row drops its old
 * expand and selection state.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SuperTreeView
{
    public class ItemScript1 : MonoBehaviour
    {
        public Button mExpandBtn;

        public Image mIcon;

        public Image mSelectImg;

        public Button mClickBtn;

        public Text mLabelText;

        private string mData = "";

        public string Data
        {
            get { return mData; }
            set { mData = value; }
        }

        void Start()
        {        
            this.mExpandBtn.onClick.AddListener(OnExpandBtnClicked);

            this.mClickBtn.onClick.AddListener(OnItemClicked);
        }

        public void Init()
        {
            // After Init the row is marked expanded with its button hidden; callers must show the
            // button themselves for rows with children.
            this.SetExpandBtnVisible(false);

            this.SetExpandStatus(true);

            this.IsSelected = false;
        }

        private void OnExpandBtnClicked()
        {            
            this.GetComponent<TreeViewItem>().DoExpandOrCollapse();
        }

        public void SetItemInfo(string iconSpriteName, string labelTxt, string data = "")
        {
            this.Init();

            this.mIcon.sprite = ResManager.Instance.GetSpriteByName(iconSpriteName);

            this.mLabelText.text = labelTxt;

            this.mData = data;
        }

        private void OnItemClicked()
        {
            this.GetComponent<TreeViewItem>().RaiseCustomEvent(CustomEvent.ItemClicked, null);

            Debug.Log("TreeViewItem Clicked " + this.Data);
        }

        public void SetExpandBtnVisible(bool visible)
        {
            if(visible)
            {
                this.mExpandBtn.gameObject.SetActive(true);
            }
            else
            {
                this.mExpandBtn.gameObject.SetActive(false);
            }
        }

        public bool IsSelected
        {
            // Selection is kept only as the highlight image's active flag, so there is no separate
            // field to keep in sync.
            get { return this.mSelectImg.gameObject.activeSelf; }
            set { this.mSelectImg.gameObject.SetActive(value); }
        }

        public void SetExpandStatus(bool expand)
        {
            if(expand)
            {
                this.mExpandBtn.transform.localEulerAngles = new Vector3(0, 0, -90);
            }
            else
            {
                this.mExpandBtn.transform.localEulerAngles = new Vector3(0, 0, 0);
            }
        }
    }
}
