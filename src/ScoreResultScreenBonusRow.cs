/*
 * Shows one bonus line on the score result screen. SetData hides the row, stores its index and
 * callbacks, keeps the bonus scaled by 100, and fills both labels in the bonus colour. Show then
 * fades the row in after a delay that depends on its index. The start callback fires when the fade
 * begins, and the complete callback gets the index and the scaled value.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;

public class ScoreResultScreenBonusRow : MonoBehaviour
{
	public LocalizedText	headerLabel;
	public LocalizedText	valueLabel;
	public CanvasGroup		cnvsGroup;

	UnityAction				showStartedCallback;
	UnityAction<int, int>   showCompleteCallback;

	int						index;
	int						value;
	Tween					fadeTween;
	

	public void SetData(int index, ScoreManager.ResultScoreData.BonusData data, UnityAction showStartedCallback, UnityAction<int, int> showCompleteCallback)
	{
		cnvsGroup.alpha			= 0;
		this.index				= index;
		this.showStartedCallback= showStartedCallback;
		this.showCompleteCallback = showCompleteCallback;
		// The fraction is scaled by 100 and rounded, so a data.value of 0.25 becomes 25.
		value					= Mathf.RoundToInt(data.value * 100.0f);

		headerLabel.color		= data.color;

		// The localized text is cut at optionalValue and at 6. With optionalValue 2, characters
		// 0–1, 2–5 and 6 onward form the three parts. The first two parts get different colours.
		if (data.shortCode == "ID_BD_LEVEL_LETTERS" && data.optionalValue != -1)
		{
			string tmpLetters = Localization.GetLocalizedString(data.sid);

			string tmp1 = tmpLetters.Substring(0, data.optionalValue);
			string tmp2 = tmpLetters.Substring(data.optionalValue, 6 - data.optionalValue);
			string tmp3 = tmpLetters.Substring(6);

			// Localization is switched off here and back on in the else branch, because a reused
			// row may arrive in either mode.
			headerLabel.localize	= false;
			headerLabel.text		= "<color=#ffd801>" + tmp1 + "</color><color=#7798bc>" + tmp2 + "</color>" + tmp3;
		}
		else
		{
			headerLabel.localize	= true;
			headerLabel.key			= data.sid;
		}

		valueLabel.color			= data.color;
		valueLabel.SetParam( value, true );
	}

	public void Show()
	{
		float delay	= 0;

		// Index 0 starts at once, index 1 waits 0.4 s and index 2 waits 0.6 s.
		if (index > 0)
		{
			delay	= (index + 1) * 0.2f;
		}

		float fadeDuration	= 0.2f;

		fadeTween = cnvsGroup.DOFade(1f, fadeDuration).SetDelay(delay).OnStart( () => showStartedCallback() ).OnComplete( () => showCompleteCallback(index, value) );
	}

	public void Skip()
	{
		// Killing with completion sets the alpha to 1 and runs the complete callback. The field is
		// null if Show never ran.
		if (fadeTween != null)	fadeTween.Kill(true);
	}
}
