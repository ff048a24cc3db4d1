/*
 * Base for result-screen drawers that form a chain through nextDrawer. Show marks a drawer as
 * animating. A subclass calls ShowComplete when its animation ends, which shows the next drawer.
 * Skip marks the drawer as skipped and passes straight down the chain. The flags animating,
 * expanded, showComplete and skipped hold each drawer's state, and Hide resets them so the drawer
 * can be shown again.
 */
using GameSparks.Api.Responses;
using UnityEngine;
using UnityEngine.UI;

public class ResultScreenDrawerBase : MonoBehaviour
{
	public GameObject header;
	public IconButton expandButton;
	public ResultScreenDrawerBase nextDrawer;
	protected LayoutElement m_layoutElement;
	protected bool animating = false;
	protected bool expanded = false;
	protected bool showComplete = false;
	protected bool skipped = false;

	public LayoutElement layoutElement
	{
		get 
		{
			// Looked up on first access and then cached.
			if(m_layoutElement == null)
			{
				m_layoutElement = GetComponent<LayoutElement>();
			}
			return m_layoutElement;
		}
	}

	public virtual void Init()
	{

	}

	public virtual void CleanUp()
	{

	}

	public virtual void Show()
	{
		if(header != null)
		{
			header.SetActive(true);
		}
		if(expandButton != null)
		{
			// Each Show starts collapsed, with the expand button hidden and not flipped;
			// ShowExpandButton reveals it later.
			expanded = false;
			expandButton.gameObject.SetActive(false);
            expandButton.SetFlipV(false);
		}
		gameObject.SetActive(true);
		animating = true;
		showComplete = false;
	}

	public virtual void Hide()
	{
		if(header != null)
		{
			header.SetActive(false);
		}
		if(expandButton != null)
		{
			expandButton.gameObject.SetActive(false);
		}
		gameObject.SetActive(false);
		animating = false;
		// Resetting skipped here is what lets a skipped drawer animate normally the next time it
		// is shown.
		skipped = false;
		showComplete = false;
	}

	public virtual void ToggleExpand()
	{
		if(expanded)
		{
			Contract();
		}
		else
		{
			Expand();
		}
	}

	public virtual void Expand()
	{
		expanded = true;
	}

	public virtual void Contract()
	{
		expanded = false;
	}

	public virtual void Skip()
	{
		if(skipped)
		{
			return;
		}
		// Set before recursing, so a drawer is skipped at most once per show even if Skip reaches
		// it again.
		skipped = true;
		if(header != null)
		{
			header.SetActive(true);
		}
		if(expandButton != null)
		{
			expanded = false;
			expandButton.gameObject.SetActive(false);
			expandButton.SetFlipV(false);
		}
		if(nextDrawer != null)
		{
			nextDrawer.Skip();
		}
	}

	public virtual void ShowComplete(bool skipping = false)
	{
		animating = false;
		showComplete = true;
		// When skipping, the next drawer has already been skipped by Skip, so it is not shown
		// again here.
		if(!skipping && nextDrawer != null)
		{
			nextDrawer.Show();
		}
	}

	public void ShowExpandButton()
	{
		if(expandButton != null)
		{
			expandButton.gameObject.SetActive(true);
		}
	}
}
