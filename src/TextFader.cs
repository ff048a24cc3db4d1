/*
 * While enabled, loops the attached Text's alpha between its starting color and endAlpha,
 * restarting from the starting color on every enable and killing the tween on disable.
 */
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

 public class TextFader : MonoBehaviour
{
	public float fadeTime = 1f;
	public float endAlpha;

	private Text text;
	private Color startColor;
	private Color endColor;

	private Tween fadeTween;

	private void Awake()
	{
		text = GetComponent<Text>();
		startColor = text.color;
	}

	private void OnEnable()
	{
		text.color = startColor; 
		fadeTween = text.DOFade(endAlpha, fadeTime).SetLoops(-1, LoopType.Yoyo);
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
