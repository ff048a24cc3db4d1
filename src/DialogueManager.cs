/*
 * Static entry points drive the single instance set in Init, which stacks DialogueBox prefabs in a
 * holder and keeps at most two; adding a third pops the oldest and slides the rest up.
 * ShowDialogue takes one message or a queue that OnClick steps through, and for a queue the
 * callback fires only on the click after the last message. ClearDialogueInternal hides every box,
 * fades the top gradient and bottom bar, and resets showing after 0.4 seconds. If a new dialogue
 * arrives before that reset, its fade-in is delayed instead. Init must run before any ShowDialogue
 * call.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using Backend;
using static Backend.Services;

using DG.Tweening;

using System.Collections.Generic;
using System.Collections;
using UnityEngine.EventSystems;

public class DialogueManager : ScreenBase
{
	[Header("Dialogue Manager")]
	public Transform dialogueBoxHolder;
	public GameObject dialogueBoxPrefab;
    public GameObject bottomBar;
	public Image topGradient;
	public GameObject bgFader;

	private static DialogueManager instance;

	private CrewMemberType m_character;
	private UnityEngine.Events.UnityAction m_callback;

	public float top = 20f;
	public float spacing = 20f;
	private List<DialogueBox> boxes = new List<DialogueBox>();
	private float totalHeight;
	private UnityEngine.Coroutine hideWaiter;
	private bool m_hideOnClick;
	private bool m_runningQueue;
	private bool m_showBottomBar = true;
	private bool m_showBgFader;

	private string[] m_messages;
	private int m_currMsg;
    private CanvasGroup bottomBarCnvsGroup;

	private bool gradientShowing;
	private float gradientStartAlpha;
	Tween gradientTween;
	Tween bottomBarFadeTween;

	public override void Init()
	{
		base.Init();
		// top is negated here so it becomes a downward anchored y; a second Init call would flip
		// it back.
		top = -top;
		instance = this;
        bottomBar.SetActive(false);
		showing = false;
		gradientStartAlpha = topGradient.color.a;
        topGradient.color = ColorUtil.UpdateAlphaOnColor(topGradient.color, 0);
		bottomBarCnvsGroup = bottomBar.GetComponent<CanvasGroup>();
		bottomBarCnvsGroup.alpha = 0f;
	}

	public static void ShowDialogue(CrewMemberType character, string message, UnityAction callback, bool hideOnClick = false, bool showBottomBar = true, bool showBgFader = false)
	{
		instance.m_runningQueue = false;
		instance.m_messages = null;
		instance.m_currMsg = 0;
		instance.ShowDialogueInternal(character, message, callback, hideOnClick, showBottomBar, showBgFader);
	}

	public static void ShowDialogue(CrewMemberType character, string[] messages, UnityAction callback, bool hideOnClick = false, bool showBottomBar = true, bool showBgFader = false)
	{
		instance.m_runningQueue = true;
		instance.m_messages = messages;
		instance.m_currMsg = 0;
        instance.ShowDialogueInternal(character, instance.m_messages[instance.m_currMsg], callback, hideOnClick, showBottomBar, showBgFader);
	}

	public static void ClearDialogue()
	{
		if(instance)
		{
			instance.ClearDialogueInternal();
		}
	}

	protected void ShowDialogueInternal(CrewMemberType character, string message, UnityAction callback, bool hideOnClick = false, bool showBottomBar = true, bool showBgFader = false)
	{
		float delay = 0f;
		// A pending hide means old boxes are still sliding away, so the new box waits 0.4 seconds,
		// matching their animation time, before it fades in.
		if(hideWaiter != null)
		{
			StopCoroutine(hideWaiter);
			hideWaiter = null;
			delay = 0.4f;
		}

		m_character = character;
		m_hideOnClick = hideOnClick;
		m_showBottomBar = showBottomBar;
		m_showBgFader = showBgFader;
		showing = true;
        bottomBar.SetActive(showBottomBar);
		m_callback = callback;
		int boxCnt = boxes.Count;
		// With two boxes already present the oldest is popped first, so the stack holds at most
		// two after the add.
		if(boxCnt >= 2)
		{
			PopBox(0);
			boxCnt = boxes.Count;
		}
		float newY = top;
		float newHolderY = top;
		if(boxCnt > 0)
		{
			RectTransform lastRT = boxes[boxCnt-1].rectTransform;
			// The new box starts one spacing below the last box, then animates to newHolderY.
			// Example: top -20, spacing 20 and a last box 100 high give newHolderY -140.
			newY = lastRT.anchoredPosition.y - lastRT.sizeDelta.y - spacing;
			newHolderY = -lastRT.sizeDelta.y + (top-spacing);
		}
		GameObject nDialogueBox = (GameObject)Instantiate(dialogueBoxPrefab, dialogueBoxHolder, false);
		RectTransform rt = nDialogueBox.GetComponent<RectTransform>();
		rt.anchoredPosition = new Vector2(0f, newY);
		DialogueBox dBox = nDialogueBox.GetComponent<DialogueBox>();
		dBox.Init();
		dBox.SetData(CrewStyleDataModel.GetDataByMemberID(character), message, character != CrewMemberType.Andre);
		boxes.Add(dBox);
		dBox.Show(delay);
		rt.DOAnchorPosY(newHolderY, 0.4f);

		// totalHeight is the sum of box heights, plus one spacing when there are two boxes;
		// ClearDialogueInternal passes it to Hide as the slide offset.
		boxCnt = boxes.Count;
		totalHeight = 0;
		for(int i = 0; i < boxCnt; i++)
		{
			RectTransform wholeRT = boxes[i].rectTransform;
			totalHeight += wholeRT.sizeDelta.y;
		}
		if(boxCnt > 1)
		{
			totalHeight += spacing;
		}

		SetTopBarVisibility(true, 0.4f, delay);

		bgFader.SetActive(showBgFader);
	}

	protected void ClearDialogueInternal()
	{
        if(boxes == null || boxes.Count == 0)
        {
            return;
        }

        bottomBar.SetActive(false);
		int count = boxes.Count;
		for(int i = 0; i < count; i++)
		{
			boxes[i].Hide(totalHeight);
		}
		boxes.Clear();
		hideWaiter = StartCoroutine(DelayHide(0.4f));

		SetTopBarVisibility(false, 0.4f);
	}

	private IEnumerator DelayHide(float delay)
	{
		yield return new WaitForSeconds(delay);

		showing = false;
		hideWaiter = null;
	}

	protected void PopBox(int idx)
	{
		DialogueBox box = boxes[idx];
		float yOffset = box.rectTransform.sizeDelta.y;

		box.Hide();
		boxes.RemoveAt(idx);
		int count = boxes.Count;
		for(int i = idx; i < count; i++)
		{
			RectTransform rt = boxes[i].rectTransform;
			// The new first box snaps to top, and later boxes move up by the removed box's height.
			float newY = (i == 0) ? top : rt.anchoredPosition.y + yOffset;
			rt.DOAnchorPosY(newY, 0.4f);
		}
	}

	public void OnClick()
	{
		// In queue mode each click clears the current box and shows the next message with the
		// stored settings. After the last message the queue flag drops, so the branch below runs
		// in the same click.
		if(m_runningQueue)
		{
			m_currMsg ++;
			if(m_currMsg < m_messages.Length)
			{
				ClearDialogueInternal();
				ShowDialogueInternal(m_character, m_messages[m_currMsg], m_callback, m_hideOnClick, m_showBottomBar, m_showBgFader);
			}
			else
			{
				m_runningQueue = false;
			}
		}

		if(!m_runningQueue)
		{
			if(m_hideOnClick)
			{
				ClearDialogueInternal();
				m_hideOnClick = false;
			}

			if(m_callback != null)
			{
				m_callback();
			}
		}
	}

	private void SetTopBarVisibility(bool show, float animTime, float delay = 0f)
	{
		// Repeated calls are skipped so an in-flight fade is not restarted; otherwise both old
		// tweens are killed before the new ones start.
		if(show == gradientShowing) return;

		gradientShowing = show;
        if(gradientTween != null) gradientTween.Kill();
		if(bottomBarFadeTween != null) bottomBarFadeTween.Kill();

		gradientTween = topGradient.DOFade(!show ? 0f : gradientStartAlpha, animTime).SetDelay(delay);
		bottomBarFadeTween = bottomBarCnvsGroup.DOFade(!show ? 0 : 1, animTime).SetDelay(delay);
	}
}
