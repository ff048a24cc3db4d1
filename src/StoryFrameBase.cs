/*
 * A single story frame. A culling group tracks whether the frame's area is in view of the main
 * camera and loads or unloads its content and images to match. Show, Hide and ShowNextStoryElement
 * drive the frame's story elements, its black frame and its audio. Content stays active whenever
 * the frame is showing and otherwise follows visibility. Story elements are revealed one per
 * ShowNextStoryElement call, in array order.
 */
using System;
using UnityEngine;
using DG.Tweening;

public class StoryFrameBase : MonoBehaviour
{
	[Serializable]
	public class CullingSphere
	{
		public Vector3 position = Vector3.zero;
		public float radius = 1;
	}

	public int startFrame = 0;
	public StoryCameraPos cameraPos;
	public StoryBlackFrame frame;
	public GameObject background;
	public GameObject content;
	public StoryImageLoader[] imageLoaders;
	public StoryElement[] storyElements;
	public bool showWithStoryElement;

	[Header("Culling")]
	public RectOffset cullingPadding;
	public CullingSphere[] extraSpheres;

	[Header("Audio")]
	public AudioSource audioSource;
	public bool fadeIn;
	public float fadeInTime = 0.5f;
	public bool fadeOut;
	public float fadeOutTime = 0.5f;

	/// <summary>
	/// The index of the next story element to show; it only ever increases.
	/// </summary>
	int currDialogue;

	CullingGroup cullingGroup;
	BoundingSphere[] cornerSpheres;
	bool[] visibleCorners;
	bool anySphereVisible;
	[HideInInspector]
	public bool showing;

	void Start()
	{
		cullingGroup = new CullingGroup();
		cullingGroup.targetCamera = Camera.main;
		RectTransform rt = GetComponent<RectTransform>();
		Vector2 size = rt.sizeDelta;
		// Half the rect size: with a sizeDelta of 800 by 600 this is (400, 300), so sphere 0 sits
		// at (-400 + left, 300 + top) from the frame's position.
		Vector3 centerOffset = rt.sizeDelta * 0.5f;
		visibleCorners = new bool[5 + extraSpheres.Length];
		cornerSpheres = new BoundingSphere[5 + extraSpheres.Length];
		// corners
		cornerSpheres[0] = new BoundingSphere(transform.position + new Vector3(-centerOffset.x + cullingPadding.left, centerOffset.y + cullingPadding.top), 100);
		cornerSpheres[1] = new BoundingSphere(transform.position + new Vector3(centerOffset.x + cullingPadding.right, centerOffset.y + cullingPadding.top), 100);
		cornerSpheres[2] = new BoundingSphere(transform.position + new Vector3(centerOffset.x + cullingPadding.right, -centerOffset.y + cullingPadding.bottom), 100);
		cornerSpheres[3] = new BoundingSphere(transform.position + new Vector3(-centerOffset.x + cullingPadding.left, -centerOffset.y + cullingPadding.bottom), 100);
		// Sphere 4 covers the centre, using the larger half-extent as its radius, while the corner
		// spheres use a fixed radius of 100. All positions are fixed world points taken at Start.
		cornerSpheres[4] = new BoundingSphere(transform.position, Mathf.Max(centerOffset.x, centerOffset.y));

		for (int i = 0, Ilen = extraSpheres.Length; i < Ilen; i++)
		{
			cornerSpheres[5 + i] = new BoundingSphere(transform.position + extraSpheres[i].position, extraSpheres[i].radius);
		}

		cullingGroup.SetBoundingSpheres(cornerSpheres);
		cullingGroup.SetBoundingSphereCount(cornerSpheres.Length);

		for (int i = 0, len = visibleCorners.Length; i < len; i++)
		{
			visibleCorners[i] = false;
		}

		cullingGroup.onStateChanged = OnCullingMessage;

		content.SetActive(false);
		if (background != null)
		{
			background.SetActive(false);

		}

		for (int i = 0, len = imageLoaders.Length; i < len; i++)
		{
			// Each loader looks up its sprites under Intro/ plus this GameObject's name.
			imageLoaders[i].Init("Intro/" + name);
		}
	}

	void OnDestroy()
	{
		cullingGroup.Dispose();
		cullingGroup = null;
	}

	void OnCullingMessage(CullingGroupEvent evt)
	{
		if (evt.hasBecomeVisible)
		{
			visibleCorners[evt.index] = true;
		}

		if (evt.hasBecomeInvisible)
		{
			visibleCorners[evt.index] = false;
		}

		anySphereVisible = false;
		for (int i = 0, len = visibleCorners.Length; i < len; i++)
		{
			if (visibleCorners[i])
			{
				anySphereVisible = true;
				break;
			}
		}

		// A frame that is showing keeps its content even when every sphere is out of view.
		if (showing || anySphereVisible)
		{
			content.SetActive(true);
			if (background != null)
			{
				background.SetActive(true);
			}

			for (int i = 0, len = imageLoaders.Length; i < len; i++)
			{
				imageLoaders[i].Show();
			}
		}
		else
		{
			content.SetActive(false);
			if (background != null)
			{
				background.SetActive(false);
			}

			for (int i = 0, len = imageLoaders.Length; i < len; i++)
			{
				imageLoaders[i].Hide();
			}
		}
	}

	public void Show()
	{
		showing = true;
		content.SetActive(true);
		if (background != null)
			background.SetActive(true);

		if (frame != null)
			frame.Show();

		if (audioSource != null && fadeIn)
		{
			float originalVol = audioSource.volume;
			audioSource.volume = 0;
			audioSource.Play();
			audioSource.DOFade(originalVol, fadeInTime);
		}
	}

	public bool ShowNextStoryElement(float delay = 0)
	{
		// The previous element is hidden first unless it is marked to stay on screen.
		if (currDialogue > 0 && !storyElements[currDialogue - 1].keepOnScreen)
			storyElements[currDialogue - 1].Hide();

		if (currDialogue < storyElements.Length)
		{
			storyElements[currDialogue].Show(delay);
		}

		// Returns false on the call that shows the last element: with three elements, the third
		// call shows index 2, moves the index to 3 and returns false.
		currDialogue++;
		if (currDialogue >= storyElements.Length)
			return false;
					
		return true;
	}

	public void Hide()
	{
		showing = false;
		// Only elements still showing are hidden, and content and background stay as they are
		// until the next culling event.
		for (int i = 0, len = storyElements.Length; i < len; i++)
		{
			if (storyElements[i].showing)
			{
				storyElements[i].Hide();
			}
		}

		if (frame != null)
			frame.Hide();

		if (audioSource != null && fadeOut)
		{
			float originalVol = audioSource.volume;
			// Volume is restored after stopping so the next fade-in targets the same level.
			audioSource.DOFade(0.0f, fadeOutTime).OnComplete(() => 
			{			
				audioSource.Stop();
				audioSource.volume = originalVol;
			});
		}
	}

}
