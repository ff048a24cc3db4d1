/*
 * A button with a localized label that can lock itself while it waits for a backend script
 * message. When triggersBackendRequest is set, a click disables the button and subscribes to
 * ScriptMessage. A message whose ExtCode equals waitForBackendEvent re-enables the button and
 * unsubscribes. SetText shifts the label's bottom offset depending on whether the text has
 * lowercase letters. The preferred size properties never drop below the size recorded in Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using GameSparks.Api.Messages;
using System.Text.RegularExpressions;

public class TextButton : UIButtonBase
{
	[Header ("Text Button")]
	public LocalizedText m_label;

	[Header ("Backend Button")]
	public bool triggersBackendRequest;
	public string waitForBackendEvent;

	Vector2 startSize;
	public override void Awake ()
	{
		base.Awake ();
		// Recorded once so preferedWidth and preferedHeight can use it as a minimum.
		startSize = new Vector2 (this.rectTransform.rect.width, this.rectTransform.rect.height);

		if (triggersBackendRequest) {
			button.onClick.AddListener (ClickedBackendButton);
		}
	}

	private void HandleBackendResponse (ScriptMessage message)
	{
		if (triggersBackendRequest && waitForBackendEvent == message.ExtCode) {
			disabled = false;
			ScriptMessage.Listener -= HandleBackendResponse;
		}
	}

	public void ClickedBackendButton ()
	{
		if (triggersBackendRequest) {
			this.disabled = true;

			ScriptMessage.Listener += HandleBackendResponse;
		}
	}

	public virtual void SetText(string text)
	{
		if (m_label.localize) {
			m_label.key = text;
		} else {
			m_label.text = text;
		}

		string stringResult = m_label.text;

        bool haveSmallLetters = Regex.IsMatch(stringResult, @"[a-z]");

        if (haveSmallLetters)
        {
            // A label with any lowercase letter, such as "Play", gets a bottom offset of 7;
            // all-uppercase text like "OK" gets 0.
            if (this.m_label.rectTransform.offsetMin.y != 7)
            {
                var offsetMin = this.m_label.rectTransform.offsetMin;
                offsetMin.y = 7f;
                this.m_label.rectTransform.offsetMin = offsetMin;
            }
        }
        if (!haveSmallLetters)
        {
            if (this.m_label.rectTransform.offsetMin.y != 0)
            {
                var offsetMin = this.m_label.rectTransform.offsetMin;
                offsetMin.y = 0f;
                this.m_label.rectTransform.offsetMin = offsetMin;
            }
        }
    }

	public virtual float preferedWidth {
		get {
			float width = m_label.preferredWidth + 20;
			return width > startSize.x ? width : startSize.x;
		}
	}

	public virtual float preferedHeight {
		get {
			float height = m_label.preferredHeight;
			return height > startSize.y ? height : startSize.y;
		}
	}
}
