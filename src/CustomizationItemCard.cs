/*
 * Renders one customization item card and handles its selection. SetData resets the card to a
 * loading state, applies the equipped, new-content and locked markers and the rarity sprites, and
 * then starts an asynchronous icon load. OnClick stores the item in the static selection holders,
 * clears a pending trail notification, loads the item's customization asset to preview it on the
 * player, and reports the card's index and short code to selectionCallback. The loading hooks are
 * virtual, so subclasses can change how a preview is applied.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Backend.Model.Inventory;
using Models.Customization;

public class CustomizationItemCard : MonoBehaviour
{
    public GameObject spinner;
    public GameObject lockedHolder;
    public GameObject selectionBorder;
    public GameObject selectionIcon;
    public Image newContentIcon;
    
    [Header("Images")]
    public Image background;
    public Image topFg;
    public Image bottomFg;
    public Image cardImage;
    public Image lockedIcon;

    [Header("Rarity Data")]
    public RarityVariation[] rarityVariations;
	
	[Header("Audio")]
	public AudioClip selectSuit;
	public AudioClip selectProjectile;
	public AudioClip selectEmote;
	public AudioClip selectTrail;

	[Header("Sprites")]
	public Sprite foundInLootcratesIcon;
	public Sprite purchasableIcon;
	public Sprite storeOfferIcon;
	public Sprite rewardItemIcon;

    [Header("Debug")]
    public Text debugLabel;

    private InventoryItem data;
    [HideInInspector]
    public Action<int, string> selectionCallback;

	[HideInInspector]
	public bool isItemPopup;

	/// <summary>
	/// Stays -1 until the two-argument SetData supplies a list position; the one-argument overload
	/// keeps the previous value.
	/// </summary>
	private int index = -1;

    public void SetData(int index, InventoryItem data)
    {
        this.index = index;
        SetData(data);
    }

    public void SetData(InventoryItem data)
    {
        this.data = data;
        cardImage.sprite = null;
        cardImage.gameObject.SetActive(false);
        spinner.SetActive(true);
		// In popup mode, every marker is hidden whatever the item's state.
		if (!isItemPopup)
		{
	        SetSelected(data.equiped);
	        selectionIcon.SetActive(data.equiped);
	        newContentIcon.gameObject.SetActive(data.newContent);
	        lockedHolder.SetActive(!data.ownedByUser);
		}
		else
		{
			SetSelected(false);
	        selectionIcon.SetActive(false);
	        newContentIcon.gameObject.SetActive(false);
	        lockedHolder.SetActive(false);
		}

		if (data.equiped)
		{
			// On equipped cards, the new-content marker sits 40 units lower than on other cards.
			newContentIcon.rectTransform.anchoredPosition = new Vector2(11, -53);
		}
		else
		{
			newContentIcon.rectTransform.anchoredPosition = new Vector2(11, -13);
		}

        RarityVariation rarityVariation = GetVariation(data.rarity);
        // If no rarity entry matches, the sprites left from the previous item are kept.
        if (rarityVariation != null)
        {
            background.sprite = rarityVariation.bg;
            topFg.sprite = rarityVariation.topFg;
            bottomFg.sprite = rarityVariation.bottonFg;
        }

        LoadImage(data.shortCode);

        if (Defines.DebugMode)
        {
            debugLabel.gameObject.SetActive(true);
            debugLabel.text = data.shortCode;
        }
        else
        {
            debugLabel.gameObject.SetActive(false);
        }

        if (!data.ownedByUser)
        {
            SetupLockedIcon();
        }
    }

	void SetupLockedIcon()
	{
		// The first flag that is set wins, checked in this order: purchasable, store offer,
		// reward. An item with none of them is shown as found in loot crates.
		if (data.purchasable)
		{
			lockedIcon.sprite = purchasableIcon;
		}
		else if (data.storeItem)
		{
			lockedIcon.sprite = storeOfferIcon;
		}
		else if (data.rewardItem)
		{
			lockedIcon.sprite = rewardItemIcon;
		}
		else
		{
			lockedIcon.sprite = foundInLootcratesIcon;
		}
		lockedIcon.SetNativeSize();
	}

    public void SetSelected(bool selected)
    {
        selectionBorder.SetActive(selected);
    }

    RarityVariation GetVariation(InventoryItem.ItemRarities rarity)
    {
        int count = rarityVariations.Length;
        // Returns the first entry for the given rarity, or null if there is none.
        for (int i = 0; i < count; i++)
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
			// The callback may arrive after the card has been rebound to another item; a result
			// whose short code no longer matches is dropped.
			if (data != null && data.shortCode == id)
			{
				OnImageLoaded(success, texture);
			}
		});
	}

	void OnImageLoading(float progress)
	{
	}

	void OnImageLoaded(bool success, Texture2D texture)
	{
		if (success)
		{
			// The sprite covers the whole texture with a bottom-left pivot; it starts transparent
			// and fades in over 0.2 seconds.
			cardImage.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
			cardImage.SetNativeSize();
			cardImage.color = ColorUtil.ClearWhite;
			cardImage.DOFade(1, 0.2f);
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
        SelectedItem.selectedItem = this.data;
        SelectedDescriptionItem.selectedItem = this.data;

        // A trail notification is marked as seen only once; clearing trailID stops later clicks
        // from sending it again.
        if (data.newContent && !string.IsNullOrEmpty(data.trailID))
        {
            data.newContent = false;
            Backend.Services.HighlightTrailService.SetHaveSeenNotification(data.trailID);
            data.trailID = string.Empty;
            newContentIcon.gameObject.SetActive(false);
        }

        if (data != null)
        {
            LoadCustomization(data.shortCode);
        }

        if (selectionCallback != null)
        {
            // The index is the list position from SetData, or -1 if none was given.
            selectionCallback(index, data.shortCode);
        }

        SetSelected(true);
    }

    protected virtual void LoadCustomization(string id)
    {
        CustomizationHelper.LoadCustomizationAsset<CustomizationData>(id, OnCustomizationLoading, OnCustomizationLoaded);
    }

    protected virtual void OnCustomizationLoading(float progress)
    {
    }

	protected virtual void OnCustomizationLoaded(bool success, CustomizationData data)
    {
		// A failed or empty load leaves the player's current look unchanged and plays no sound.
		if (!success || data == null)
		{
			Debug.LogWarning("Customization failed to load");
			return;
		}
		Debug.Log("Customization " + data.id + " finished loading, success: " + success);
        GameManager.Player.rig.customization.ApplyCustomization(data);
		
		// The sound depends on the asset's type; emotes also trigger the emote animation on the
		// player.
		if (data is SuitCustomizationData)
			AudioManager.PlayUIClip(selectSuit);
		else if (data is ProjectileCustomizationData)
			AudioManager.PlayUIClip(selectProjectile);
		else if (data is TrailCustomizationData)
			AudioManager.PlayUIClip(selectTrail);
		else if (data is EmoteCustomizationData)
		{
			AudioManager.PlayUIClip(selectEmote);
			GameManager.Player.rig.TriggerEmote();
		}
		
		UIEvents.CustomizationUpdateEvent(data);
    }

    [Serializable]
    public class RarityVariation
    {
        /// <summary>
        /// Maps one rarity to its card background and foreground sprites; GetVariation uses the
        /// first matching entry.
        /// </summary>
        public InventoryItem.ItemRarities rarity;
        public Sprite bg;
        public Sprite topFg;
        public Sprite bottonFg;
    }
}
