/*
 * Moves this object between two points on Y: where it sits when Init runs and the awayPosition
 * transform's position, either instantly or by a 0.7-second DOTween move. Init must run before any
 * other method, because it records both points and parks the object at the hidden one. During a
 * tween, animating is true while showing keeps its old value until the move completes.
 */
using UnityEngine;
using DG.Tweening;

using UnityEngine.Events;

public class CrewElevator : MonoBehaviour
{
  public Transform awayPosition;

  Vector3 showPos;
  Vector3 hidePos;
  Tween posTween;

  public bool showing { get; protected set; }
  public bool animating { get; protected set; }

  public void Init()
  {
    showing = false;
    animating = false;

    showPos = transform.position;
    hidePos = awayPosition.position;

    transform.position = hidePos;
  }

  public void SnapToShowPos()
  {
    showing = true;
    animating = false;
    transform.position = showPos;
  }

  public void Show(UnityAction callback, float delay = 0f)
  {
    KillTween();

    animating = true;
    // Only Y is tweened, so X and Z stay where they are. On completion the state flags are updated
    // before the caller's callback runs.
    posTween = transform.DOMoveY(showPos.y, 0.7f).SetDelay(delay).SetEase(Ease.OutQuart).OnComplete(() => { ShowComplete(); if(callback != null) callback(); });
  }

  void ShowComplete()
  {
    animating = false;
    showing = true;
  }

  public void SnapToHidePos()
  {
    animating = false;
    showing = false;
    transform.position = hidePos;
  }

  public void Hide(UnityAction callback, float delay = 0f)
  {
    KillTween();

    animating = true;
    posTween = transform.DOMoveY(hidePos.y, 0.7f).SetDelay(delay).SetEase(Ease.OutQuart).OnComplete(() => { HideComplete(); if (callback != null) callback(); });
  }

  void HideComplete()
  {
    showing = false;
    animating = false;
  }

  void KillTween()
  {
    if (posTween != null)
    {
      posTween.Kill();
    }
  }
}
