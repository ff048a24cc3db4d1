/*
 * A base for story pieces that start hidden unless showFromStart is set and that forward Awake and
 * Start to overridable hooks. Show and Hide carry siblings along, and Show also hides a listed set
 * of other elements.
 */
using UnityEngine;

public class StoryElement : MonoBehaviour 
{
	public bool showFromStart;
	public bool keepOnScreen;
	public StoryElement[] siblings;
	public StoryElement[] elementsToHideOnShow;

	public bool showing;

	void Awake()
	{
		// This runs before OnAwaken, so an overridden Hide executes before the subclass's own
		// Awake setup.
		if (!showFromStart)
			Hide();

		OnAwaken();
	}

	void Start()
	{
		OnStarted();
	}

	public virtual void OnAwaken()
	{

	}

	public virtual void OnStarted()
	{

	}

	public virtual void Show(float delay = 0)
	{
		gameObject.SetActive(true);
		int i, len;
		for (i = 0, len = siblings.Length; i < len; i++)
		{
			siblings[i].Show();
		}

		for (i = 0, len = elementsToHideOnShow.Length; i < len; i++)
		{
			elementsToHideOnShow[i].Hide();
		}
					
		showing = true;
	}

	public virtual void Hide()
	{
		gameObject.SetActive(false);
		int i, len;
		for (i = 0, len = siblings.Length; i < len; i++)
		{
			siblings[i].Hide();
		}

		showing = false;
	}
}
