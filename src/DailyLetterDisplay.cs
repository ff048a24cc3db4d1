/*
 * Shows one daily-letter slot. SetIsActive dims or restores the slot's own Image, and
 * SetIsFlashing loops a fade on a separate overlay Image. Both call Init lazily, so they work even
 * when called before Awake.
 */
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

public class DailyLetterDisplay : MonoBehaviour
{
	public Image overlay;

	private Image img;
	private bool inisitialized;

	private Tween flashingTween;

	private void Awake()
	{
		Init();
	}

	private void OnDisable()
	{
		SetIsFlashing(false);
	}

	private void Init()
	{
		if(inisitialized)
			return;

		inisitialized = true;
		SetIsFlashing(false);
		img = GetComponent<UnityEngine.UI.Image>();
	}

	public void SetIsActive(bool value)
	{
		if(!inisitialized)
			Init();
			
		if(value)
		{
			img.color = Color.white;
		}
		else
		{
			img.color = ColorUtil.GetWhite(0.2f);
			SetIsFlashing(false);
		}
	}

	public void SetIsFlashing(bool value)
	{
		if(!inisitialized)
			Init();
	
		if(value)
		{
			if(flashingTween == null)
			{
				overlay.gameObject.SetActive(true);
				overlay.color = ColorUtil.ClearWhite;
				// Loops forever as a yoyo between clear and 0.6 alpha, one leg every 0.2 seconds;
				// the null check keeps repeated calls from stacking tweens.
				flashingTween = overlay.DOFade(0.6f, 0.2f).SetLoops(-1, LoopType.Yoyo);
			}
		}
		else
		{
			if(flashingTween != null)
				KillTweens();

			overlay.gameObject.SetActive(false);
			overlay.color = ColorUtil.ClearWhite;
		}


	}

	private void KillTweens()
	{
		if(flashingTween != null)
		{
			flashingTween.Kill();
			flashingTween = null;
		}
	}
}
