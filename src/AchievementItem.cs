using UnityEngine;
using UnityEngine.UI;
using Backend.Model;

/// <summary>
/// One row of the achievements list or the daily challenges list: name, description, progress,
/// currency rewards and a claim button. The claim button is live only for a completed, unclaimed
/// entry; a claimed entry shows the claimed marker instead. After a successful claim the service
/// reloads its list and the panel redraws the rows.
/// </summary>
public class AchievementItem : MonoBehaviour
{
    public LocalizedText nameLabel;
    public LocalizedText descriptionLabel;
    public Text progressLabel;
    public Image progressFill;

    [Header("Rewards")]
    public CurrencyRewardItem hardCurrencyReward;
    public CurrencyRewardItem softCurrencyReward;
    public CurrencyRewardItem experienceReward;

    [Header("Claim")]
    public UIButtonBase claimButton;
    public GameObject claimedMarker;
    public GameObject newContentIcon;

    private Achievement achievement;
    private DailyMission dailyMission;
    private bool claiming;

    public void SetData(Achievement data)
    {
        achievement = data;
        dailyMission = null;
        claiming = false;

        // Achievements without a name fall back to the base code, which is also a loc key form.
        SetTexts(string.IsNullOrEmpty(data.name) ? data.shortCodeBase : data.name, data.description);
        SetProgress(data.progressCurrent, data.progressMax, data.progressPercentage);
        SetRewards(data.rewardHC, data.rewardSC, data.rewardXP);
        SetClaimState(data.completed, data.claimed, data.newContent);
    }

    public void SetData(DailyMission data)
    {
        dailyMission = data;
        achievement = null;
        claiming = false;

        SetTexts(string.IsNullOrEmpty(data.name) ? data.shortCodeBase : data.name, data.description);
        SetProgress(data.progressCurrent, data.progressMax, data.progressPercentage);
        SetRewards(data.rewardHC, data.rewardSC, null);
        SetClaimState(data.completed, data.claimed, data.newContent);
    }

    /// <summary>
    /// Wired to the claim button. Sends the claim once; the button stays disabled while the claim
    /// runs and is enabled again only if it fails.
    /// </summary>
    public void OnClaim()
    {
        if (claiming)
        {
            return;
        }

        if (achievement != null && achievement.completed && !achievement.claimed)
        {
            Achievement claimed = achievement;
            StartClaim();
            Backend.Services.AchievementsService.ClaimAchievement(claimed.shortCode, (success, response) =>
            {
                OnClaimAnswered(success, claimed == achievement);
            });
        }
        else if (dailyMission != null && dailyMission.completed && !dailyMission.claimed)
        {
            DailyMission claimed = dailyMission;
            StartClaim();
            Backend.Services.DailyMissionsService.ClaimDailyMission(claimed.shortCode, (success, response) =>
            {
                OnClaimAnswered(success, claimed == dailyMission);
            });
        }
    }

    void StartClaim()
    {
        claiming = true;
        claimButton.disabled = true;
        newContentIcon.SetActive(false);
    }

    /// <summary>
    /// The row may have been given other data while the claim ran (the lists recycle rows), in
    /// which case it is left as that data set it.
    /// </summary>
    void OnClaimAnswered(bool success, bool sameData)
    {
        if (this == null || !sameData)
        {
            return;
        }

        claiming = false;
        if (!success)
        {
            claimButton.disabled = false;
        }
    }

    void SetTexts(string nameKey, string descriptionKey)
    {
        nameLabel.key = nameKey;
        descriptionLabel.key = string.IsNullOrEmpty(descriptionKey) ? Localization.EMPTY_KEY : descriptionKey;
    }

    void SetProgress(int current, int max, float ratio)
    {
        // A max of zero gives a NaN or infinite ratio in the models; the bar then reads as full.
        if (float.IsNaN(ratio) || float.IsInfinity(ratio))
        {
            ratio = 1f;
        }

        progressLabel.text = Mathf.Min(current, max) + "/" + max;
        progressFill.fillAmount = Mathf.Clamp01(ratio);
    }

    /// <summary>
    /// A reward that is not given hides its item (CurrencyRewardItem hides on -1).
    /// </summary>
    void SetRewards(int? hardCurrency, int? softCurrency, int? experience)
    {
        hardCurrencyReward.SetData(hardCurrency.HasValue ? hardCurrency.Value : -1, Backend.Currency.Hard);
        softCurrencyReward.SetData(softCurrency.HasValue ? softCurrency.Value : -1, Backend.Currency.Soft);
        experienceReward.SetData(experience.HasValue ? experience.Value : -1, Backend.Currency.Experience);
    }

    void SetClaimState(bool completed, bool claimed, bool newContent)
    {
        claimButton.gameObject.SetActive(!claimed);
        claimButton.disabled = !completed || claimed;
        claimedMarker.SetActive(claimed);
        newContentIcon.SetActive(newContent && completed && !claimed);
    }
}
