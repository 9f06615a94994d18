// Stands in for the Unity engine: the UI controls Selectable, ColorBlock, Button, Toggle, InputField, Dropdown, Slider and Scrollbar.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor;
        public Color highlightedColor;
        public Color pressedColor;
        public Color disabledColor;
        public float colorMultiplier;
        public float fadeDuration;

        public static ColorBlock defaultColorBlock
        {
            get
            {
                ColorBlock block = new ColorBlock();
                block.normalColor = new Color32(255, 255, 255, 255);
                block.highlightedColor = new Color32(245, 245, 245, 255);
                block.pressedColor = new Color32(200, 200, 200, 255);
                block.disabledColor = new Color32(200, 200, 200, 128);
                block.colorMultiplier = 1f;
                block.fadeDuration = 0.1f;
                return block;
            }
        }
    }

    public class Selectable : UIBehaviour
    {
        bool m_Interactable = true;
        ColorBlock m_Colors = ColorBlock.defaultColorBlock;
        Graphic m_TargetGraphic;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        /// <summary>
        /// The colours are only stored here; unlike Unity, no state change tints the target graphic
        /// with them.
        /// </summary>
        public ColorBlock colors { get { return m_Colors; } set { m_Colors = value; } }
        public Graphic targetGraphic { get { return m_TargetGraphic; } set { m_TargetGraphic = value; } }
        public Image image { get { return m_TargetGraphic as Image; } set { m_TargetGraphic = value; } }

        // Interactable itself, and no CanvasGroup above it (up to one that ignores its parents) forbids interaction.
        public virtual bool IsInteractable()
        {
            if (!m_Interactable)
                return false;
            for (Transform t = transform; t != null; t = t.parent)
            {
                bool ignoreParents = false;
                foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
                {
                    if (!group.enabled)
                        continue;
                    if (!group.interactable)
                        return false;
                    if (group.ignoreParentGroups)
                        ignoreParents = true;
                }
                if (ignoreParents)
                    break;
            }
            return true;
        }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        void Press()
        {
            if (!IsActive() || !IsInteractable())
                return;
            m_OnClick.Invoke();
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
                return;
            Press();
        }

        /// <summary>
        /// This only presses; unlike Unity, no pressed colour transition follows a submit.
        /// </summary>
        public virtual void OnSubmit(BaseEventData eventData)
        {
            Press();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        bool m_IsOn;
        ToggleEvent m_OnValueChanged = new ToggleEvent();

        public ToggleEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public bool isOn
        {
            get { return m_IsOn; }
            // Unlike Unity, no toggle group is told of the change and no checkmark graphic is
            // faded in or out.
            set
            {
                if (m_IsOn == value)
                    return;
                m_IsOn = value;
                m_OnValueChanged.Invoke(m_IsOn);
            }
        }

        void InternalToggle()
        {
            if (!IsActive() || !IsInteractable())
                return;
            isOn = !isOn;
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
                return;
            InternalToggle();
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            InternalToggle();
        }
    }

    public class InputField : Selectable
    {
        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        string m_Text = "";
        Text m_TextComponent;
        Graphic m_Placeholder;
        SubmitEvent m_OnEndEdit = new SubmitEvent();
        OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        bool m_ShouldActivateNextUpdate;

        public Text textComponent { get { return m_TextComponent; } set { m_TextComponent = value; } }
        public Graphic placeholder { get { return m_Placeholder; } set { m_Placeholder = value; } }
        public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        // A change raises onValueChanged and shows the text in the text component (the placeholder only while it is empty).
        public string text
        {
            get { return m_Text; }
            // Unlike Unity, no character limit or character validation is applied to the new text.
            set
            {
                string newText = value ?? "";
                if (m_Text == newText)
                    return;
                m_Text = newText;
                m_OnValueChanged.Invoke(m_Text);
                if (m_TextComponent != null)
                    m_TextComponent.text = m_Text;
                if (m_Placeholder != null)
                    m_Placeholder.enabled = m_Text.Length == 0;
            }
        }

        // Takes the focus (becomes the selected object) at the next Update, as Unity does.
        public void ActivateInputField()
        {
            // Unlike Unity, a field that is not interactable still gets activated here.
            if (m_TextComponent == null || !isActiveAndEnabled)
                return;
            m_ShouldActivateNextUpdate = true;
        }

        void Update()
        {
            // This only selects the object; unlike Unity, no caret, soft keyboard or text input
            // starts.
            if (!m_ShouldActivateNextUpdate)
                return;
            m_ShouldActivateNextUpdate = false;
            if (EventSystem.current != null)
                EventSystem.current.SetSelectedGameObject(gameObject);
        }
    }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            string m_Text;

            public string text { get { return m_Text; } set { m_Text = value; } }
        }

        Text m_CaptionText;
        Text m_ItemText;
        List<OptionData> m_Options = new List<OptionData>();
        int m_Value;

        public Text captionText { get { return m_CaptionText; } set { m_CaptionText = value; } }
        public Text itemText { get { return m_ItemText; } set { m_ItemText = value; } }
        public List<OptionData> options { get { return m_Options; } set { m_Options = value; } }

        // Kept within the options; a change shows the option's text in the caption.
        public int value
        {
            get { return m_Value; }
            set
            {
                // Unlike Unity, this dropdown has no onValueChanged event, so a change notifies
                // nothing.
                if (value == m_Value || m_Options.Count == 0)
                    return;
                m_Value = Mathf.Clamp(value, 0, m_Options.Count - 1);
                RefreshShownValue();
            }
        }

        public void RefreshShownValue()
        {
            if (m_CaptionText != null)
                m_CaptionText.text = m_Options.Count > 0 ? m_Options[Mathf.Clamp(m_Value, 0, m_Options.Count - 1)].text : "";
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        float m_MinValue;
        float m_MaxValue = 1f;
        float m_Value;
        SliderEvent m_OnValueChanged = new SliderEvent();

        public float minValue { get { return m_MinValue; } set { m_MinValue = value; Set(m_Value, true); } }
        public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value, true); } }
        public SliderEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        // Kept within minValue..maxValue; a change raises onValueChanged.
        public virtual float value
        {
            get { return m_Value; }
            set { Set(value, true); }
        }

        /// <summary>
        /// Unlike Unity, there is no whole-number rounding, and no handle or fill is moved.
        /// </summary>
        void Set(float input, bool sendCallback)
        {
            float newValue = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            if (m_Value == newValue)
                return;
            m_Value = newValue;
            if (sendCallback)
                m_OnValueChanged.Invoke(newValue);
        }
    }

    public class Scrollbar : Selectable
    {
        float m_Value;

        // Kept within 0..1.
        public float value
        {
            get { return m_Value; }
            // Unlike Unity, no onValueChanged event is raised and no step count rounds the value.
            set
            {
                float newValue = Mathf.Clamp01(value);
                if (m_Value == newValue)
                    return;
                m_Value = newValue;
            }
        }
    }
}
