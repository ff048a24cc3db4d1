/*
 * Shows one inventory category as a card. SetData fills the count and state markers from the
 * category, picks sprites by rarity and starts an asynchronous icon load keyed by the short code
 * plus "_V000". A load result is dropped if the card has since received a different category, so a
 * reused card only shows its latest icon. OnClick writes the category and its item type to the
 * static SelectedCategory and SelectedType, then passes the short code to selectionCallback.
 */
using UnityEngine;
using UnityEngine.UI;
using static Backend.Model.Inventory.InventoryItem;
using DG.Tweening;
using Models.Customization;

/// <summary>
/// Single Responsibility: handles one single category in the UI for customizations.
/// </summary>
public class CustomizationCategoryCard : MonoBehaviour
{
	/// <summary>
	/// The count shown as a number in the category.
	/// </summary>
	public Text countLabel;

	/// <summary>
	/// The spinner while loading.
	/// </summary>
	public GameObject spinner;

	/// <summary>
	/// The locked state graphincs.
	/// </summary>
	public GameObject lockedHolder;

	/// <summary>
	/// The selection state graphincs.
	/// </summary>
	public GameObject selectionBorder;

	/// <summary>
	/// The selected icon
	/// </summary>
	public GameObject selectionIcon;

    /// <summary>
    /// The count holder
    /// </summary>
    public GameObject countHolder;

    public Image newContentIcon;

	[Header("Images")]
	public Image background;
	public Image topFg;
	public Image bottomFg;
	public Image cardImage;
	public Image purchasableIcon;

	[Header("Rarity Data")]
	public RarityVariation[] rarityVariations;

	private Backend.Model.InventoryCategory data;

	[HideInInspector]
	public System.Action<string> selectionCallback;

	[HideInInspector]
	public bool isItemPopup;

	/// <summary>
	/// Sets the data.
	/// </summary>
	/// <param name="data">Data.</param>
	public void SetData(Backend.Model.InventoryCategory data)
	{
		this.data = data;

		Debug.Log(data.shortCode);

		// Clears the previous icon and shows the spinner until the load callback replaces it.
		cardImage.sprite = null;
		cardImage.gameObject.SetActive(false);
		spinner.SetActive(true);

		// In item-popup mode all state markers are hidden, and the count label is left unchanged.
		if (isItemPopup == false)
		{
			countLabel.text = data.unlockedCount.ToString();
			selectionBorder.SetActive(data.equiped);
			selectionIcon.SetActive(data.equiped);
			newContentIcon.gameObject.SetActive(data.haveNewContent);
			purchasableIcon.gameObject.SetActive(data.unlocked == false && data.HavePurchasableItem == true);
			countHolder.SetActive(data.unlocked || data.HavePurchasableItem);
			countLabel.gameObject.SetActive(data.unlocked == true);
			lockedHolder.SetActive(data.unlocked == false);
		}
		else
		{
			purchasableIcon.gameObject.SetActive(false);
			selectionBorder.SetActive(false);
			selectionIcon.SetActive(false);
			newContentIcon.gameObject.SetActive(false);
			lockedHolder.SetActive(false);
		}

		// An equipped card places the new-content icon 40 units lower, at y -53 instead of -13.
		if(data.equiped == true)
			newContentIcon.rectTransform.anchoredPosition = new Vector2(11, -53);
		else
			newContentIcon.rectTransform.anchoredPosition = new Vector2(11, -13);

		RarityVariation variation = GetVariation(data.rarity);
		// When no rarity matches, the sprites from the previous data stay in place.
		if (variation != null)
		{
			background.sprite = variation.bg;
			topFg.sprite = variation.topFg;
			bottomFg.sprite = variation.bottonFg;
		}

		LoadImage(data.shortCode + "_V000");
	}

	/// <summary>
	/// Linear scan that returns the first entry with a matching rarity, or null when none matches.
	/// </summary>
	RarityVariation GetVariation(ItemRarities rarity)
	{
		int len = rarityVariations.Length;
		for (int i = 0; i < len; ++i)
		{
			if (rarityVariations[i].rarity == rarity)
			{
				return rarityVariations[i];
			}
		}
		return null;
	}

	void LoadImage(string id)
	{
		CustomizationHelper.LoadCustomizationIcon(id, OnImageLoading, (success, texture) =>
		{
			// Ignores the result when the card's current category would build a different ID.
			if (data != null && data.shortCode + "_V000" == id)
			{
				OnImageLoaded(success, texture);
			}
		});
	}

	private void OnImageLoading(float progress)
	{
	}

	private void OnImageLoaded(bool success, Texture2D texture)
	{
		if (success == true)
		{
			// A default Vector2 pivot is (0, 0), so the sprite pivots at its bottom-left corner.
			// The image starts at ColorUtil.ClearWhite and fades its alpha to 1 over 0.2 seconds.
			cardImage.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), default(Vector2));
			cardImage.SetNativeSize();
			cardImage.color = ColorUtil.ClearWhite;
			cardImage.DOFade(1.0f, 0.2f);
			cardImage.gameObject.SetActive(true);
		}
		else
		{
			Debug.LogWarning("Card got no icon");
			cardImage.gameObject.SetActive(false);
		}

		// The spinner is hidden whether or not the load succeeded.
		spinner.SetActive(false);
	}

	public void OnClick()
	{
		// The statics are written before the callback runs, so its handler can read them.
		SelectedCategory.selectedCategory = data;
		SelectedType.itemType = data.itemType;

		if (selectionCallback != null)
		{
			selectionCallback(data.shortCode);
		}
	}

	[System.Serializable]
	public class RarityVariation
	{
		public ItemRarities rarity;
		public Sprite bg;
		public Sprite topFg;
		public Sprite bottonFg;
	}
}
