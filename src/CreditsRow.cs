/*
 * Shows one result row: a label plus a number that fades in and counts up to a target. SetData
 * stores the label and target, and Show starts the fade and the count after a delay. Skip jumps
 * straight to the final state, and Hide clears the row until SetData is called again. Every write
 * to Value refreshes the label and plays the count sound if the number changed.
 */
using System.Globalization;
using DG.Tweening;
using GameSparks.Api.Responses;
using UnityEngine;
using UnityEngine.UI;

public class CreditsRow : MonoBehaviour
{
	public LocalizedText typeLabel;
	public LocalizedText valueLabel;
	public CanvasGroup cg;
	private int m_value;
	private int valueTarget;
	private Tween fadeTween;
	private Tween valueTween;
	/// <summary>
	/// Set by SetData and cleared by Hide, so Skip only shows rows that got data since they were
	/// last hidden.
	/// </summary>
	private bool haveValidData = false;

	[Header("Audio")]
	public AudioClip scCountSound = null;

	public void SetData(string type, int value)
	{
		Debug.Log("type " + type);
		typeLabel.text = type;
		valueTarget = value;
		haveValidData = true;
	}

	public void Show(float delay)
	{
		gameObject.SetActive(true);
		cg.alpha = 0f;
		fadeTween = cg.DOFade(1, 0.2f).SetDelay(delay);
		// Counts from whatever Value currently holds to valueTarget over 0.8 s, starting at the
		// same delay as the fade.
		valueTween = DOTween.To(()=> Value, x=> Value = x, valueTarget, 0.8f).SetDelay(delay);
	}

	public void Skip()
	{
		if(fadeTween != null)
		{
			// Kill(true) first completes the tween, so the alpha and the count reach their end
			// values before the reference is dropped.
			fadeTween.Kill(true);
			fadeTween = null;
		}
		if(valueTween != null)
		{
			valueTween.Kill(true);
			valueTween = null;
		}
		if(haveValidData)
		{
			gameObject.SetActive(true);
			cg.alpha = 1f;
			Value = valueTarget;
		}
	}

	public void Hide()
	{
		gameObject.SetActive(false);
		haveValidData = false;
	}

	private int Value
	{
		get
		{
			return m_value;
		}
		set
		{
			bool isNotSame = m_value != value;
			m_value = value;
			// "N0" adds group separators and no decimals in the installed UI culture, e.g. 12345
			// can show as "12,345".
			valueLabel.text = m_value.ToString("N0",CultureInfo.InstalledUICulture);
			if (isNotSame)
			{
				AudioManager.PlayUIClip(scCountSound, 1f);
			}
		}
	}
}
