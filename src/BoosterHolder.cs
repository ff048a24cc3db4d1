/*
 * Shows the active crew booster's multiplier, timer, rarity-coloured border and badge, and hides
 * itself when no booster is active. Init subscribes to booster data updates and CleanUp
 * unsubscribes; each update and each Show re-run UpdateData, whose result sets whether the
 * GameObject is active.
 */
using static Backend.Services;
using UnityEngine;
using UnityEngine.UI;


public class BoosterHolder : ScreenBase
{
	public LocalizedText multiplierLabel;
	public LocalizedTimer timerLabel;
	public Image border;
	public Image boosterIcon;


	public override void Init()
	{
		base.Init();
		CrewService.BoosterDataModel.boosterDataUpdatedEvent += OnBoosterDataUpdatedEvent;
	}

	public override void CleanUp()
	{
		base.CleanUp();
		CrewService.BoosterDataModel.boosterDataUpdatedEvent -= OnBoosterDataUpdatedEvent;
	}

	void OnBoosterDataUpdatedEvent()
	{
		UpdateVisibility();
	}

	private void UpdateVisibility()
	{
		gameObject.SetActive(UpdateData());
	}

	private bool UpdateData()
	{

		var data = CrewService.BoosterDataModel;
		if (data.Active)
		{
			timerLabel.timerID = "boosterTimer";
			// Rarity is lower-cased for the colour key but kept as is for the sprite name, e.g.
			// Rare gives rarity_rare_color and BoosterBadge_Rare_SMALL.
			border.color = ColorSettings.GetColorForKey("rarity_" + data.rarity.ToString().ToLower() + "_color");
			multiplierLabel.SetParam(data.boosterValue, true);
			boosterIcon.sprite = IconData.GetSprite(IconData.UiIconCollections.Icons, "BoosterBadge_" + data.rarity.ToString() + "_SMALL");
		}
		return data.Active;

	}

	#region Visibility

	public override void Show(bool instant = false)
	{
		base.Show(instant);
		UpdateVisibility();
	}

	public override void Hide(bool instant = false)
	{
		base.Hide(instant);
	}

	#endregion
}
