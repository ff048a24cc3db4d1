/*
 * Shows a popup for a crew member who is away on a mission. SetData reads the member's active
 * mission, fills the header, description, image and skip cost label, and rebuilds a row of reward
 * widgets chosen by member type. Show holds the popup back while the crew model is still being
 * shown and opens it from a one-shot handler once that finishes, while Hide and ClearEvents drop
 * any pending handler. The skip cost follows the mission timer through TimerDataUpdated.
 * OnPayToSkip either pays that cost through the crew service or routes to the store and retries
 * after a hard currency purchase.
 */
using UnityEngine;
using UnityEngine.UI;
using Backend;
using static Backend.Services;
using Backend.Model;
using static Backend.Model.CareerModel;

public class AwayOnMissionPanel : ScreenBase
{
#region Inspector

    [Header("GameObjects")]
    public LocalizedText headerLabel;
    public LocalizedText descriptionLabel;
    public Image missionImage;
    public LocalizedTimer timer;
    public UIButtonBase claimButton;
    public LocalizedText claimButtonText;
    public Transform rewardsHolder;
    public CrewScreen crewScreen;

    [Header("Prefabs")]
    public GameObject lootRewardsPrefab;
    public GameObject trainerSkillLevelPrefab;
    public GameObject trainerPUCountPrefab;
    public GameObject boostRewardsPrefab;

#endregion

#region Members
    /// <summary>
    /// Member resolved by SetData; OnPayToSkip uses it to say which member's mission to skip.
    /// </summary>
    private CrewMemberType memberType;
    /// <summary>
    /// Reward widgets created by the latest SetData, kept so the next SetData can destroy them
    /// before building new ones.
    /// </summary>
    private GameObject[] currRewards;
    /// <summary>
    /// Hard currency price to skip the current mission timer, read in SetData and refreshed from
    /// the timer model on every timer update.
    /// </summary>
    private int cost;
#endregion

    private void OnDisable()
    {
        // Pairs with the subscription made in SetData, so a disabled popup no longer rewrites the
        // claim button text.
        timer.timerModel.timerUpdatedEvent -= TimerDataUpdated;
    }

    public override void Show(bool instant = false)
    {

        // While the crew model is still showing, opening is deferred: OnCrewModelShowing opens the
        // panel later and fires the tutorial event at that point.
        if (CrewMemberHolder.crewModelShowing)
        {
            CrewMemberHolder.crewModelShowingEvent += OnCrewModelShowing;
        }
        else
        {
            base.Show(instant);
            UIEvents.InvokeMenuTutorialEvent(UIEvents.MenuTutorialEventIdentifiers.AwayOnMissionPopupShowing);
        }

    }

    public override void Hide(bool instant = false)
    {
        // Removes a deferred open that may still be pending, so a popup hidden before the crew
        // model finished does not reappear.
        CrewMemberHolder.crewModelShowingEvent -= OnCrewModelShowing;
        base.Hide(instant);
    }

    public void ClearEvents()
    {
        CrewMemberHolder.crewModelShowingEvent -= OnCrewModelShowing;
    }

    private void OnCrewModelShowing(bool showing)
    {
        // Unsubscribes first so the handler acts only once, whatever value the event passes.
        CrewMemberHolder.crewModelShowingEvent -= OnCrewModelShowing;
        base.Show(false);
        UIEvents.InvokeMenuTutorialEvent(UIEvents.MenuTutorialEventIdentifiers.AwayOnMissionPopupShowing);
    }

    public void SetData(string memberID)
    {
        memberType = Backend.Service.CrewService.GetMemberFromID(memberID);
        var memberMissionData = CrewService.GetCrewMember(memberType).GetActiveMission();

        // Without an active mission nothing is filled in, so the panel keeps whatever it showed
        // before; the member's state is logged to help trace why.
        if (memberMissionData == null)
        {
            Debug.LogError("Trying to show away on mission popup for member " + memberType + " but mission data is null", this);
            CrewService.GetCrewMember(memberType).Log();
            return;
        }
        else
        {
            memberMissionData.Log(string.Empty);
        }

        //
        // Text
        headerLabel.key = memberMissionData.headerSID;
        descriptionLabel.key = memberMissionData.descriptionSID;

        //
        // Timer
        timer.gameObject.SetActive(true);
        // Timer IDs are the member ID with Mission appended, so a member ID of abc reads the timer
        // abcMission.
        timer.timerID = memberID + "Mission";
        timer.timerModel.timerUpdatedEvent += TimerDataUpdated;
        cost = timer.timerModel.costToSkip;

        claimButtonText.text = cost.ToString();

        string assetImageName = memberID.ToUpper();

        //
        // Set image
        //


        missionImage.sprite = IconData.GetSprite(IconData.UiIconCollections.Icons, memberMissionData.imageID);
        missionImage.SetNativeSize();

        //
        // Get rewards
        //

        // Clear out rewards
        ClearRewards();

        if (memberType == CrewMemberType.Loot)
        {
            // Loot missions show three crates whose second value counts down from rarity plus two.
            // A galacticMission image gives rarity 3, so the widgets get (1, 5), (2, 4) and (3,
            // 3).
            currRewards = new GameObject[3];
            for (int i = 0; i < 3; i++)
            {
                GameObject rewardGo = Instantiate(lootRewardsPrefab, rewardsHolder, false);
                LootRewardIcon lootRew = rewardGo.GetComponent<LootRewardIcon>();

                var lootCrateType = GetLootCrateRarity(memberMissionData.imageID);
                lootRew.SetData(i + 1, lootCrateType + (3 - i - 1));

                currRewards[i] = rewardGo;
            }
        }
        else if (memberType == CrewMemberType.Trainer)
        {
			var trainerMission = (TrainerMissionModel)memberMissionData;
            if (trainerMission.isGetMission == false)
            {
                // The skill bar shows the level the mission leads to, one above the current
                // mission level.
                var skillLevel = trainerMission.currentMissionLevel;
                //
                // Get skill level
                GameObject skillGo = Instantiate(trainerSkillLevelPrefab, rewardsHolder, false);
                SkillBar skillBar = skillGo.GetComponent<SkillBar>();
                skillBar.SetLevel(skillLevel + 1, true);

                currRewards = new GameObject[1];
                currRewards[0] = skillGo;
            }
            else
            {
                GameObject puGo = Instantiate(trainerPUCountPrefab, rewardsHolder, false);
                PickupRewardHolder reward = puGo.GetComponent<PickupRewardHolder>();

                int userAmount = 0;

                // The count comes from the user's own power-up inventory when it is loaded,
                // otherwise from the amount stored on the mission.
                if (UserService.User.powerUps != null)
                {
                    // The mission short code carries a _GET suffix that is stripped to get the
                    // power-up code, so A_GET becomes A before mapping.
                    string puType = trainerMission.shortCode.Replace("_GET", string.Empty);
                    Backend.Model.PowerUpModel.Powerups puModelIdx = PowerUpsModelMapper.ConvertPuShortCode(puType);

                    userAmount = UserService.User.powerUps.GetAmount(puModelIdx);
                }
                else
                {
                    userAmount = trainerMission.currentPowerUpAmount;
                }

                reward.SetData(userAmount);

                // Color it like in the bottom bar
                reward.valueLabel.color = new Color(1f, 216f / 255f, 1f / 255f, 1f);

                currRewards = new GameObject[1];
                currRewards[0] = puGo;
            }
        }
        else if (memberType == CrewMemberType.Boost)
        {
            // Boost missions use the int overload of BoostRewardIcon.SetData: types 1, 2 and 3 map
            // to Rare, Epic and Legendary, and levels run from rarity plus two down to rarity, so
            // a planetaryMission image gives levels 3, 2 and 1.
            currRewards = new GameObject[3];
            for (int i = 0; i < 3; i++)
            {
                GameObject rewardGo = Instantiate(boostRewardsPrefab, rewardsHolder, false);
                BoostRewardIcon boostRew = rewardGo.GetComponent<BoostRewardIcon>();

                var boostCrateType = GetLootCrateRarity(memberMissionData.imageID);
                boostRew.SetData(i + 1, boostCrateType + (3 - i - 1));

                currRewards[i] = boostRew.gameObject;
            }
        }
    }

    private void TimerDataUpdated()
    {
        // State of data could have changed. Reset state
        cost = timer.timerModel.costToSkip;
        claimButtonText.text = cost.ToString();
    }

    private void ClearRewards()
    {
        // Nothing to remove on the first call or when no reward was built for the member type.
        if (currRewards == null || currRewards.Length == 0)
        {
            return;
        }

        int count = currRewards.Length;
        for (int i = 0; i < count; i++)
        {
            Destroy(currRewards[i]);
        }
    }

    /// <summary>
    /// Pay to skip button clicked
    /// </summary>
    public void OnPayToSkip()
    {
        // The skip cost is checked against the hard currency balance; the claim button stays
        // disabled until the crew service calls back.
        long currency = UserService.GetUser().GetBalance(Currency.Hard);

        if (cost <= currency)
        {
            claimButton.disabled = true;
            CrewService.PayToSkipMission(memberType, cost, PayToSkipCallback);
        }
        else
        {
            // Not enough balance, open store
            UIEvents.InvokeGoToStoreEvent(Backend.Service.StoreService.BoughtItem.HardCurrency, delegate (Backend.Service.StoreService.BoughtItem boughtItem) {
                // After buying hard currency the method runs again and rechecks the balance, so a
                // purchase that is still too small leads back to the store.
                if (boughtItem == Backend.Service.StoreService.BoughtItem.HardCurrency)
                {
                    OnPayToSkip();
                }
            });
        }
    }

    private void PayToSkipCallback(bool success, CrewMemberType memberName, string message)
    {
        // Re-enables the button whether or not the skip succeeded; the success flag and message
        // are not used here.
        claimButton.disabled = false;
    }


    /// <summary>
    /// Maps a mission image ID to a rarity of 1 to 3; any unlisted name counts as 1.
    /// </summary>
    public int GetLootCrateRarity(string imageName)
    {
        switch (imageName)
        {
            case "planetaryMission":
                return 1;
            case "stellarMission":
                return 2;
            case "galacticMission":
                return 3;
        }

        return 1;

    }
}
