/*
 * Fills one level-up reward tile from a LevelUpImageReward: a main image, an overlay icon that is
 * hidden when iconId is null or empty, and a localized label.
 */
using UnityEngine;
using UnityEngine.UI;
using Backend.Model;
using DG.Tweening;

public class RewardImage : MonoBehaviour
{
	public Image image;
	public Image icon;
	public LocalizedText label;

	public void SetData(CrewLevelUpReward.LevelUpImageReward data)
	{
		image.sprite = IconData.GetSprite(IconData.UiIconCollections.Icons, data.imageId);
		image.SetNativeSize();
		if (!string.IsNullOrEmpty(data.iconId))
		{
			icon.sprite = IconData.GetSprite(IconData.UiIconCollections.Icons, data.iconId);
			icon.SetNativeSize();
			icon.gameObject.SetActive(true);
		}
		else
			icon.gameObject.SetActive(false);

		// The params are cleared and re-added before silentKey is set, so Refresh formats the new
		// key with only this reward's param.
		label.ClearParams();
		if (data.containsParam)
			label.AddParam(data.param);

		label.silentKey = data.sid;
		label.Refresh();
	}
}
