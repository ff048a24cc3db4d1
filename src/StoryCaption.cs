/*
 * A caption element that sets its text from a localization id and fits its height to it. If
 * strings are not ready at Start, it waits for the localization update event and then
 * unsubscribes.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoryCaption : StoryElement 
{
	public Text label;
	public string sid;

	public override void OnStarted ()
	{
		if(Localization.localizationReady) 
		{
			UpdateLabel();
		} else 
		{
			LocalizationEvents.localizationUpdatedEvent += OnLocalizationReady;
		}

		base.OnStarted();
	}
	
	void OnLocalizationReady()
	{
		LocalizationEvents.localizationUpdatedEvent -= OnLocalizationReady;
		UpdateLabel();
	}
	
	void OnDisable()
	{
		LocalizationEvents.localizationUpdatedEvent -= OnLocalizationReady;
	}
	
	void OnDestroy()
	{
		LocalizationEvents.localizationUpdatedEvent -= OnLocalizationReady;
	}
	
	public void UpdateLabel()
	{
		float bestHeight = 70f;

		if (label != null)
		{
			label.text = Localization.GetLocalizedString(sid);
			float preferredHeight = label.preferredHeight;
			// The height is the text height plus the top and bottom insets; with no label it stays
			// at 70.
			bestHeight = preferredHeight + -label.rectTransform.offsetMax.y + label.rectTransform.offsetMin.y;
		}

		RectTransform rt = GetComponent<RectTransform>();
		Vector2 sd = rt.sizeDelta;
		sd.y = bestHeight;
		rt.sizeDelta = sd;
	}
}
