// Engine stand-in: UnityEngine.UI.InputField, written from its callers in src.
namespace UnityEngine.UI
{
    /// <summary>A one-line text entry. There is no keyboard: only code sets the text.</summary>
    public class InputField : Selectable
    {
        [SerializeField]
        private string m_Text = string.Empty;

        public string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }

        /// <summary>Focuses the field for typing; with no keyboard on the stand-in machine, nothing is typed.</summary>
        public void ActivateInputField()
        {
        }
    }
}
