/*
 * Plays a list of dialog lines one at a time. Each line is shown through DialogueManager with
 * OnDialogDismissed as its callback, so dismissing a line moves on to the next. While it runs, the
 * game state is set to Paused or Cutscene and player actions can be switched off; OnTriggerEnd
 * restores both from the values saved at the start. Each line can also fire its own child events
 * when shown.
 */
using System;
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;

public class DialogScriptingEvent : ScriptingEvent
{
	[Serializable]
	public class DialogScriptingEntry
	{
		public ScriptingEvent[] childEvents;
		public CrewMemberType character;
		public string SID = null;
		public int SIDCategory = 0;
		public int SIDIndex = 0;
		public string translatedSID = string.Empty;
	}

	public DialogScriptingEntry[] dialog = null;

	[Tooltip("If enabled only one dialog box will be shown at a time")]
	public bool singleDialogMode = true;
	[Tooltip("If enabled the game will be paused while the dialog is showing")]
	public bool pauseOnDialog = false;
	[Tooltip("If enabled the players input will be disabled while the dialog is showing")]
	public bool disableInput = true;

	private int currentDialog = 0;
	private MIMCharacterBase.Actions previousActions = MIMCharacterBase.Actions.None;
	private GameManager.State previousState;

	public override void OnTrigger()
	{
		isActive = true;
		runningTime = 1f;
		StopAllCoroutines();

		// Until the UI is ready the whole trigger is retried every second, and nothing is shown in
		// the meantime.
		if (!UIManager.isReady)
		{
			Debug.Log("UI isn't ready, retrying " + name + " in 1 second...");

			Trigger(1f);
			return;
		}

		if (dialog == null || dialog.Length == 0)
		{
			Debug.LogWarning("DialogScriptingEvent " + name + " has no text to show");
			End();
			return;
		}

		if (disableInput)
		{
			// Saved before clearing so that OnTriggerEnd can give back exactly the actions that
			// were enabled.
			previousActions = GameManager.Player.EnabledActions;
			GameManager.Player.EnabledActions = MIMCharacterBase.Actions.None;
		}

		currentDialog = 0;
		TriggerNextDialog();
		AudioManager.PlaySFXClip(triggerClip);
	}

	public void TriggerNextDialog()
	{
		// Saves the state only on the first entry, so previousState holds the state from before the
		// dialog; otherwise the state becomes Cutscene.
		if (pauseOnDialog)
		{
			if (currentDialog == 0)
				previousState = GameManager.GameState;
			GameManager.GameState = GameManager.State.Paused;
		}
		else
			GameManager.GameState = GameManager.State.Cutscene;
			
		if (singleDialogMode)
			DialogueManager.ClearDialogue();

		Debug.Log("DialogScriptingEvent: " + name + " was triggered with text \"" + Localization.GetLocalizedString(dialog[currentDialog].SID) + "\" (SID: " + dialog[currentDialog].SID + ")");
		DialogueManager.ShowDialogue(dialog[currentDialog].character, Localization.GetLocalizedString(dialog[currentDialog].SID), OnDialogDismissed, false, true, false);
		TriggerEvents(dialog[currentDialog].childEvents);

		currentDialog++;
	}

	public void OnDialogDismissed()
	{
		if (currentDialog < dialog.Length)
		{
			TriggerNextDialog();
		}
		else
		{
			DialogueManager.ClearDialogue();
			End();
		}
	}

	public override void OnTriggerEnd()
	{
		if (pauseOnDialog)
			GameManager.GameState = previousState;
		else if (GameManager.GameState == GameManager.State.Cutscene)
			GameManager.GameState = GameManager.State.Playing;

		if (disableInput)
		{
			GameManager.Player.EnabledActions = previousActions;
		}

		base.OnTriggerEnd();
	}
}
