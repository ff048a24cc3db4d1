/*
 * Shows a reward popup for one loot crate item. Init subscribes ShowLootItemEvent to
 * UIEvents.showLootItemEvent. ShowLootItemEvent and ShowItemCategory both hide the close area for
 * one second, record haveNextScreen and call SetData. SetData first resets the shared widgets,
 * then sets up images, labels, colors and a callout for the item's type, and sends an analytics
 * event for most types. The item field links SetData to OnClose, which passes that item and the
 * haveNextScreen flag on through UIEvents.EngramCollected.
 */
using UnityEngine;
using UnityEngine.UI;
using Backend.Model;
using System.Collections;
using Backend.Model.Inventory;
using Backend;
using static Backend.Services;
using DG.Tweening;
using Models.Customization;
using UnityEngine.Analytics.Experimental;

public class EngramPanel : ScreenBase {


    [Header("References")]
    public GameObject currencyHolder;
    public UIManager canvas;
    public Image itemImage;
    public Image itemOverlayImage;
    public GameObject clickArea;


    [Header("Customization Item References")]
    public GameObject customizationItemHolder;
    public CustomizationItemCard customizationCard;
    public CustomizationCategoryCard customizationCategoryCard;
    public Image itemNameBackgroundGlow;
    public Image itemNameBackground;
    public Image itemNameBackgroundLines;
    public LocalizedText itemType;
    public LocalizedText itemName;
    public LocalizedText subHeader;
    public Image fullScreenBgColorImage;
    public GameObject fullScreenBgColor;
    public GameObject lootKey;
    public CustomizationStatsHolder customizationStatsHolder;
    public GameObject cardGlow;
    public GameObject addativeGlow;
    public GameObject flareCardOverlay;
    public LocalizedText lootKeyLabel;
    public CalloutHolder calloutHolder;


    [Header("Customization Currency References")]
    public LocalizedText collectionPointsValue;
    public LocalizedText collectionPointsPercentage;


    [Header("Boss Reward References")]
    public LocalizedText rewardLabel;
    public LocalizedText leagueLabel;
    public LocalizedText arenaLabel;
    public GameObject bossHolder;
    public GameObject arenaHolder;
    public Image TierBg;


    [Header("Sprites")]
    public Sprite energyTicketSprite;
    public Sprite scSprite;
    public Sprite hcSprite;
    public Sprite ctBg;
    public Sprite ctFg;
    public Sprite placeHolder;


    [Header("Crew Styles")]
    public CrewStyleData[] crewStyles;


    /// <summary>
    /// The item most recently passed to SetData. OnClose reports it, so it stays null if the panel
    /// closes before anything was shown.
    /// </summary>
    private LootCrateItemModel item;
    /// <summary>
    /// ShowLootItemEvent copies this from its argument and ShowItemCategory forces it to true.
    /// OnClose forwards it unchanged.
    /// </summary>
    public bool haveNextScreen = false;

    #region Base functions
    public override void Init() {
        base.Init();
        calloutHolder.Init();
        showing = false;
        // A C# delegate += adds a second handler each time it runs, so calling Init more than once
        // would make every raised event run SetData again.
        UIEvents.showLootItemEvent += ShowLootItemEvent;
    }

    public override void Show(bool instant = false) {
        base.Show(instant);
        UIManager.instance.topBarScreen.UpdateOverlays();
    }

    public void DisableCloseButtonTime(float duration) {
        clickArea.SetActive(false);
        // The coroutine runs on the canvas object rather than on this panel, so its lifetime
        // follows the canvas. Each call starts its own timer, and whichever timer finishes first
        // turns the click area back on.
        canvas.StartCoroutine(EnableCloseButton(duration));
    }

    public IEnumerator EnableCloseButton(float duration) {
        // WaitForSeconds counts scaled game time, so a changed Time.timeScale stretches or
        // shortens the lock.
        yield return new WaitForSeconds(duration);
        clickArea.SetActive(true);
    }

    public override void Hide(bool instant = false) {
        base.Hide(instant);
    }

    public override void OnClose() {
        showing = false;
        calloutHolder.HideMessage(false);
        Debug.Log("haveNextScreen " + haveNextScreen);
        // EngramCollected receives the stored item and flag. Listeners decide what follows the
        // popup.
        UIEvents.EngramCollected(item, haveNextScreen);
    }
    #endregion

    /// <summary>
    /// previouslyOwned only matters for customization items, where it chooses between the new-item
    /// and duplicate branches. Any non-null reward label, a tier other than None, or a non-null
    /// arena label turns on the boss reward block.
    /// </summary>
    public void ShowLootItemEvent(LootCrateItemModel item, bool previouslyOwned = false, string rewardLabel = null, Backend.Service.CareerService.Tier tier = Backend.Service.CareerService.Tier.None, string arenaLabel = null, bool _haveNextScreen = false) {
        DisableCloseButtonTime(1);
        haveNextScreen = _haveNextScreen;

        showing = true;
        SetData(item, previouslyOwned, rewardLabel, tier, arenaLabel);
    }

    public void ShowItemCategory(InventoryCategory category) {
        DisableCloseButtonTime(1);
        // The category is wrapped in an item model so that it can go through the same SetData
        // switch. No labels or tier are passed, so the boss block stays hidden.
        LootCrateItemModel item = new LootCrateItemModel(category);

        haveNextScreen = true;

        showing = true;
        SetData(item, false);
    }

    /// <summary>
    /// Rebuilds every visible part of the panel for the given item. The panel is reused, so every
    /// widget that any branch can show is reset first.
    /// </summary>
    public void SetData(LootCrateItemModel item, bool previouslyOwned, string rewardLabelText = null, Backend.Service.CareerService.Tier tier = Backend.Service.CareerService.Tier.None, string arenaLabelText = null) {

        this.item = item;
        Color itemRarityColor = Color.white;


        string itemType = string.Empty;
        string name = string.Empty;

        // These resets stop widgets from the previous item from showing. Later branches turn back
        // on only what they need.
        lootKey.SetActive(false);
        currencyHolder.SetActive(true);
        fullScreenBgColor.SetActive(false);
        bossHolder.SetActive(false);
        collectionPointsValue.gameObject.SetActive(false);
        collectionPointsPercentage.gameObject.SetActive(false);
        customizationStatsHolder.gameObject.SetActive(false);

        // The default name is the amount with a plus sign, so an amount of 50 reads "+50". The
        // customization and category branches replace it with a localized name.
        name = "+" + item.amount;

        // The color key is built from the rarity. Rare gives "rarity_rare_color". It tints the
        // name glow and lines at the end.
        itemRarityColor = ColorSettings.GetColorForKey("rarity_" + item.rarity.ToString().ToLower() + "_color");

        // Branches that show a sub-header set their own key. Every other branch leaves this
        // placeholder key.
        subHeader.key = "EMPTY";

        // The lookup is by shortCode and gives null when the player's inventory has no matching
        // entry. The customization branch reads this result directly.
        InventoryItem curInventoryItem = StoreService.inventory.Find(x => x.shortCode == item.shortCode);

        InventoryCategory curInventoryCategory = null;

        if (curInventoryItem != null && ItemCategoriesData.data != null) {
            curInventoryCategory = ItemCategoriesData.data.Find(oFind => oFind.shortCode == curInventoryItem.category);
        }

        // Turns the cards and glows on by default. Every currency and token branch turns them off
        // again with false.
        SetNonItemPopupItems(true);

        // Callout settings are collected inside the switch and shown once after it. A later step
        // can still cancel the callout, as the boss block does.
        bool showCallout = false;
        string calloutMessage = string.Empty;
        Color calloutColor = Color.white;

        switch (item.type) {
            case LootCrateItemModel.ItemType.HardCurrency:
                SetNonItemPopupItems(false);
                itemImage.color = Color.white;
                itemImage.sprite = hcSprite;
                itemImage.SetNativeSize();

                itemType = "ID_LOOT_HARD_CURRENCY";

                AnalyticsManager.ItemAcquired(AcquisitionType.Soft, "LOOT_CRATE_ITEM", item.amount, item.shortCode, "HARD_CURRENCY");
                break;

            case LootCrateItemModel.ItemType.SoftCurrency:
                SetNonItemPopupItems(false);
                itemImage.sprite = scSprite;
                itemImage.SetNativeSize();

                itemType = "ID_LOOT_SOFT_CURRENCY";
                // Soft currency always uses the legendary color, whatever rarity the item has.
                itemRarityColor = ColorSettings.GetColorForKey("rarity_" + LootCrateModel.Rarity.Legendary.ToString().ToLower() + "_color");

                AnalyticsManager.ItemAcquired(AcquisitionType.Soft, "LOOT_CRATE_ITEM", item.amount, item.shortCode, "SOFT_CURRENCY");
                break;

            case LootCrateItemModel.ItemType.EnergyTicket:
                SetNonItemPopupItems(false);
                itemImage.sprite = energyTicketSprite;
                itemImage.SetNativeSize();

                itemType = "ID_LOOT_ENERGY_TICKET";
                AnalyticsManager.ItemAcquired(AcquisitionType.Soft, "LOOT_CRATE_ITEM", item.amount, item.shortCode, "CAREER_TICKET");
                break;

            case LootCrateItemModel.ItemType.TrainerCrewToken:
                SetNonItemPopupItems(false);
                itemImage.sprite = ctBg;
                itemImage.SetNativeSize();
                // Crew tokens share one background sprite, tinted with the crew member's color,
                // and a foreground overlay on top. The helper call above has already reset the
                // overlay to white.
                itemImage.color = CrewStyleDataModel.GetDataByMemberID(CrewMemberType.Trainer).memberColor;

                itemOverlayImage.gameObject.SetActive(true);
                itemOverlayImage.sprite = ctFg;
                itemOverlayImage.SetNativeSize();

                itemType = "ID_LOOT_TRAINER_CREW_TOKEN";
                AnalyticsManager.ItemAcquired(AcquisitionType.Soft, "LOOT_CRATE_ITEM", item.amount, item.shortCode, "CREW_TOKEN_TRAINER");
                break;

            case LootCrateItemModel.ItemType.EnergyCrewToken:
                SetNonItemPopupItems(false);
                itemImage.sprite = ctBg;
                itemImage.SetNativeSize();
                itemImage.color = CrewStyleDataModel.GetDataByMemberID(CrewMemberType.Energy).memberColor; ;


                itemOverlayImage.gameObject.SetActive(true);
                itemOverlayImage.color = Color.white;
                itemOverlayImage.sprite = ctFg;
                itemOverlayImage.SetNativeSize();

                itemType = "ID_LOOT_ENERGY_CREW_TOKEN";
                AnalyticsManager.ItemAcquired(AcquisitionType.Soft, "LOOT_CRATE_ITEM", item.amount, item.shortCode, "CREW_TOKEN_ENERGY");
                break;

            case LootCrateItemModel.ItemType.LootCrewToken:
                SetNonItemPopupItems(false);
                itemImage.sprite = ctBg;
                itemImage.SetNativeSize();
                itemImage.color = CrewStyleDataModel.GetDataByMemberID(CrewMemberType.Loot).memberColor;

                itemOverlayImage.gameObject.SetActive(true);
                itemOverlayImage.sprite = ctFg;
                itemOverlayImage.SetNativeSize();

                itemType = "ID_LOOT_LOOT_CREW_TOKEN";
                AnalyticsManager.ItemAcquired(AcquisitionType.Soft, "LOOT_CRATE_ITEM", item.amount, item.shortCode, "CREW_TOKEN_LOOT");
                break;

            case LootCrateItemModel.ItemType.BoosterCrewToken:
                SetNonItemPopupItems(false);
                itemImage.sprite = ctBg;
                itemImage.SetNativeSize();
                itemImage.color = CrewStyleDataModel.GetDataByMemberID(CrewMemberType.Boost).memberColor;

                itemOverlayImage.gameObject.SetActive(true);
                itemOverlayImage.sprite = ctFg;
                itemOverlayImage.SetNativeSize();

                itemType = "ID_LOOT_BOOST_CREW_TOKEN";
                AnalyticsManager.ItemAcquired(AcquisitionType.Soft, "LOOT_CRATE_ITEM", item.amount, item.shortCode, "CREW_TOKEN_BOOST");
                break;

            case LootCrateItemModel.ItemType.VanityCrewToken:
                SetNonItemPopupItems(false);
                itemImage.sprite = ctBg;
                itemImage.SetNativeSize();
                itemImage.color = CrewStyleDataModel.GetDataByMemberID(CrewMemberType.Vanity).memberColor;

                itemOverlayImage.gameObject.SetActive(true);
                itemOverlayImage.sprite = ctFg;
                itemOverlayImage.SetNativeSize();

                itemType = "ID_LOOT_VANITY_CREW_TOKEN";
                AnalyticsManager.ItemAcquired(AcquisitionType.Soft, "LOOT_CRATE_ITEM", item.amount, item.shortCode, "CREW_TOKEN_VANITY");
                break;

            case LootCrateItemModel.ItemType.Suit:
            case LootCrateItemModel.ItemType.Ball:
            case LootCrateItemModel.ItemType.Expression:
            case LootCrateItemModel.ItemType.Trail:
                // Customization items show the item card on a full-screen background in the item's
                // rarity color instead of the currency icon.
                currencyHolder.SetActive(false);

                customizationCategoryCard.gameObject.SetActive(false);
                fullScreenBgColorImage.color = ColorSettings.GetColorForKey("rarity_" + item.rarity.ToString().ToLower() + "_color");
                fullScreenBgColor.SetActive(true);

                // The item is marked as owned with an amount of 1 only while the card reads its
                // state, so the card draws as owned. The real state is then restored: an old
                // amount of 0 becomes unowned again, and an old amount of 3 becomes owned with 3.
                long oldAmount = curInventoryItem.amountOwnedByUser;
                curInventoryItem.SetIsOwned(true, 1);
                customizationCard.isItemPopup = true;
                customizationCard.SetData(curInventoryItem);
                if (oldAmount == 0) {
                    curInventoryItem.SetIsOwned(false, 0);
                } else {
                    curInventoryItem.SetIsOwned(true, oldAmount);
                }

                customizationCard.gameObject.SetActive(true);

                // The type's enum name is upper-cased into a localization key. A type named Ball
                // gives "ID_ITEM_TYPE_BALL".
                itemType = "ID_ITEM_TYPE_" + curInventoryItem.type.ToString().ToUpper();
                name = curInventoryItem.GetLocalizedCategory() + " " + curInventoryItem.GetLocalizedName();
                subHeader.key = "ID_CUSTOMIZATION_STATS_" + curInventoryItem.statsType.ToString().ToUpper();
                subHeader.ClearParams();
                subHeader.gameObject.SetActive(true);

                // A new item gets a yellow "new" callout and its stat parts. A duplicate gets a
                // white callout and a loot key reward instead.
                if (!previouslyOwned) {
                    
                    showCallout = true;
                    calloutMessage = "ID_CUSTOMIZATION_NEW_ITEM";
                    calloutColor = ColorUtil.HexToColor("FFD904");
                    customizationStatsHolder.SetActiveParts(curInventoryItem.statsValue);
                    customizationStatsHolder.gameObject.SetActive(true);
                    
                } else {
                    showCallout = true;
                    calloutMessage = "ID_CUSTOMIZATION_DUPLICATE_ITEM";
                    calloutColor = Color.white;

                    // The sub-header is hidden so that the loot key label takes its place.
                    subHeader.gameObject.SetActive(false);
                    int keyAmount = 1;
                    // Key rewards by rarity are Common 1, Rare 3, Epic 10 and Legendary 30. Any
                    // other rarity keeps the starting value of 1.
                    switch (item.rarity) {
                        case LootCrateModel.Rarity.Common:
                            keyAmount = 1;
                            break;
                        case LootCrateModel.Rarity.Rare:
                            keyAmount = 3;
                            break;
                        case LootCrateModel.Rarity.Epic:
                            keyAmount = 10;
                            break;
                        case LootCrateModel.Rarity.Legendary:
                            keyAmount = 30;
                            break;
                    }
                    lootKeyLabel.ClearParams();
                    lootKeyLabel.AddParam(keyAmount, true);
                    lootKey.SetActive(true);
                }
                // The boss block appears when any of the three boss inputs is given. When it
                // shows, it replaces the callout.
                if (rewardLabelText == null && tier == Backend.Service.CareerService.Tier.None && arenaLabelText == null) {
                    bossHolder.SetActive(false);
                } else {
                    bossHolder.SetActive(true);
                    rewardLabel.text = rewardLabelText;
                    showCallout = false;

                    // The league header, arena label and tier color appear only when a real tier
                    // is given. A reward label alone shows the block without the arena part.
                    if (tier != Backend.Service.CareerService.Tier.None) {
                        // The tier name is upper-cased into a header key, and lower-cased into a
                        // color key two lines below.
                        leagueLabel.text = Localization.GetLocalizedString("ID_LEAGUE_" + tier.ToString().ToUpper() + "_HEADER_UNFORMATTED");
                        arenaLabel.text = arenaLabelText;
                        TierBg.color = ColorSettings.GetColorForKey("league_" + tier.ToString().ToLower() + "_color");
                        arenaHolder.SetActive(true);
                    } else {
                        arenaHolder.SetActive(false);
                    }
                }

                // The analytics category is the upper-cased item type, so a Suit reports "SUIT".
                AnalyticsManager.ItemAcquired(AcquisitionType.Soft, "LOOT_CRATE_ITEM", item.amount, item.shortCode, item.type.ToString().ToUpper());

                break;

            // Category rewards show the category card. They send no analytics event.
            case LootCrateItemModel.ItemType.ItemCategory:
                currencyHolder.SetActive(false);

                customizationCard.gameObject.SetActive(false);
                InventoryCategory curCategory = ItemCategoriesData.data.Find(oFind => oFind.shortCode == item.shortCode);
                fullScreenBgColorImage.color = ColorSettings.GetColorForKey("rarity_" + curCategory.rarity.ToString().ToLower() + "_color");
                fullScreenBgColor.SetActive(true);

                // unlocked is set to true only while the card reads it, so the card draws the
                // category as unlocked. It is restored right after SetData.
                bool oldUnlocked = curCategory.unlocked;
                curCategory.unlocked = true;
                customizationCategoryCard.isItemPopup = true;
                customizationCategoryCard.SetData(curCategory);
                customizationCategoryCard.gameObject.SetActive(true);
                curCategory.unlocked = oldUnlocked;

                itemType = "ID_CUSTOMIZATION_" + curCategory.itemType.ToString().ToUpper() + "_MODEL";
                name = curCategory.GetLocalizedName();
                subHeader.key = "ID_LOOT_GAINED_STAR_SHARD";
                subHeader.gameObject.SetActive(true);
                break;


            // Unknown types log their fields and show a placeholder sprite without an overlay.
            default:
                Debug.Log("???? " + item.type);
                Debug.Log("???? " + item.amount);
                Debug.Log("???? " + item.rarity);
                Debug.Log("???? " + item.shortCode);

                itemImage.color = Color.white;
                itemImage.sprite = placeHolder;
                itemImage.SetNativeSize();

                itemOverlayImage.gameObject.SetActive(false);
                break;
        }

        // The callout is reset before it is shown, so a message left over from an earlier item
        // does not stay on screen.
        if (showCallout && calloutMessage != string.Empty) {
            calloutHolder.Reset();
            calloutHolder.ShowMessage(calloutMessage, calloutColor, false, 0f);
        }

        itemNameBackgroundGlow.color = itemRarityColor;
        itemNameBackgroundLines.color = itemRarityColor;
        // The local variable itemType shadows the field of the same name, so this.itemType is the
        // label and the plain name is the key string.
        this.itemType.key = itemType;
        this.itemName.text = name;
    }


    /// <summary>
    /// Turns the card-style widgets and the overlay on or off together. Both image colors always go
    /// back to white whatever the argument is, so any branch that tints an image must do so after
    /// calling this.
    /// </summary>
    void SetNonItemPopupItems(bool active) {
        customizationCard.gameObject.SetActive(active);
        customizationCategoryCard.gameObject.SetActive(active);
        cardGlow.SetActive(active);
        addativeGlow.SetActive(active);
        flareCardOverlay.SetActive(active);
        itemImage.color = Color.white;
        itemOverlayImage.gameObject.SetActive(active);
        itemOverlayImage.color = Color.white;
    }
}
