/*
 * Loads an Image's sprite from Resources on demand and releases its texture on Hide, keeping the
 * image transparent until the sprite arrives. Show defers loading to OnEnable when the object is
 * inactive, and a loaded flag stops repeat loads.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class StoryImageLoader : MonoBehaviour 
{
	public string imageId;

	Image m_image;
	protected Image image
	{
		get
		{
			if (m_image == null)
			{
				m_image = GetComponent<Image>();
			}
			return m_image;
		}
	}

	string m_path;
	bool imageLoaded;
	Color startColor;
	bool loadImageAtActivate;
	Coroutine AsyncLoader;

	public void Init(string path)
	{
		startColor = image.color;
		m_path = path;
	}

	void OnEnable()
	{
		if (loadImageAtActivate && AsyncLoader == null)
		{
			AsyncLoader = StartCoroutine(LoadAsync());
		}
	}

	public void Show()
	{
		if (imageLoaded)
			return;

		image.color = Color.clear;
		if (gameObject.activeInHierarchy)
		{
			AsyncLoader = StartCoroutine(LoadAsync());
		}
		else
		{
			loadImageAtActivate = true;
		}
	}

	IEnumerator LoadAsync()
	{
		// This is set before the load finishes so that a second Show returns early.
		imageLoaded = true;
		// The path is the Init path plus imageId, so Intro/Frame1 and bg give Intro/Frame1/bg.
		ResourceRequest request = Resources.LoadAsync<Sprite>(m_path + "/" + imageId);
		yield return request;	
		if (request.asset != null)
		{
			image.sprite = request.asset as Sprite;
			image.color = startColor;
			AsyncLoader = null;
		}
	}

	public void Hide()
	{
		if (!imageLoaded)
			return;

		loadImageAtActivate = false;
		imageLoaded = false;
		Sprite s = image.sprite;
		image.sprite = null;
		if (s != null)
			Resources.UnloadAsset(s.texture);
		s = null;
		if (AsyncLoader != null)
			StopCoroutine(AsyncLoader);
		AsyncLoader = null;
	}
}
