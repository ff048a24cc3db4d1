/*
 * Shows one scored line on the result screen. SetData stores the index, callbacks and target
 * score, then hides the row. Show fades the row in after a delay that depends on its index and,
 * for a positive target, tweens the score property from zero up to the target over the same
 * duration. The score setter writes the label on every update. Skip completes both tweens, and the
 * fade's completion callback reports the index and the current score.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Backend.Model;
using UnityEngine.Events;

public class ScoreResultScreenRow : UIRowBase
{
	public AudioClip		scoreSound;
	public AudioClip		noScoreSound;

	public LocalizedText	headerLabel;
	public LocalizedText	valueLabel;
	public CanvasGroup		cnvsGroup;

	int						index;

	UnityAction				showStartedCallback;
	UnityAction<int, int>   showCompleteCallback;

	int						m_score;
	int						t_score;
	Tween					fadeTween;
	Tween					valueTween;

	public void SetData(int index, string headerSid, string param, int score, UnityAction showStartedCallback, UnityAction<int, int> showCompleteCallback)
	{
		this.index				= index;
		this.showStartedCallback= showStartedCallback;
		this.showCompleteCallback = showCompleteCallback;
		t_score					= score;
		// Assigning through the property writes "-" into the value label at once.
		this.score				= 0;

		if (!string.IsNullOrEmpty(param))
			headerLabel.AddParam(param, false, false);

		headerLabel.key			= headerSid;

		cnvsGroup.alpha			= 0;
	}

	public void Show()
	{
		float delay	= 0;
		float fadeDuration	= 0.2f;

		// Only rows after the first report the start of their fade. Index 1 waits 0.4 s and index
		// 2 waits 0.6 s.
		if (index > 0)
		{
			delay	= (index + 1) * 0.2f;

			fadeTween = cnvsGroup.DOFade(1f, fadeDuration).SetDelay(delay).OnStart( () => showStartedCallback() ).OnComplete( () => showCompleteCallback(index, score) );
		}
		else
		{
			fadeTween = cnvsGroup.DOFade(1f, fadeDuration).SetDelay(delay).OnComplete( () => showCompleteCallback(index, score) );
		}

		if (t_score > 0)
		{
			float valueDuration	= fadeDuration;

			// DOTween calls the setter on each update with intermediate values, so the label
			// counts up and the score clip plays on each positive step.
			valueTween = DOTween.To( () => this.score, x => this.score = x, t_score, valueDuration ).SetDelay(delay);
		}
		else
		{
			AudioManager.PlayUIClip(scoreSound);
		}
	}

	public void Skip()
	{
		// The count-up is completed first, so the label holds the final score before the fade's
		// completion callback reads it.
		if (valueTween != null) valueTween.Kill(true);
		if (fadeTween != null)	fadeTween.Kill(true);
	}

	public int score
	{
		get
		{
			return m_score;
		}

		set
		{
			m_score = value;

			if (m_score > 0)
			{
				// "N0" groups thousands with no decimals, so 12345 shows as "12,345" under an
				// en-US UI culture.
				valueLabel.text		= m_score.ToString("N0", System.Globalization.CultureInfo.InstalledUICulture);
				AudioManager.PlayUIClip(scoreSound);
			}
			else
			{
				valueLabel.text		= "-";
			}
		}
	}


}
