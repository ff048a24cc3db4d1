/*
 * Drag handle on a loot crate. Pressing it starts charging, and dragging moves it vertically
 * between its start position and buttonTarget's position in its parent's space. Reaching the end
 * plays the charge animation, while an earlier release cancels charging and tweens the handle
 * back. Show displays a drag hint over uiTarget after a two-second wait.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

public class LootCrateButton : MonoBehaviour 
{
    public LootCrateController lootCrateController;

    public Transform buttonTarget;
    public Transform uiTarget;

    private Collider btnCollider;

    private Vector3 buttonStartPos;
    private Vector3 buttonEndPos;

    private float touchOffsetY;

    private bool initialized;
    private bool isTouching;
    private bool atEndPos;
    private bool offsetSet;

    float dist;

    public Tween ResetTween;

    Coroutine dragDisplayWaiter;

    /// <summary>
    /// Positions and the collider are cached only once, and Reset does nothing until this has run.
    /// </summary>
    void Start()
    {
        if (!initialized)
        {
            buttonStartPos = transform.localPosition;
            buttonEndPos = buttonTarget.localPosition;

            btnCollider = GetComponent<Collider>();

            initialized = true;
        }
    }

    public void Reset()
    {
        if (initialized)
        {
            atEndPos = false;
            offsetSet = false;

            // Snaps back to the start and re-enables the collider, including after a completed
            // drag, where the release kept it disabled.
            transform.localPosition = buttonStartPos;
            btnCollider.enabled = true;
        }
    }

    public void Show()
    {
        // The null check stops a second hint coroutine from starting. KillTweens clears the handle
        // again.
        if (dragDisplayWaiter == null)
        {
            dragDisplayWaiter = StartCoroutine( ShowDragDisplay(2.0f) );
        }
    }

    public void Hide()
    {
        KillTweens();
    }

    void OnEnable()
    {

    }

    void OnDisable()
    {
        KillTweens();
    }

    IEnumerator ShowDragDisplay(float delay)
    {
        yield return new WaitForSeconds( delay );

        if (UIManager.exists)
        {
            GameObject inst = UIManager.instance.overlayScreen.ShowItem(OverlayScreen.OverlayType.LootCrateDrag);
            RectTransform rectTransform = inst.GetComponent<RectTransform>();
            // The overlay is placed at uiTarget's world position converted to UI coordinates.
            rectTransform.anchoredPosition = UIManager.WorldToUI(uiTarget.position);
        }
    }

    void Update()
    {
        if (isTouching && !atEndPos)
        {
            var mousePos = Input.mousePosition;
            // Setting z to the camera distance makes ScreenToWorldPoint project the pointer at
            // about the button's depth.
            mousePos.z = dist;

            var localPos = transform.parent.InverseTransformPoint(Camera.main.ScreenToWorldPoint(mousePos));

            if (!offsetSet)
            {
                offsetSet = true;
                // Captured on the first drag frame so the button does not jump to the finger. For
                // example, start y 0.5 with the finger mapped to 0.3 gives an offset of 0.2, and a
                // finger at 0.1 then places the button at 0.3.
                touchOffsetY = buttonStartPos.y - localPos.y;
            }

            Vector3 newPos = buttonStartPos;
            newPos.y = localPos.y + touchOffsetY;

            // The button is kept between the start and end heights. Crossing the end height
            // latches atEndPos, which stops further dragging.
            if (newPos.y > buttonStartPos.y)
            {
                newPos.y = buttonStartPos.y;
            }
            else if (newPos.y < buttonEndPos.y)
            {
                newPos.y = buttonEndPos.y;
                atEndPos = true;

                ButtonAtEndPos();
            }

            transform.localPosition = newPos;
        }

        if (isTouching)
        {
            if ( (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended ) 
                || Input.GetMouseButtonUp(0) )
            {
                // Release always clears the button event id and ends charging, whether or not the
                // end was reached.
                UIManager.ClearButtonEventId();

                isTouching = false;
                lootCrateController.EndCharging();

                if (!atEndPos)
                {
                    offsetSet = false;

                    // Only an incomplete drag re-enables the collider and tweens back over 0.2 s.
                    // A completed drag stays put until Reset.
                    btnCollider.enabled = true;

                    lootCrateController.ChargeCancelled();

                    ResetTween = transform.DOLocalMoveY(buttonStartPos.y, 0.2f, false);
                }
            }
        }
    }

    void OnMouseDown()
    {
        // Presses are ignored while UI blocks input.
        if (UIManager.uiBlockingInput)
        {
            return;
        }

        if (UIManager.exists)
        {
            // Grabbing the button removes the drag hint, and KillTweens also stops a hint that has
            // not appeared yet.
            UIManager.instance.overlayScreen.RemoveItem(OverlayScreen.OverlayType.LootCrateDrag);
        }

        KillTweens();

        lootCrateController.StartCharging();

        isTouching = true;

        // The distance is measured once per press and used as the projection depth for the whole
        // drag.
        dist = Vector3.Distance(transform.position, Camera.main.transform.position);

        btnCollider.enabled = false;

        UIManager.buttonEventId = "None";
    }

    void ButtonAtEndPos()
    {
        // Stops a pending return tween or hint so neither conflicts with the charge animation.
        KillTweens();

        lootCrateController.PlayChargeAnimation();
    }

    void KillTweens()
    {
        if (ResetTween != null)
        {
            ResetTween.Kill();
        }

        if (dragDisplayWaiter != null)
        {
            StopCoroutine(dragDisplayWaiter);
        }

        // Cleared even when nothing was running, so Show can always start a new hint.
        dragDisplayWaiter = null;
    }
}
