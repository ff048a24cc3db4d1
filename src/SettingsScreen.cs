/*
 * Tabbed settings screen that owns the settings, codex, about, credits and test panels. Init
 * initializes every panel and routes tab changes to OnTabChanged; Show opens on the settings tab
 * with the codex, about and credits panels hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Backend.Service;
using Backend.Model;

public class SettingsScreen : ScreenBase
{
	#region Inspector
	[Header("Settings Screen")]
	public SettingsTabPanel	settingsPanel;
	public CodexPanel		codexPanel;
	public AboutTabPanel	aboutPanel;
	public CreditsPanel		creditsPanel;
	public SettingsTestPanel	testPanel;

	public TabHolder		tabHolder;
	#endregion

	public override void Init()
	{
		base.Init();

		settingsPanel.Init();
		codexPanel.Init();
		aboutPanel.Init();
		creditsPanel.Init();
		testPanel.Init();

		tabHolder.Init();
		tabHolder.selectionCallback = OnTabChanged;
	}

	public override void Show(bool instant = false)
	{
        base.Show(instant);

        settingsPanel.Show(false);
        codexPanel.Hide(false);
        aboutPanel.Hide(false);
		creditsPanel.Hide(false);

		tabHolder.SetSelected("settings", false);
	}

	public override void CleanUp()
	{
		base.CleanUp();

		settingsPanel.CleanUp();
        codexPanel.CleanUp();
        aboutPanel.CleanUp();
		creditsPanel.CleanUp();
	}

	private void OnTabChanged(string id)
	{
		// Only the panel whose id matches the selected tab is flagged as showing; an unknown id
		// clears all four.
		settingsPanel.showing = id == "settings";
        codexPanel.showing = id == "codex";
        aboutPanel.showing = id == "about";
		creditsPanel.showing = id == "credits";
	}

}
