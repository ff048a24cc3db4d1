/*
 * Fills the daily-letters screen from MissionService.DailyLettersModel. On Show it toggles the
 * lock overlay by comparing the user's level with the unlock level, sets the tutorial flag once
 * unlocked, paints the letters and the loot-crate reward, and subscribes to the model's update
 * event; Hide unsubscribes. Later update events refresh only the letters, not the reward.
 */
using UnityEngine;
using UnityEngine.UI;

using Backend.Model;
using static Backend.Services;

public class DailyLettersHolder : ScreenBase
{
	[Header("Daily Letters Holder")]
	public Image[] letters;
	public LocalizedTimer timer;
	public LocalizedText timerDescription;
	public GameObject lockedHolder;
	public Text unlockLevelLabel;

	[Header("Reward")]
	public Image lootCrateIcon;
	public Image shine;
	public CanvasGroup rewardCnvsGrp;
	public GameObject completeIcon;

	public override void Show (bool instant = false)
	{
		base.Show (instant);

		UserModel user = UserService.User;
		lockedHolder.SetActive(user.stats.level < Backend.Services.UserService.User.tutorialModel.dailyLettersUnlockLevel);
		unlockLevelLabel.text = Backend.Services.UserService.User.tutorialModel.dailyLettersUnlockLevel.ToString();
		if(!user.tutorialModel.dailyLettersTutorialViewed_v2 && user.stats.level >= Backend.Services.UserService.User.tutorialModel.dailyLettersUnlockLevel)
		{
			user.tutorialModel.SetFlag("dailyLettersTutorialViewed_v2", true);
		}

		UpdateLetters();
		UpdateReward();

		timer.timerID = "dailyLetterTimer";

		MissionService.DailyLettersModel.dailyLettersUpdatedEvent += OnDailyLettersUpdatedEvent;
	}

	public override void Hide (bool instant = false)
	{
		base.Hide (instant);

		MissionService.DailyLettersModel.dailyLettersUpdatedEvent -= OnDailyLettersUpdatedEvent;
	}

	private void OnDailyLettersUpdatedEvent()
	{
		UpdateLetters();
	}

	private void UpdateLetters()
	{
		// currentLetter is the number of lit letters, and a completed model lights all of them.
		// Example: with 5 images and currentLetter 2, indexes 0 and 1 are white and 2 to 4 stay at
		// 0.2 alpha.
		int numFilled = MissionService.DailyLettersModel.currentLetter;
		int count = letters.Length;
		if(MissionService.DailyLettersModel.completed)
		{
			numFilled = count;
		}
		for(int i =0; i < count; i++)
		{
			if(i < numFilled)
			{
				letters[i].color = Color.white;
			}
			else
			{
				letters[i].color = ColorUtil.GetWhite(0.2f);
			}
		}

		if(MissionService.DailyLettersModel.completed)
		{
			timerDescription.key = "ID_EM_DAILY_LETTERS_NEXT_TIME";
		}
		else
		{
			timerDescription.key = "ID_EM_DAILY_LETTERS_TIME_REMAINING";
		}
	}

	private void UpdateReward()
	{
		LootCrateModel.Rarity rarity = MissionService.DailyLettersModel.lootCrateRarity;
		// Both keys are built from the rarity name: lower-cased for the color key and unchanged
		// for the sprite key, so matching entries must exist under those exact spellings.
		shine.color = ColorSettings.GetColorForKey("rarity_" + rarity.ToString().ToLower() + "_color");
		lootCrateIcon.sprite = IconData.GetSprite(IconData.UiIconCollections.Icons, "LootCrate_" + rarity.ToString() + "_BIG");

		if(MissionService.DailyLettersModel.completed)
		{
			rewardCnvsGrp.alpha = 0.4f;
			completeIcon.SetActive(true);
		}
		else
		{
			rewardCnvsGrp.alpha = 1.0f;
			completeIcon.SetActive(false);
		}
	}
}
