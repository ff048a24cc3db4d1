/*
 * Renders one mission row from a CrewMemberMissionModel and starts that mission from the buy
 * button. SetData fills the labels, cost, currency icon and timer, then branches on whether the
 * mission is enabled and on its type. Loot and boost rows get three reward icons, and trainer rows
 * get a skill bar or a power-up count. Disabled rows are greyed out and show the required player
 * level. OnSendOnMission checks balance and then shuttle count before calling
 * CrewService.StartMission. It reports true to sendOnMissionCallback before the request, and
 * SendOnMissionCallback reports false once the backend answers. The owning panel uses
 * SetBuyButtonDisabled to lock every row while a send is pending.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

using Backend;
using Backend.Model;
using static Backend.Services;

public class SendCrewOnMissionRow : UIRowBase
{
    public enum SendOnMissionRowType { None, Loot, Trainer, Boost }
    public SendOnMissionRowType type;

    [Header("Labels")]
    public LocalizedText headerLabel;
    public LocalizedText descriptionLabel;
    public LocalizedText costLabel;
    public LocalizedTimer timeLabel;
    public Text requiredLevelLabel;

    [Header("Images")]
    public Image image;
    public Image requiredLevelBg;

    [Header("Misc")]
    public RectTransform rewardHolder;
    public GameObject newContentIcon;
	public GameObject disabledRowBg;
    public GameObject timeHolder;
    public UIButtonBase buyButton;
    public Image currencyIcon;
    public Color disabledLabelColor = Color.white;

    [Header("Prefabs")]
    public GameObject lootRewardPrefab;
    public GameObject trainerSkillLevelPrefab;
    public GameObject trainerPUCountPrefab;
    public GameObject boostRewardPrefab;

    [HideInInspector]
    public Action<bool> sendOnMissionCallback;

    private CrewMemberMissionModel data;
    private HorizontalLayoutGroup rewardHolderLayoutGrp;
    private string memberId = string.Empty;
    /// <summary>
    /// Mission short code, used for logging and to build the info popup's localization and
    /// analytics names.
    /// </summary>
    private string shortCode = string.Empty;

    /// <summary>
    /// Reward widgets are added to rewardHolder without clearing it, so each row instance is filled
    /// once, as the panel does by creating fresh rows.
    /// </summary>
    public void SetData(string memberID, Backend.Model.CrewMemberMissionModel _data)
    {
        data = _data;
        memberId = memberID;
        type = data.type;
        
        image.sprite = IconData.GetSprite(IconData.UiIconCollections.Icons, data.imageID);
        image.SetNativeSize();

        headerLabel.key = data.headerSID;
        shortCode = data.shortCode;

        //Special things for TrainerMissionModel
        if (data.type == SendOnMissionRowType.Trainer)
        {
            // The cast relies on Trainer-typed models being TrainerMissionModel instances.
            TrainerMissionModel trainerMissionData = (TrainerMissionModel)data;
            // Get missions always use descriptionSID. Level missions pick their description from
            // the current level.
            if (!trainerMissionData.isGetMission)
            {
                int level = trainerMissionData.currentMissionLevel;
                // A level above 0 shows descriptionSID with the level as its parameter. Level 0 on
                // an enabled mission shows the new-mission text, and level 0 on a disabled mission
                // shows the unlock text with the required player level.
                if (level > 0)
                {
                    descriptionLabel.AddParam(level);
                    descriptionLabel.key = data.descriptionSID;
                }
                else if (trainerMissionData.enabled)
                {
                    descriptionLabel.key = "ID_CREW_NEW_MISSION";
                }
                else
                {
                    descriptionLabel.AddParam(trainerMissionData.requiredPlayerLevel);
                    descriptionLabel.key = "ID_MISSION_UNLOCK_TRAINER";
                }
            }
            else
            {
                descriptionLabel.key = data.descriptionSID;
            }
        }
        else
        {
            descriptionLabel.key = data.descriptionSID;
        }
        
        // N0 groups thousands and drops decimals in the installed UI culture. For example, 1600
        // shows as 1,600 under an English culture.
        costLabel.text = data.cost.ToString("N0", CultureInfo.InstalledUICulture);
        currencyIcon.sprite = IconData.GetSprite(IconData.UiIconCollections.Currencies, ServiceHelper.GetCurrencyIconId(data.currencyType));
        // The timer label counts timeToComplete down as seconds.
        timeLabel.secondsLeft = data.timeToComplete;

        newContentIcon.SetActive(data.isNewContent);

        // Only enabled rows get live reward widgets. Disabled rows take the greyed-out branch
        // further down.
        if (data.enabled)
        {
            requiredLevelBg.gameObject.SetActive(false);
			disabledRowBg.SetActive(false);
            if (data.type == SendOnMissionRowType.Loot)
            {
                if (rewardHolderLayoutGrp == null)
                {
                    rewardHolderLayoutGrp = rewardHolder.GetComponent<HorizontalLayoutGroup>();
                }

                rewardHolderLayoutGrp.padding.left = -17;//Hardcoded padding so the icons are nicely laid out.

                // Three icons, numbered 1 to 3, whose second value counts down from the mission
                // rarity plus 2. For example, stellarMission (rarity 2) gives (1,4), (2,3), (3,2).
                for (int i = 0; i < 3; i++)
                {
                    GameObject gob = Instantiate(lootRewardPrefab, rewardHolder, false);
                    LootRewardIcon script = gob.GetComponent<LootRewardIcon>();
                    script.SetData(i + 1, GetLootCrateRarity(data.imageID) + (3 - i - 1));
                }
            }
            else if (data.type == SendOnMissionRowType.Trainer)
            {
                TrainerMissionModel trainerMissionData = (TrainerMissionModel)data;
                int trainerLevel = trainerMissionData.currentMissionLevel;
                bool maxLevel = false;

                if (!trainerMissionData.isGetMission)
                {
                    GameObject gob = Instantiate(trainerSkillLevelPrefab, rewardHolder, false);
                    SkillBar script = gob.GetComponent<SkillBar>();
                    script.SetLevel(trainerLevel, false);

                    // Only level missions can reach max level; get missions keep maxLevel false.
                    maxLevel = trainerMissionData.currentMissionLevel == trainerMissionData.maxMissionLevel;
                }
                else
                {
                    GameObject gob = Instantiate(trainerPUCountPrefab, rewardHolder, false);
                    PickupRewardHolder script = gob.GetComponent<PickupRewardHolder>();

                    int amount = 0;
                    // The count comes from the user's power-up inventory when it is loaded, looked
                    // up by the short code without its _GET suffix. Otherwise the amount stored on
                    // the mission is used.
                    if (UserService.User.powerUps != null)
                    {
                        string shortCode = trainerMissionData.shortCode.Replace("_GET", string.Empty);
                        PowerUpModel.Powerups powerUpType = PowerUpsModelMapper.ConvertPuShortCode(shortCode);
                        amount = UserService.User.powerUps.GetAmount(powerUpType);
                    }
                    else
                    {
                        amount = trainerMissionData.currentPowerUpAmount;
                    }

                    script.SetData(amount);
                }

                if (!trainerMissionData.unlocked || maxLevel)//If it's enabled but not unlocked it means it's a trainer we didn't buy and we had to give a "trial"
                {
                    // Trial trainers and maxed trainers both lose the timer and buy button, so
                    // neither can be sent. Only the trial row shows the required-level badge.
                    timeHolder.SetActive(false);
                    buyButton.gameObject.SetActive(false);
                    requiredLevelBg.gameObject.SetActive(!maxLevel);
                    requiredLevelLabel.text = trainerMissionData.requiredPlayerLevel.ToString();
                    if (maxLevel)
                    {
                        // Appends the max-level string to the text already produced from the
                        // description key.
                        descriptionLabel.text = descriptionLabel.text + " " + Localization.GetLocalizedString("ID_CREW_MISSION_MAX_LEVEL_REACHED");
                    }
                }
            }
            else if (data.type == SendOnMissionRowType.Boost)
            {
                // Boost rows reuse the loot layout and rarity numbering, with values taken from
                // the same imageID lookup.
                if (rewardHolderLayoutGrp == null)
                {
                    rewardHolderLayoutGrp = rewardHolder.GetComponent<HorizontalLayoutGroup>();
                }

                rewardHolderLayoutGrp.padding.left = -17;//Hardcoded padding so the icons are nicely laid out.

                for (int i = 0; i < 3; i++)
                {
                    GameObject gob = Instantiate(boostRewardPrefab, rewardHolder, false);
                    BoostRewardIcon script = gob.GetComponent<BoostRewardIcon>();
                    script.SetData(i + 1, GetLootCrateRarity(data.imageID) + (3 - i - 1));
                }
            }
        }
        else
        {
            //Disable action button
            disabledRowBg.SetActive(true);
            // The image is tinted to 40% white and the labels are muted. The timer and buy button
            // are hidden, and the required player level is shown instead.
            image.color = ColorUtil.GetWhite(0.4f);
            headerLabel.color = disabledLabelColor;
            descriptionLabel.color = disabledLabelColor;
            timeHolder.SetActive(false);
            buyButton.gameObject.SetActive(false);
            requiredLevelBg.gameObject.SetActive(true);
            requiredLevelLabel.text = data.requiredPlayerLevel.ToString();
            if(data.type == SendOnMissionRowType.Trainer)
            {
                TrainerMissionModel trainerMissionData = (TrainerMissionModel)data;
                // Disabled trainer rows still show their reward widget, but in its disabled state.
                if(!trainerMissionData.isGetMission)
                {
                    GameObject gob = Instantiate(trainerSkillLevelPrefab, rewardHolder, false);
                    SkillBar script = gob.GetComponent<SkillBar>();
                    script.Disable();
                }
                else
                {
                    GameObject gob = Instantiate(trainerPUCountPrefab, rewardHolder, false);
                    PickupRewardHolder script = gob.GetComponent<PickupRewardHolder>();

                    int amount = 0;
                    if (UserService.User.powerUps != null)
                    {
                        string shortCode = trainerMissionData.shortCode.Replace("_GET", string.Empty);
                        PowerUpModel.Powerups powerUpType = PowerUpsModelMapper.ConvertPuShortCode(shortCode);
                        amount = UserService.User.powerUps.GetAmount(powerUpType);
                    }
                    else
                    {
                        amount = trainerMissionData.currentPowerUpAmount;
                    }

                    script.SetData(amount);
                    script.Disable();
                }
            }
        }

        if (data.isNewContent)
        {
            // The new-content flag is cleared only when a trail ID exists. Blanking trailID as
            // well means the seen notification is sent once per model.
            if (!string.IsNullOrEmpty(data.trailID))
            {
                data.isNewContent = false;
                HighlightTrailService.SetHaveSeenNotification(data.trailID);
                data.trailID = string.Empty;
            }
        }
    }

    public void OnSendOnMission()
    {
		Debug.Log("Send on mission : " + shortCode);

        // Balance is checked before shuttles, so with too little currency the out-of-tokens popup
        // appears even when a shuttle is free.
        if (data.cost <= UserService.GetUser().GetBalance(data.currencyType))
        {
            if (UserService.GetUser().ShuttleCount > 0)
            {
				Debug.Log("Everything ok!");

                if (sendOnMissionCallback != null)
                {
                    // Tells the panel to lock all buy buttons before the request goes out, so no
                    // second row can be sent meanwhile.
                    sendOnMissionCallback(true);
                }

                CrewService.StartMission(Backend.Service.CrewService.GetMemberFromID(memberId), data, SendOnMissionCallback);
            }
            else
            {
				Debug.Log("Not enough shuttles!");
                // Passes this same method to the shuttle panel's Show as its callback.
                UIManager.instance.crewScreen.shuttlePanel.Show(OnSendOnMission);
            }
        }
        else
        {
			Debug.Log("Not enough cash!");
            PopupManager.Show(
                "ID_POPUP_OUT_OF_TOKENS_HEADER",
                "ID_POPUP_OUT_OF_TOKENS_MESSAGE", new PopupManager.PopupButtonData[] {
                    new PopupManager.PopupButtonData("ID_POPUP_GO_TO_STORE", OpenLootCrateStore),
					new PopupManager.PopupButtonData("ID_POPUP_OK")});
        }
    }

    public void OpenLootCrateStore()
    {
        UIEvents.InvokeGoToStoreEvent(Backend.Service.StoreService.BoughtItem.LootCrate);
    }

    /// <summary>
    /// Backend reply for StartMission. On success it raises the shuttle-sent event and, for
    /// missions of 900 seconds or more, shows the push-notification prompt. In every case it then
    /// tells the panel to unlock the buy buttons.
    /// </summary>
    private void SendOnMissionCallback(bool success)
    {
        if (success)
        {
            CrewEvents.InvokeShuttleSentAwayEvent();
            if(data.timeToComplete >= 900)
            {
                PushHelper.AskForMissionPushPopup();
            }
        }

        if (sendOnMissionCallback != null)
        {
            sendOnMissionCallback(false);
        }

        Debug.Log("Send crew on mission callback : " + success);
    }

    /// <summary>
    /// Maps the three known mission image IDs to rarity 1 to 3. Any other ID falls back to 1.
    /// </summary>
    public int GetLootCrateRarity(string imageName)
    {
        int rarity = 1;

        switch (imageName)
        {
            case "planetaryMission":
                rarity = 1;
                break;
            case "stellarMission":
                rarity = 2;
                break;
            case "galacticMission":
                rarity = 3;
                break;
        }

        return rarity;
    }

    public void SetBuyButtonDisabled(bool disabled)
    {
        // Hidden buttons are left alone, so trial, maxed and disabled rows are not switched back
        // on when a send finishes.
        if (buyButton.gameObject.activeSelf)
        {
            buyButton.disabled = disabled;
        }
    }

    public void OnShowInfo()
    {
        // The short code builds both the analytics screen name and the popup keys. For example,
        // short code X gives ID_POPUP_CREW_MISSION_X_HEADER and ID_POPUP_CREW_MISSION_X_INFO.
        AnalyticsManager.ScreenVisit("InfoPopup_CrewMission_" + shortCode);
        PopupManager.Show(
                "ID_POPUP_CREW_MISSION_" + shortCode + "_HEADER",
                "ID_POPUP_CREW_MISSION_" + shortCode + "_INFO",
                PopupManager.PopupTypes.Information,
                710);
    }
}
