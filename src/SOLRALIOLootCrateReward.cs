/*
 * Shows a loot crate reward badge: a rarity sprite and, when there is more than one crate, a count
 * label that widens the badge. ConvertRarity normalizes the rarity id into the sprite name, and a
 * null or empty rarity hides the badge instead.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SOLRALIOLootCrateReward : MonoBehaviour
{
	public Image lootCrateImage;
	public Text amountLabel;
	RectTransform m_rectTransform;

	private bool startSizeSet;
	Vector2 startSize;

	public void SetLootCrateRarity(string rarity, int amount)
	{
		if (string.IsNullOrEmpty(rarity))
		{
			SetActive(false);
			return;
		}

		// The size is captured once, on the first crate shown, so widening for a count never
		// compounds across later calls.
		if (startSizeSet == false)
		{
			startSize = rectTransform.sizeDelta;
			startSizeSet = true;
		}
		
		lootCrateImage.sprite = IconData.GetSprite(IconData.UiIconCollections.Icons, string.Format("LootCrate_{0}_SMALL", ConvertRarity(rarity)));
		lootCrateImage.SetNativeSize();

		if (amount > 1)
		{

			// Padding fix
			amountLabel.text = amount.ToString();
			amountLabel.gameObject.SetActive(true);

			// Example: a start width of 80 and a label 20 wide give 110, with the extra 10 as
			// padding.
			rectTransform.sizeDelta = new Vector2(startSize.x + amountLabel.preferredWidth + 10, startSize.y);
		}
		else
		{
			amountLabel.gameObject.SetActive(false);
			rectTransform.sizeDelta = startSize;
		}

		SetActive(true);
	}

	/// <summary>
	/// Maps prefixed and bare ids to one sprite name segment, so LOOT_CRATE_MASTER yields
	/// LootCrate_Legendary_SMALL; unknown ids pass through unchanged.
	/// </summary>
	private string ConvertRarity(string rarity)
	{
		string result = string.Empty;

		switch (rarity)
		{
			case "LOOT_CRATE_COMMON":
			case "LOOT_CRATE_REGULAR":
			case "COMMON":
			case "REGULAR":
				result = "Common";
				break;
			case "LOOT_CRATE_RARE":
			case "RARE":
				result = "Rare";
				break;
			case "LOOT_CRATE_EPIC":
			case "EPIC":
				result = "Epic";
				break;
			case "LOOT_CRATE_LEGENDARY":
			case "LOOT_CRATE_MASTER":
			case "LEGENDARY":
			case "MASTER":
				result = "Legendary";
				break;
			case "LOOT_CRATE_TOKENS":
			case "TOKENS":
				result = "Tokens";
				break;
			case "SUPERTOKENS":
			case "LOOT_CRATE_SUPERTOKENS":
				result = "SuperTokens";
				break;
			default:
				result = rarity;
				break;
		}

		return result;
	}

	public void SetActive(bool value)
	{
		gameObject.SetActive(value);
	}

	private RectTransform rectTransform
	{
		get
		{
			if (m_rectTransform == null)
				m_rectTransform = GetComponent<RectTransform>();
			return m_rectTransform;
		}
	}
}
