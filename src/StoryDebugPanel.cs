/*
 * A debug panel for tuning StoryCamera's gyro multipliers at run time, which switches itself off
 * unless debug mode is on. Each button changes one value on the camera and rewrites its label: x
 * and y change in steps of 10, and lerp in steps of 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoryDebugPanel : MonoBehaviour 
{
	public StoryCamera storyCam;
	public GameObject buttonHolder;
	public Text xMultiplierLabel;
	public Text yMultiplierLabel;
	public Text lerpMultiplierLabel;

	void Awake()
	{
		if (!Defines.DebugMode)
			gameObject.SetActive(false);
	}

	public void OnToggleDebugButtons()
	{
		// Labels are refreshed only when the panel opens, which picks up any values changed while
		// it was closed.
		if (!buttonHolder.activeSelf)
		{
			xMultiplierLabel.text = storyCam.xMultiplier.ToString();
			yMultiplierLabel.text = storyCam.yMultiplier.ToString();
			lerpMultiplierLabel.text = storyCam.lerpMultiplier.ToString();
			buttonHolder.SetActive(true);
		}
		else
		{
			buttonHolder.SetActive(false);
		}
	}

	public void OnIncreaseXMultipler()
	{
		storyCam.xMultiplier += 10;
		xMultiplierLabel.text = storyCam.xMultiplier.ToString();
	}

	public void OnDecreaseXMultipler()
	{
		storyCam.xMultiplier -= 10;
		xMultiplierLabel.text = storyCam.xMultiplier.ToString();
	}

	public void OnIncreaseYMultipler()
	{
		storyCam.yMultiplier += 10;
		yMultiplierLabel.text = storyCam.yMultiplier.ToString();
	}

	public void OnDecreaseYMultipler()
	{
		storyCam.yMultiplier -= 10;
		yMultiplierLabel.text = storyCam.yMultiplier.ToString();
	}

	public void OnIncreaseLerpMultipler()
	{
		storyCam.lerpMultiplier += 1;
		lerpMultiplierLabel.text = storyCam.lerpMultiplier.ToString();
	}

	public void OnDecreaseLerpMultipler()
	{
		storyCam.lerpMultiplier -= 1;
		lerpMultiplierLabel.text = storyCam.lerpMultiplier.ToString();
	}
}
