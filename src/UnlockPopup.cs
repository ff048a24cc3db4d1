/*
 * Shows an unlock popup. It builds a single button wired to the data's callback, styled as plain
 * "OK" or as a yellow collect button. It sets the header and description keys, plays the given
 * sound and picks the image whose id matches. Finally it grows the popup's height to fit the
 * description text.
 */
using System;
using DG.Tweening;
using GameSparks.Api.Responses;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UnlockPopup : PopupBase
{
	[Serializable]
	public struct ImageData
	{
		public string id;
		public Sprite image;
	}

	[Header("Unlock Popup")]
	public LocalizedText headerLabel;
	public LocalizedText descriptionLabel;
	public Image image;
	public ImageData[] images;

	[Header("Button Styling")]
	public Image buttonBg = null;
	public Sprite buttonYellowBg = null;
	public Sprite buttonNormalBg = null;

	private UnityAction closeAction;
	private float descriptionStartHeight = 0f;

	public override void Init()
	{
		base.Init();
		// Height of the description area at Init, used as the baseline that AdaptSize measures
		// extra text against.
		descriptionStartHeight = descriptionLabel.rectTransform.rect.height;
	}

	public void ShowUnlockPopup(PopupManager.UnlockPopupData data, UnityAction closeAction = null)
	{
		PopupManager.PopupButtonData[] customBtns = new PopupManager.PopupButtonData[1];
		PopupManager.PopupButtonData tempData = new PopupManager.PopupButtonData();
		if(data.showOkButton)
		{
			buttonBg.sprite = buttonNormalBg;
			tempData.text = "ID_POPUP_OK";
		}
		else
		{
			buttonBg.sprite = buttonYellowBg;
			tempData.text = "ID_POPUP_LVLUP_COLLECT_BUTTON";
		}
		tempData.callback = data.callback;
		customBtns[0] = tempData;
		base.Show(customBtns,closeAction);
		headerLabel.key = data.headerSid;
		descriptionLabel.key = data.messageSid;
		AudioManager.PlayUIClip(data.soundId);

		// The first matching id wins. If nothing matches, the image keeps its previous sprite.
		for (int i = 0, il = images.Length; i < il; ++i)
        {
			if(images[i].id == data.imageId)
			{
				image.sprite = images[i].image;
				image.SetNativeSize();
				break;	
			}
		}
		// Runs after the description key is set, so preferredHeight reflects the new text.
		AdaptSize();
	}

	private void AdaptSize()
	{
		// E.g. preferred 120 and starting height 80 adds 40 to orgHeight; shorter text is clamped
		// to 0, so the popup never shrinks below orgHeight.
		float additionalHeight = descriptionLabel.preferredHeight - descriptionStartHeight;
		if (additionalHeight < 0f)
		{
			additionalHeight = 0f;
		}
		Vector2 sizeDelta = rectTransform.sizeDelta;
		sizeDelta.y = orgHeight + additionalHeight;
		rectTransform.sizeDelta = sizeDelta;
	}
}
