/*
 * Shows a push-notification popup with localized header and message keys and an image picked by
 * id, then resizes itself to fit. `Init` caches the description's height and lower offset and the
 * image's height. `AdaptSize` measures against those cached values, so sizing never accumulates
 * across repeated shows.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class PushNotificationPopup : PopupBase {
    
    [Header("Unlock Popup")]
    public LocalizedText headerLabel;
    public LocalizedText descriptionLabel;

    public Image image;
    /// <summary>
    /// Searched in order; the first entry whose id equals the requested `imageId` is used.
    /// </summary>
    public ImageData[] images;
    
    private UnityAction closeAction;
    
    private float descriptionStartHeight;
    private float orgImageHeight;
    private Vector2 descriptionMinOffset;

    [System.Serializable]
    public struct ImageData
    {
        public string id;
        public Sprite image;
    }
    
    /// <summary>
    /// Must run before the first show, because `AdaptSize` compares against the layout sizes
    /// captured here.
    /// </summary>
    public override void Init()
    {
        base.Init();

        descriptionStartHeight = descriptionLabel.rectTransform.rect.height;
        descriptionMinOffset = descriptionLabel.rectTransform.offsetMin;
        orgImageHeight = image.rectTransform.rect.height;
    }

    public void ShowPushNotificationPopup(PopupManager.PushPopupData data, PopupManager.PopupButtonData[] buttons, UnityAction closeAction = null)
    {
        Show(buttons, closeAction, true);
        
        headerLabel.key = data.headerSid;
        descriptionLabel.key = data.messageSid;

        // If no id matches, the image keeps whatever sprite it last had.
        for (int i = 0; i < images.Length; i++)
        {
            if (images[i].id == data.imageId)
            {
                image.sprite = images[i].image;
                // Native size makes the image height follow the sprite, which `AdaptSize` then
                // measures.
                image.SetNativeSize();
                break;
            }
        }

        AdaptSize();
    }

    /// <summary>
    /// Example: the image grows from 200 to 260 (`imageDelta` 60) and the text needs 150 instead of
    /// 120 (`descriptionDelta` 30); the description's lower offset rises by 60 and the popup height
    /// becomes `orgHeight` + 90.
    /// </summary>
    private void AdaptSize()
    {
        float imageDelta;
        Rect imageRect = image.rectTransform.rect;
        imageDelta = imageRect.height - orgImageHeight;

        float descriptionDelta = descriptionLabel.preferredHeight - descriptionStartHeight;

        Vector2 offset = descriptionMinOffset;
        offset.y += imageDelta;
        descriptionLabel.rectTransform.offsetMin = offset;

        // Only the text delta is clamped at zero; a smaller image still shrinks the popup because
        // `imageDelta` may be negative.
        if (descriptionDelta < 0)
        {
            descriptionDelta = 0;
        }

        Vector2 popupSize = rectTransform.sizeDelta;
        popupSize.y = orgHeight + descriptionDelta + imageDelta;
        rectTransform.sizeDelta = popupSize;
    }
}
