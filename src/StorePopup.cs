/*
 * Shows a store popup from header and message text keys and stretches its height to fit the
 * message and the button layout. `Init` caches the original header and message positions and the
 * message height. `AdaptSize` restores those positions first and measures against the cached
 * sizes, so repeated shows start from the same layout.
 */
using Backend;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using LocalizedText = UnityEngine.UI.LocalizedText;

public class StorePopup : PopupBase
{
    public LocalizedText m_header;

    public LocalizedText m_message;

    Vector2 orgHeaderPos;
    Vector2 orgMessagePos;

    public override void Init()
    {
        base.Init();
        rectTransform = GetComponent<RectTransform>();

        orgHeaderPos = m_header.rectTransform.anchoredPosition;
        orgMessagePos = m_message.rectTransform.anchoredPosition;

        orgMessageHeight = m_message.rectTransform.rect.height;
    }

    public void ShowStorePopup(string header, string message, PopupManager.PopupButtonData[] buttons,
        UnityAction closeAction = null)
    {
        Show(buttons, closeAction, false);

        m_header.key = header;
        m_message.key = message;

        gameObject.SetActive(true);

        AdaptSize();
    }

    /// <summary>
    /// Example: the message needs 180 instead of 120 (60) and the buttons grow from 80 to 100 (20);
    /// the height becomes `orgHeight` + 80 and the button holder moves 20 up from its original
    /// position. Negative deltas shrink the popup.
    /// </summary>
    public void AdaptSize()
    {
        m_header.rectTransform.anchoredPosition = orgHeaderPos;
        m_message.rectTransform.anchoredPosition = orgMessagePos;

        float messageDelta = m_message.preferredHeight - orgMessageHeight;
        float buttonDelta = m_buttonLayout.height - orgBtnHolderHeight;

        Vector2 popupSize = rectTransform.sizeDelta;
        popupSize.y = orgHeight + (messageDelta + buttonDelta);
        rectTransform.sizeDelta = popupSize;
        m_buttonLayout.rectTransform.anchoredPosition = orgBthHolderPos + new Vector3(0, buttonDelta, 0);
    }
}
