/*
 * Runs the post-race result screen. SetData hands the result data to the score, credits and reward
 * drawers, and it must come before Show, which reads that data. Show resets per-visit state,
 * checks career progress for a beaten boss or a broken boss streak, and opens the score drawer.
 * When the reward drawer finishes, or a level-up is dismissed, a chain runs: boss reward page or
 * streak-failed popup, then unlock messages, then further level-ups, and finally the continue and
 * double-reward buttons. Top-bar currency events are switched off around reward animations and the
 * store.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using Backend.Service;
using Backend.Model;
using UnityEngine.Events;
using GameSparks.Core;

public class ScoreResultSubScreen : ScreenBase
{
	[Header("Drawers")]
	public ResultScreenScoreResultDrawer			scoreDrawer;
	public ResultScreenCreditsDrawer				creditsDrawer;
	public ResultScreenRewardDrawer					rewardDrawer;

	public RectTransform							contentSizeFitter;
	public ScrollRect								scrollRect;

	public GameObject								tapButton;
	public GameObject								continueButton;

	public UIButtonBase								doubleRewardButton;

	// Private 
	ScoreManager.ResultScoreData					data;

	RectTransform									scrollRectTR;

	/// <summary>
	/// Set only when a streak resume succeeds, and cleared on each Show.
	/// </summary>
	[HideInInspector]
	public bool										restartLevel		= false;

	string											rewardSC;
	Backend.Service.CareerService.Tier				nextTier;

	string											arenaSC;
	/// <summary>
	/// Stays -1 until the level bar reports a dismissed level-up. It then indexes data.xpData to
	/// choose the unlock level.
	/// </summary>
	int												xpDataIdx			= -1;

	bool											streakFailed;
	string											levelSC;

	public override void Init()
	{
		base.Init();
		scoreDrawer.Init();
		creditsDrawer.Init();
		rewardDrawer.Init();
	}

	public override void CleanUp()
	{
		base.CleanUp();
		scoreDrawer.CleanUp();
		creditsDrawer.CleanUp();
		rewardDrawer.CleanUp();
	}

	public override void Show(bool instant = false)
	{
		if (scrollRectTR == null)
		{
			scrollRectTR	= scrollRect.GetComponent<RectTransform>();
		}

		// The screen is reused, so the boss and streak state from the last visit is cleared here.
		levelSC			= string.Empty;
		restartLevel	= false;
		streakFailed	= false;
		UIManager.topScreenShowing	= true;

		// The level bar gets XP data and the dismissal callback only when progress was saved.
		if (data.playerProgressSaved)
		{
			LevelBarOverlay.instance.SetXpData(data.xpData);
			LevelBarOverlay.instance.levelUpDismissedCallback = LevelUpDismissed;
		}
		arenaSC			= string.Empty;
		rewardSC		= string.Empty;
		nextTier		= Backend.Service.CareerService.Tier.None;
		if (!UIManager.isTestMode && data.bossMode)
		{
			int arenaIdx		= Backend.Services.CareerService.CurrentArenaIndex;
			int tierIdx			= Backend.Services.CareerService.CurrentTierIndex;
			int levelIdx		= Backend.Services.CareerService.CurrentLevelIndex;

			CareerModel.Level level									= Backend.Services.CareerService.GetLevelByIndex(arenaIdx, levelIdx);
        	CareerProgressionModel.Level levelProgression			= Backend.Services.CareerService.GetLevelProgression(level.arenaId, level.tierId, level.id);

            // The boss counts as beaten when the current streak equals the required streak. For
            // tier index 2 the tier at index 3 becomes nextTier; at index 3 or above nextTier
            // stays None.
            if (level.type == CareerModel.Level.Type.Boss && levelProgression.currentStreak == level.streak)
            {
				arenaSC		= level.arenaId;
				rewardSC	= level.reward;

				int nextTierIdx		= Backend.Services.CareerService.GetTierIndexById(arenaIdx, level.tierId);
				if (nextTierIdx < 3)
				{
					nextTier	= Backend.Service.CareerService.GetTier( Backend.Services.CareerService.GetTierByIndex(arenaIdx, nextTierIdx + 1).id );
				}
            }
			else if (level.type == CareerModel.Level.Type.Boss && !string.IsNullOrEmpty( levelProgression.timerId ))
			{
				levelSC					= levelProgression.currentLevelId;
				streakFailed			= true;
			}
		}

		base.Show(instant);

		// Scrolling stays locked at the top until OnContentSizeUpdated finds the content taller
		// than the view.
		scrollRect.verticalNormalizedPosition	= 1f;
		scrollRect.vertical						= false;

		continueButton.SetActive(false);
		tapButton.SetActive(true);

		scoreDrawer.Show();
		creditsDrawer.Hide();
		rewardDrawer.Hide();
	}

	public override void Hide(bool instant = false)
	{
		base.Hide(instant);

		scoreDrawer.Hide();
		creditsDrawer.Hide();
		rewardDrawer.Hide();
	}

	public void SetData(ScoreManager.ResultScoreData data)
	{
		this.data	= data;

		scoreDrawer.SetData(this.data);
		creditsDrawer.SetData(data.positionCoinsRecieved);
		rewardDrawer.SetData(this.data.scRecieved, this.data.fameRecieved, this.data.playerProgressSaved, AllShown);
	}

	/// <summary>
	/// Called by the reward drawer once every row is shown. After a level-up, HandleBossActions
	/// waits for LevelUpDismissed instead.
	/// </summary>
	void AllShown()
	{
		tapButton.SetActive(false);
		scoreDrawer.ShowExpandButton();
		creditsDrawer.ShowExpandButton();
		rewardDrawer.ShowExpandButton();

		Debug.Log("Result screen DONE :: data.levelUp : " + data.levelUp);
		if (!data.levelUp)
		{
			HandleBossActions();
		}
	}

	public void OnSkip()
	{
		Debug.Log("On Skip");
		scoreDrawer.Skip();
	}

	void LevelUpDismissed(int xpDataIdx)
	{
		this.xpDataIdx	= xpDataIdx;
		Debug.Log("LevelUpDismissed " + this.xpDataIdx);
		HandleBossActions();
	}

	/// <summary>
	/// Priority is boss reward, then the streak-failed popup, then unlock messages. Test mode goes
	/// straight to MessagesShown.
	/// </summary>
	void HandleBossActions()
	{
		if (UIManager.isTestMode)
		{
			MessagesShown();
		}
		else
		{
			if (!string.IsNullOrEmpty(rewardSC))
			{
				ShowBossRewardPage();
			}
			else if (streakFailed)
			{
				ShowStreakFailedPopup();
			}
			else
				ShowUnlockMessages(xpDataIdx);
		}
	}

	void ShowBossRewardPage()
	{
		if (UIManager.isTestMode)	return;

		if (!string.IsNullOrEmpty(rewardSC))
		{
			Backend.Model.Inventory.InventoryItem	item	= Backend.Services.StoreService.GetInventoryItem(rewardSC);
			Backend.Model.LootCrateItemModel lootItem		= new Backend.Model.LootCrateItemModel(item, 1);

			// The handler unsubscribes itself once the reward screens are closed.
			UIEvents.engramCollected						+= OnBossRewardScreenClosed;
			UIEvents.InvokeShowLootItemEvent(lootItem, false, Localization.GetLocalizedString("ID_CHAMPION_REWARD_HEADER"), nextTier, Localization.GetLocalizedString("ID_" + arenaSC + "_NAME"), false);
        }
        else
        {
			ShowUnlockMessages(xpDataIdx);
		}

	}

	/// <summary>
	/// The handler stays subscribed while further reward screens follow, and continues the chain
	/// only after the last one.
	/// </summary>
	void OnBossRewardScreenClosed( LootCrateItemModel item, bool haveNextScreen = false )
	{
		if (!haveNextScreen)
		{
			UIEvents.engramCollected						-= OnBossRewardScreenClosed;
			ShowUnlockMessages(xpDataIdx);
		}
	}

	/// <summary>
	/// The popup shows the attempt about to be made, so a current streak of 2 toward 5 shows 3 of
	/// 5.
	/// </summary>
	void ShowStreakFailedPopup()
	{
		int arenaIdx		= Backend.Services.CareerService.CurrentArenaIndex;
		int tierIdx			= Backend.Services.CareerService.CurrentTierIndex;
		int levelIdx		= Backend.Services.CareerService.CurrentLevelIndex;

		CareerModel.Level level									= Backend.Services.CareerService.GetLevelByIndex(arenaIdx, levelIdx);
       	CareerProgressionModel.Level levelProgression			= Backend.Services.CareerService.GetLevelProgression(level.arenaId, level.tierId, level.id);

		PopupManager.ShowStreakFailedPopup("ID_" + level.id.ToUpper() + "_NAME", levelProgression.currentStreak + 1, level.streak, levelProgression.resumeCost, OnStreakWatchedAd, OnStreakPayToPlay,  OnStreakIgnore);
	}

	void OnStreakWatchedAd(bool success)
	{
		Debug.Log("Streak Watched ad successfully : " + success);
		if (success)
			ResumeStreak(true);
		else
			ShowUnlockMessages(xpDataIdx);
	}

	void OnStreakPayToPlay()
	{
		int arenaIdx		= Backend.Services.CareerService.CurrentArenaIndex;
		int tierIdx			= Backend.Services.CareerService.CurrentTierIndex;
		int levelIdx		= Backend.Services.CareerService.CurrentLevelIndex;

		CareerModel.Level level									= Backend.Services.CareerService.GetLevelByIndex(arenaIdx, levelIdx);
       	CareerProgressionModel.Level levelProgression			= Backend.Services.CareerService.GetLevelProgression(level.arenaId, level.tierId, level.id);

		

		// When gems fall short, the store opens with two listeners that remove each other. A gem
		// change retries the payment, and closing the store returns to the popup.
		if (Backend.Services.UserService.GetUser().GetBalance( Backend.Currency.Hard ) < levelProgression.resumeCost)
		{
			Backend.Services.UserService.userGemsChangedEvent	+= OnUserGemsChangedEvent;
			UIEvents.closeStoreEvent							+= OnCloseStoreEvent;
			// Currency events are enabled while the store is open, so purchases appear in the top
			// bar.
			UIManager.instance.topBarScreen.disableCurrencyEvents	= false;
			UIEvents.InvokeGoToStoreEvent( Backend.Service.StoreService.BoughtItem.HardCurrency, ( Backend.Service.StoreService.BoughtItem  boughtItem ) => 
			{
				UIEvents.closeStoreEvent			-= OnCloseStoreEvent;
				UIManager.instance.shopPanel.OnClose();
				// A completed purchase reopens the popup; without one, the gem listener stays
				// subscribed.
				if (boughtItem != Backend.Service.StoreService.BoughtItem.None)
				{
					Backend.Services.UserService.userGemsChangedEvent	-= OnUserGemsChangedEvent;
					ShowStreakFailedPopup();
				}
			}, true );
		}
		else
		{
			ResumeStreak(false);
		}
	}

	void OnUserGemsChangedEvent( long debit, long credit, long balance )
	{
		// Any gem change re-runs OnStreakPayToPlay, which resumes if the balance now covers the
		// cost or reopens the store.
		Backend.Services.UserService.userGemsChangedEvent		-= OnUserGemsChangedEvent;
		UIEvents.closeStoreEvent 								-= OnCloseStoreEvent;

		if (UIManager.instance.shopPanel.showing)
			UIManager.instance.shopPanel.OnClose();

		UIManager.instance.topBarScreen.disableCurrencyEvents	= true;
		OnStreakPayToPlay();

	}

	void OnCloseStoreEvent()
	{
		Backend.Services.UserService.userGemsChangedEvent		-= OnUserGemsChangedEvent;
		UIEvents.closeStoreEvent 								-= OnCloseStoreEvent;
		UIManager.instance.topBarScreen.disableCurrencyEvents	= true;
		ShowStreakFailedPopup();
	}

	void ResumeStreak(bool wasAd)
	{
		int arenaIdx		= Backend.Services.CareerService.CurrentArenaIndex;
		int tierIdx			= Backend.Services.CareerService.CurrentTierIndex;
		int levelIdx		= Backend.Services.CareerService.CurrentLevelIndex;

		CareerModel.Level level									= Backend.Services.CareerService.GetLevelByIndex(arenaIdx, levelIdx);
       	CareerProgressionModel.Level levelProgression			= Backend.Services.CareerService.GetLevelProgression(level.arenaId, level.tierId, level.id);

       	// The ad path zeroes resumeCost before the backend call. ResumeStreakResponse deducts the
       	// resumeCost it reads back from the same service.
       	if (wasAd)
       	{
       		levelProgression.resumeCost			= 0;
       	}

       	Backend.Services.CareerService.ResumeBoss( level.arenaId, level.tierId, level.id, wasAd, ResumeStreakResponse );
	}

	void ResumeStreakResponse( bool success )
	{
		int arenaIdx		= Backend.Services.CareerService.CurrentArenaIndex;
		int tierIdx			= Backend.Services.CareerService.CurrentTierIndex;
		int levelIdx		= Backend.Services.CareerService.CurrentLevelIndex;

		CareerModel.Level level									= Backend.Services.CareerService.GetLevelByIndex(arenaIdx, levelIdx);
       	CareerProgressionModel.Level levelProgression			= Backend.Services.CareerService.GetLevelProgression(level.arenaId, level.tierId, level.id);

       	// On success the level is flagged for restart and the cost is taken from the overlay and
       	// the local balance. Unlock messages follow either way.
       	if (success)
       	{
       		restartLevel			= true;
			UIManager.instance.topBarScreen.currencyOverlay.AddHardCurrency(-levelProgression.resumeCost, 0f);
			Backend.Services.UserService.User.DecreaseCurrency( Backend.Currency.Hard, levelProgression.resumeCost );
       	}

		ShowUnlockMessages(xpDataIdx);
	}

	void OnStreakIgnore()
	{
		Debug.Log("Streak Ignore");
		Backend.Services.PushHelper.AskForChampionPushPopup(PushPopupCallback);
	}

	void PushPopupCallback()
	{
		ShowUnlockMessages(xpDataIdx);
	}

	void ShowUnlockMessages(int xpDataIdx = -1)
	{
		Backend.Service.MessageService messageService        = Backend.Services.MessageService;

		int unlockLevel	= -1;

		// With xpDataIdx 0 and data.xpData[0].level of 7, messages for level 7 are queued.
		// Otherwise -1 asks for messages with no level.
		if (xpDataIdx > -1)
		{
			unlockLevel	= data.xpData[xpDataIdx].level;
		}

		if (messageService.HaveUnlockMessages( unlockLevel ))
		{
			// If the queue cannot start, the chain still moves on through MessagesShown.
			if(!messageService.StartUnlockMessageQueue (unlockLevel, AllUnlockMessagesDismissed ))
			{
				Debug.Log("Have no Unlock Messages to show " + unlockLevel);
				MessagesShown();
			}
			else
				Debug.Log("Have Unlock Messages to show " + unlockLevel);
		}
		else
		{
			Debug.Log("Have no Unlock Messages to show " + unlockLevel);
			MessagesShown();
		}
	}

	void AllUnlockMessagesDismissed()
	{
		Debug.Log("All Messages Shown");
		MessagesShown();
	}

	void MessagesShown()
	{
		Debug.Log("All Messages Shown :: Continue tally or show continue button");
		// Further level-ups are tallied first, and their dismissal can lead back into
		// LevelUpDismissed.
		if (LevelBarOverlay.instance.HaveAdditionalLevelUps)
		{
			LevelBarOverlay.instance.TallyXP( 0f );
		}
		else
		{
			// Messages with no unlock level are shown before the continue button appears.
			bool haveUnReadMessages							= Backend.Services.MessageService.HaveUnlockMessages(-1);
			Debug.Log("Have unread messages with no Unlock level property ? : " + haveUnReadMessages);
			if (haveUnReadMessages)
			{
				ShowUnlockMessages(-1);
			}
			else
			{
				continueButton.SetActive(true);
				// Currency events are switched back on once the whole chain has finished.
				UIManager.instance.topBarScreen.disableCurrencyEvents	= false;
				rewardDrawer.ShowDoubleUpButton();
			}
		}
	}

	public void OnContentSizeUpdated()
	{
		// Content 812.4 high rounds to 812, which is above an 800 view, so scrolling turns on.
		scrollRect.vertical	= Mathf.Round( contentSizeFitter.rect.height ) > scrollRectTR.rect.height;
	}

	public void OnWatchAd()
	{
		// Currency events stay off until the coin animation ends (or the ad or reward fails), so
		// the top bar is not updated twice.
		UIManager.instance.topBarScreen.disableCurrencyEvents	= true;

		AdManager.ShowVideo("doubleResultScoreVideo", AdWatched );
		doubleRewardButton.gameObject.SetActive(false);
	}

	/// <summary>
	/// Only a finished ad asks the backend for the doubled reward. Skipped or failed ads switch
	/// currency events back on at once.
	/// </summary>
	void AdWatched( AdManager.AdResult result )
	{
		switch (result)
        {
			case AdManager.AdResult.Finished :
			{
				Debug.Log("ad watched successfully");
				ServiceHelper.SendEventData("DOUBLE_RACE_REWARDS", (bool success, GameSparks.Api.Responses.LogEventResponse response) =>
				{
					GameSparks.Core.GSData scriptData	= response.ScriptData;
					if (success)
					{
						int doubleSCReward				= scriptData.GetInt("doubleCoinReward").Value;
						int latestSCReward				= scriptData.GetInt("latestCoinReward").Value;
						int newSCBalance				= scriptData.GetInt("newBalance").Value;

						// The top bar and the reward drawer both add latestCoinReward.
						// ScAnimComplete runs when the drawer's animation ends.
						UIManager.instance.topBarScreen.currencyOverlay.AddSoftCurrency(latestSCReward, 0f);
						rewardDrawer.AddSoftCurrencyAnimated(latestSCReward, ScAnimComplete);
						// Updated XP entries replace the level bar's data, and their presence is
						// passed on with the fame reward.
						bool haveXP						= scriptData.ContainsKey("XpData");
						if (haveXP)
						{
							List<ScoreManager.ResultScoreData.XpData> xpData	= new List<ScoreManager.ResultScoreData.XpData>();
							List<GSData> tmpData	= scriptData.GetGSDataList("XpData");
							int len					= tmpData.Count;
							for(int i = 0; i < len; i++)
							{
								ScoreManager.ResultScoreData.XpData tmpXpData	= new ScoreManager.ResultScoreData.XpData(tmpData[i]);
								xpData.Add(tmpXpData);
							}
							UIManager.instance.topBarScreen.levelbarOverlay.SetXpData(xpData);
						}
						if (scriptData.ContainsKey("latestFameReward"))
						{
							rewardDrawer.AddFameAnimated(scriptData.GetInt("latestFameReward").Value, haveXP);
						}
					}
					else
					{
						// A failed backend call ends the wait so the top bar updates again.
						ScAnimComplete();
					}
				} );

				break;
			}
			case AdManager.AdResult.Skipped :
			{
				ScAnimComplete();
				break;
			}
			case AdManager.AdResult.Failed :
			{
				ScAnimComplete();
				break;
			}
		}
	}

	void ScAnimComplete()
	{
		UIManager.instance.topBarScreen.disableCurrencyEvents	= false;
	}
}
