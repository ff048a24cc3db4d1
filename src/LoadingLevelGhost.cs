/*
 * Shows a ghost opponent's name, level, flag and suit icon, optionally sliding the holder in from
 * the right. SetData fills the fields and starts an asynchronous icon load whose callback sets or
 * hides the image. ClearData switches to the empty state and hides the holder.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Backend.Model;
using DG.Tweening;

public class LoadingLevelGhost : MonoBehaviour
{
	public GameObject empty;
	public GameObject player;
	public LocalizedText ghostName = null;
	public LocalizedText ghostLevel = null;
	public Image ghostImage = null;
	public Image ghostFlag = null;
	public SuitCustomizationData ghostDefaultCustomization;
	private GhostModel ghost;
	private RectTransform rt;
	private Vector2 showPos;
	private Vector2 hidePos;
	private Tween moveTween;


	public void ClearData()
	{
		ghostName.text = string.Empty;
		ghostLevel.text = string.Empty;
		ghostImage.gameObject.SetActive(false);
		empty.SetActive(true);
		player.SetActive(false);
		gameObject.SetActive(false);
	}

	public void SetData(GhostModel _ghost, bool animate = false)
	{
		ghost = _ghost;
		ghostName.text = GetGhostName();
		ghostLevel.text = ghost.playerLevel.ToString();

		ghostFlag.sprite = IconData.GetSprite(IconData.UiIconCollections.Flags, ghost.nationality);
		ghostFlag.SetNativeSize();
		// Without a suit id no load starts and the image keeps its current state.
		if (ghost.customization.suitId != null)
		{
			LoadImage(ghost.customization.suitId);
		}

		empty.SetActive(false);
		player.SetActive(true);
		gameObject.SetActive(true);
		if (animate)
		{
			AnimateHolder(true);
		}
	}

	private void LoadImage(string id)
	{
		Debug.Log("Load image: " + id);
		CustomizationHelper.LoadCustomizationIcon(id, OnImageLoading, OnImageLoaded);
	}

	void OnImageLoading(float progress)
	{

	}

	private void OnImageLoaded(bool success, Texture2D image)
	{
		Debug.Log("Image load success: " + success);
		if (success)
		{
			// The sprite covers the whole texture with its pivot at the bottom-left corner.
			ghostImage.sprite = Sprite.Create(image, new Rect(0.0f, 0.0f, image.width, image.height), new Vector2(0, 0));
			ghostImage.SetNativeSize();
			ghostImage.gameObject.SetActive(true);
		}
		else
		{
			ghostImage.gameObject.SetActive(false);
		}
	}

	string GetGhostName()
	{
		// Prefers the display name, then the player id; if both are null or empty, a random
		// five-digit number is appended to Player, chosen anew on each call.
		return ((ghost.playerDisplayName == null || ghost.playerDisplayName.Length == 0) ? (((ghost.playerId == null || ghost.playerId.Length == 0) ? "Player" + UnityEngine.Random.Range(10000, 99999) : ghost.playerId)) : ghost.playerDisplayName);
	}

	#region Animation

	private void AnimateHolder(bool show)
	{
		KillTweens();
		// Positions are cached on the first animation, so the hide position is the rest position
		// at that moment shifted right by the holder's width, e.g. 300 wide at (0,0) hides at
		// (300,0).
		if (rt == null)
		{
			rt = GetComponent<RectTransform>();
			showPos = rt.anchoredPosition;
			hidePos = showPos;
			hidePos.x += rt.sizeDelta.x;
		}
		var time = 0.2f;
		//move
		if (show)
		{
			rt.anchoredPosition = hidePos;
			moveTween = rt.DOAnchorPos(showPos, time);
		}
		else
		{
			moveTween = rt.DOAnchorPos(hidePos, time);
		}
	}

	private void KillTweens()
	{
		KillTween(moveTween);
	}

	private void KillTween(Tween tween, bool complete = false)
	{
		if (tween != null)
		{
			tween.Kill(complete);
			tween = null;
		}
	}

	#endregion
}
