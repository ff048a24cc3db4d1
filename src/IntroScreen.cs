/*
 * An intro screen that shows a continue prompt and forwards full-screen clicks and closing to a
 * story manager when one is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class IntroScreen : ScreenBase 
{
	[Header("Intro Screen")]
	public GameObject continueLabel;

	[HideInInspector]
	public StoryManager storyManager;

	public override void Init ()
	{
		base.Init();
		showing = false;
	}

	public override void Show(bool instant = false)
	{
		base.Show(instant);
		continueLabel.SetActive(true);
	}	

	public override void Hide(bool instant = false)
	{
		base.Hide(instant);
	}

	public void OnFullScreenClicked()
	{
		Debug.Log("storyManager : "+ storyManager);
		if(storyManager != null)
			storyManager.OnClick();

		// The prompt hides even when no manager is set, and the next Show brings it back.
		continueLabel.SetActive(false);
	}

	public override void OnClose ()
	{
		if(storyManager != null)
			storyManager.OnClose();
	}
}
