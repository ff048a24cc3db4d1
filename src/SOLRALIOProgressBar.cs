/*
 * Shows progress toward targetAmount as a foreground bar scaled in width plus a value/target
 * label. In the disabled state it shows an empty bar and dashes instead.
 */
using UnityEngine;
using UnityEngine.UI;

public class SOLRALIOProgressBar : MonoBehaviour
{
	public RectTransform fg;
	public Text label;

	[HeaderAttribute("Colors")]
	public Color textColorEnabled = Color.white;
	public Color textColorDisabled = Color.white;

	[HideInInspector]
	public float targetAmount;

	private float currValue;

    private bool isEnabled = true;
    private bool initialized;

	private Vector2 startSize;

    private void Init()
    {
        if (initialized)
        {
            return;
        }

        initialized = true;

        // The foreground's initial size counts as the full-bar width and is captured only once.
        startSize = fg.sizeDelta;
    }

	/// <summary>
	/// Example: a full width of 200, target 4 and value 3 give a width of 150 and the label 3/4.
	/// While disabled, the value is stored but not shown.
	/// </summary>
	public void SetValue(float value)
	{
        if (!initialized)
        {
            Init();
        }

		currValue = value;
        if (isEnabled)
        {
            SetPercentage(currValue / targetAmount);
            label.text = currValue + "/" + targetAmount;
        }
    }

	public void SetPercentage(float p)
	{
		fg.sizeDelta = new Vector2(startSize.x * p, startSize.y);
	}

	public void SetEnabled(bool value)
	{
		Init();
		isEnabled = value;
		if (!isEnabled)
		{
			SetPercentage(0);
			label.text = "-/-";
			label.color = textColorDisabled;
		}
		else
		{
			// Re-enabling redraws the bar and label from the last stored value.
			SetPercentage(currValue / targetAmount);
			label.text = currValue + "/" + targetAmount;
			label.color = textColorEnabled;
		}
	}
}
