/*
 * Draws only the newly gained slice of a radial combo bar. When SetNewFillAmount gets a value
 * above the last one, it rotates the mask to where the previous value ended, fills the difference
 * and fades the bar from white over 0.8 s. Start caches the components.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ComboBarOverlay : MonoBehaviour 
{
	public Image bar;
	RectTransform barRT;

	Image maskImg;
	RectTransform RT;

	float currValue;

	Tween alphaTween;

	void Start () 
	{
		maskImg = GetComponent<Image>();
		RT = maskImg.rectTransform;

		barRT = bar.rectTransform;
	}
	
	public void ResetLastValue()
	{
		currValue = 0f;
	}

	public void SetNewFillAmount(float value)
	{
		if (value > currValue)
		{
			if (alphaTween != null)
			{
				alphaTween.Kill (false);
			}

			// For a previous value of 0.25 the rotation is 90 degrees: the mask turns by -90 and
			// the bar by +90.
			float rot = currValue * 360f;
			
			RT.localEulerAngles = RT.localEulerAngles;
			barRT.localEulerAngles = barRT.localEulerAngles;
			
			RT.localEulerAngles = new Vector3(0f, 0f, -rot);
			barRT.localEulerAngles = new Vector3(0f, 0f, rot);
			
			maskImg.fillAmount = value - currValue;
			bar.color = Color.white;
			
			alphaTween = bar.DOFade(0f, 0.8f);
		}

		currValue = value;
	}
}
