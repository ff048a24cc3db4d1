/*
 * Shows the post-race podium. Each contestant from RaceService's results is parented to the
 * pedestal that matches its placing, the result camera replaces the game camera, and once the
 * player's emote is done the stage can be rotated. Hide undoes this, detaching the contestants and
 * switching the cameras back. PedestalRotator reports a 1-based position, which RotatorAtCharacter
 * turns into a result index to make that contestant emote and update the position display.
 */
using static Backend.Service.RaceService;
using Lorviro;
using System.Collections;
using UnityEngine;

public class ResultScreenRoom : MonoBehaviour
{
	public Camera resultScreenCamera = null;
	public PedestalRotator pedestalRotator = null;
	public Transform[] pedestals;

	private RaceResult[] raceResult = null;
	/// <summary>
	/// Starts true so that the Hide call in Awake runs fully and leaves the room hidden.
	/// </summary>
	private bool showing = true;

	void Awake()
	{
		pedestalRotator.Init(RotatorAtCharacter);
		Hide();
	}

	public void Show(int playerPos = -1)
	{
		if (showing)
			return;

		// Clearing the rotator's position makes the first settled rotation report a change even if
		// it matches the last race.
		pedestalRotator.Reset();

		showing = true;
		gameObject.SetActive(true);

		SetupRoom();
	}

	public void Hide()
	{
		if (!showing)
			return;

		if (raceResult != null && raceResult.Length > 0)
		{
			for (int i = 0; i < raceResult.Length; i++)
			{
				raceResult[i].contestant.transform.SetParent(null);
				raceResult[i].contestant.SetPosition(Vector3.zero, true);

				raceResult[i].contestant.rig.SetBool("IsSad", false);
				raceResult[i].contestant.rig.HideProjectile();

				// Ghosts get their customization tint back, undoing the white that AddContestant
				// applies.
				if (raceResult[i].contestant is MIMGhost)
					raceResult[i].contestant.rig.ApplyColor(raceResult[i].contestant.rig.customization.tint);
			}
		}

		resultScreenCamera.gameObject.SetActive(false);
		IBCamera.current.gameObject.SetActive(true);

		pedestalRotator.rotationEnabled = false;

		showing = false;
		gameObject.SetActive(false);
	}

	public void SetupRoom()
	{
		raceResult = Backend.Services.RaceService.RaceResults;

		int raceCount = raceResult.Length;
		for (int i = 0; i < raceCount; i++)
		{
			AddContestant(raceResult[i].contestant, i);
		}

		
		LevelDirectionalLight.lightComponent.color = new Color(0.2863f, 0.2863f, 0.2863f, 1f);
		if (LockerRoomCamera.instance != null)
			LockerRoomCamera.instance.SetActive(false);
		IBCamera.current.gameObject.SetActive(false);
		resultScreenCamera.gameObject.SetActive(true);

		// Show result stuff
		pedestalRotator.Show(TrackingManager.CurrentTrackingData.FinishingPosition);

		// The length returned by the emote sets the wait; zero or less falls back to one second.
		float delay = GameManager.Player.rig.TriggerEmote();

		if(TrackingManager.CurrentTrackingData.FinishingPosition == 1)
		{
			StartCoroutine(PlayerWinPoseComplete(delay > 0 ? delay : 1, TrackingManager.CurrentTrackingData.FinishingPosition));
		}
		else
		{
			// Position 0 has no entry in GetRotationFromPosition, so this turns the stage to yaw
			// 0, the same angle as position 1.
			StartCoroutine(RotateToPlayer(delay > 0 ? delay : 1, 0));
		}

	}

	public void AddContestant(MIMCharacterBase character, int position)
	{
		character.Reset();

		// Add them to the scene
		character.transform.SetParent(GetPedestal(position));

		// Index 0 is the winner, so only that contestant is not set sad; non-players stand 0.5
		// further forward and are tinted white.
		if (character is MIMPlayer)
			character.SetPosition(new Vector3(0f, 1f, 0f), true);
		else
		{
			character.SetPosition(new Vector3(0f, 1f, 0.5f), true);
			character.rig.ApplyColor(Color.white);
		}

		// Make sure the rig shows
		character.rig.Show();

		character.rig.SetBool("IsAiming", false);
		character.rig.SetBool("Floating", false);
		character.rig.SetBool("IsSad", position == 0 ? false : true);

		// RESET TRIGGERS HERE
		character.rig.SetTrigger("Idle");

		// Randomize animations a bit
		character.rig.RandomizePlaybackPosition();
        
        // Make sure the projectiles are shown
        character.rig.ShowProjectile();
	}

	public Transform GetPedestal(int position)
	{
		return pedestals[position];
	}

	private IEnumerator RotateToPlayer(float delay, int playerPos)
	{
		yield return new WaitForSeconds(delay);

		UIManager.instance.resultScreen.positionResultScreen.ContractList();

		// Rotate to player
		if (pedestalRotator.CurrentPosition != playerPos)
			pedestalRotator.RotateToPosition(playerPos, 0.6f);

		// Set rotation
		pedestalRotator.rotationEnabled = true;
	}
	
	private IEnumerator PlayerWinPoseComplete(float delay, int index)
	{
		yield return new WaitForSeconds(delay);
		
		UIManager.instance.resultScreen.positionResultScreen.ContractList();
		
		// Set rotation
		pedestalRotator.rotationEnabled = true;
	}

	private void RotatorAtCharacter(int index)
	{
		// Positions are 1-based and results 0-based: position 3 makes result 2 emote and sets the
		// display to index 2.
		index -= 1;

		if (raceResult != null && index < raceResult.Length && raceResult[index].contestant != null)
		{
			raceResult[index].contestant.rig.TriggerEmote();
		}

		UIManager.instance.resultScreen.positionResultScreen.SetPositionDisplay(index);
	}
}
