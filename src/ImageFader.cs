/*
 * While enabled, loops the attached Image's alpha between its starting color and endAlpha,
 * restarting from the starting color on each enable and killing the tween on disable.
 */
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

public class ImageFader : MonoBehaviour
{
	public float fadeTime = 1f;
	public float endAlpha;

	private Image img;
	private Color startColor;
	private Color endColor;

	private Tween fadeTween;

	private void Awake()
	{
		img = GetComponent<Image>();
		startColor = img.color;
	}

	private void OnEnable()
	{
		img.color = startColor; 
		fadeTween = img.DOFade(endAlpha, fadeTime).SetLoops(-1, LoopType.Yoyo);
	}

	private void OnDisable()
	{
		if(fadeTween != null)
		{
			fadeTween.Kill();
			fadeTween = null;
		}
	}
}
