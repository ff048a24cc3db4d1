/*
 * Hosts the achievements and daily bonus tabs inside the profile panel. Init wires the tab
 * callback and subscribes to achievement loading so the tab badges refresh. Show reselects the tab
 * stored in subPageId, and Hide resets it to "achievements", so a page chosen from outside lasts
 * for one showing only. Switching tabs hides both panels, shows the chosen one, and recomputes the
 * new-content badges on these tabs and on the parent panel.
 */
using Backend.Model;
using static Backend.Services;
using GameSparks.Api.Messages;
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;
using Backend;
using UnityEngine.UI;

public class MissionsHolder : ScreenBase
{
	[Header("Missions Holder")]
	public ProfilePanel profilePanel;
	public AchievementsPanel achievementsPanel;
	public DailyBonusPanel dailyBonusPanel;
	public TabHolder tabHolder;

	/// <summary>
	/// Set from outside before Show, as ProfilePanel does with "dailybonus".
	/// </summary>
	[HideInInspector] public string subPageId = "achievements";

	public override void Init()
	{
		base.Init();
		Hide();

		achievementsPanel.Init();
		tabHolder.Init();
		tabHolder.selectionCallback = OnTabChanged;

		Backend.Service.AchievementsService.achievementsLoadedEvent += RefreshButtonHaveNewContent;
	}

	public void OnCleanup()
	{
		Backend.Service.AchievementsService.achievementsLoadedEvent -= RefreshButtonHaveNewContent;
	}

	public override void Hide(bool instant = false)
	{
		base.Hide();
		tabHolder.CleanUp();
		subPageId = "achievements";
	}

	public override void Show(bool instant = false)
	{
		base.Show();
		Debug.Log("Achievements show : " + subPageId);
		tabHolder.gameObject.SetActive(true);
		tabHolder.SetSelected(subPageId, true);

		profilePanel.header.key = "ID_MISSIONS_ACHIEVEMENTS_HEADER";
	}

	void OnTabChanged(string screen)
	{
		achievementsPanel.Hide();
		dailyBonusPanel.Hide();

		switch (screen)
		{
			case "dailybonus":
				dailyBonusPanel.Show();
				break;
			// Any id other than "dailybonus" falls back to achievements.
			default:
				achievementsPanel.Show();
				break;
		}

		RefreshButtonHaveNewContent();
	}

	void RefreshButtonHaveNewContent()
	{
		// True when at least one daily mission is flagged as new.
		bool haveNewChallenges = DailyMissionsService.dailyMissions.FindAll(oFind => oFind.newContent == true).Count > 0;

		tabHolder.SetHaveNewContent("dailychallenges", haveNewChallenges);
		tabHolder.SetHaveNewContent("achievements", Backend.Services.AchievementsService.haveNewContent);
		profilePanel.UpdateHighlights();
	}

}
