// Engine stand-in: UnityEngine.UI.InputField, written from its callers in src.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    /// <summary>
    /// A one-line text entry. Setting text raises onValueChanged when it changes, as in Unity. There is no keyboard:
    /// tests type with SimulateTyping and finish with SimulateEndEdit (stand-in members).
    /// </summary>
    public class InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [SerializeField]
        private string m_Text = string.Empty;

        [SerializeField]
        private OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        [SerializeField]
        private SubmitEvent m_OnEndEdit = new SubmitEvent();

        [NonSerialized]
        private bool m_Focused;

        public string text
        {
            get { return m_Text; }
            set
            {
                string newText = value ?? string.Empty;
                if (m_Text == newText)
                {
                    return;
                }
                m_Text = newText;
                m_OnValueChanged.Invoke(m_Text);
            }
        }

        public OnChangeEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        public SubmitEvent onEndEdit
        {
            get { return m_OnEndEdit; }
            set { m_OnEndEdit = value; }
        }

        /// <summary>True while the field takes typing (after ActivateInputField, until editing ends).</summary>
        public bool isFocused
        {
            get { return m_Focused; }
        }

        /// <summary>Focuses the field for typing, when it is active and interactable.</summary>
        public void ActivateInputField()
        {
            if (IsActive() && IsInteractable())
            {
                m_Focused = true;
            }
        }

        /// <summary>Stand-in: types the characters one by one into the field (focusing it first, as a tap would);
        /// each character raises onValueChanged. Nothing happens when the field is inactive or not interactable.</summary>
        public void SimulateTyping(string characters)
        {
            ActivateInputField();
            if (!m_Focused || characters == null)
            {
                return;
            }
            foreach (char c in characters)
            {
                text = m_Text + c;
            }
        }

        /// <summary>Stand-in: ends editing (the keyboard's done key) and raises onEndEdit with the text.</summary>
        public void SimulateEndEdit()
        {
            if (!m_Focused)
            {
                return;
            }
            m_Focused = false;
            m_OnEndEdit.Invoke(m_Text);
        }

        protected override void OnDisable()
        {
            m_Focused = false;
            base.OnDisable();
        }
    }
}
