/*
 * Lets the player spin a character about its vertical axis by dragging sideways, but only while
 * rotation is switched on. Screen-change events and an explicit enable event set rotationEnabled.
 * Update follows one drag at a time, from press to release. The two ResetRotation overloads go
 * back to the rotation stored in orgRotation, one by tweening and one instantly.
 */
using UnityEngine;
using DG.Tweening;

public class CharacterRotator : MonoBehaviour
{
    public bool rotationEnabled;

    /// <summary>
    /// Degrees of yaw per pixel of sideways pointer movement.
    /// </summary>
    public float rotationMultiplier = 1f;

    private bool isTouching;

    /// <summary>
    /// Rotation that both ResetRotation overloads return to. It is captured in Start and again
    /// whenever SetOrgRotation is called.
    /// </summary>
    private Vector3 orgRotation;
    private Vector3 startTouchPos;
    /// <summary>
    /// Pointer position and rotation at the moment the drag began; every later frame of the drag is
    /// measured from these.
    /// </summary>
    private Vector3 startRotation;

    private void OnEnable()
    {
        UIEvents.OnEnableCharacterRotator += OnEnableCharacterRotator;
        UIEvents.showUIScreenEvent += OnShowUIScreenEvent;

        // Covers a screen that was already showing before this component was enabled, since its
        // screen event would not reach this handler.
        if (UIEvents.currScreen == UIEvents.UIScreen.LockerRoomScreen || 
            UIEvents.currScreen == UIEvents.UIScreen.CustomizationScreen)
        {
            rotationEnabled = true;
        }
    }

    private void OnDisable()
    {
        UIEvents.OnEnableCharacterRotator -= OnEnableCharacterRotator;
        UIEvents.showUIScreenEvent -= OnShowUIScreenEvent;
    }

    void Start()
    {
        orgRotation = transform.eulerAngles;
    }

    public void SetOrgRotation()
    {
        orgRotation = transform.eulerAngles;
    }

    void Update()
    {
        if (rotationEnabled && !UIManager.uiBlockingInput)
        {
            if (!isTouching)
            {
                if( (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began ) 
                    || Input.GetMouseButtonDown(0) )
                {
                    startTouchPos = Input.mousePosition;
                    startRotation = transform.eulerAngles;
                    isTouching = true;
                    // Returning here means the press frame only records the start point, so
                    // rotation begins on the next frame.
                    return;
                }
            }

            if (isTouching)
            {
                // A finger or button let go while rotation was off or input blocked ends the
                // drag too.
                if ( (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended) 
                    || Input.GetMouseButtonUp(0) || (Input.touchCount == 0 && !Input.GetMouseButton(0)))
                {
                    isTouching = false;
                }
            }

            if (isTouching)
            {
                // Rotation is set from the drag start each frame, not added up frame by frame.
                // With a multiplier of 1, a pointer 40 px right of where it pressed gives a yaw 40
                // degrees below startRotation.
                float diff = ( Input.mousePosition.x - startTouchPos.x ) * rotationMultiplier;
                transform.eulerAngles = startRotation + new Vector3(0, -diff);
            }
        }
    }

    private void OnShowUIScreenEvent(UIEvents.UIScreen uiScreen)
    {
        // Every screen starts with rotation off, and only the three cases below turn it back on.
        rotationEnabled = false;

        switch (uiScreen)
        {
            case UIEvents.UIScreen.LockerRoomScreen:
                rotationEnabled = true;
                break;
            case UIEvents.UIScreen.CustomizationScreen:
                rotationEnabled = true;
                break;
                case UIEvents.UIScreen.LoadingPipeScreen:
            {
                rotationEnabled = true;
                break;
            }
        }
    }

    private void OnEnableCharacterRotator(bool enable, bool reset = false)
    {
        rotationEnabled = enable;

        if (reset)
        {
            // A reset requested through the event always uses the tweened overload.
            ResetRotation(true);
        }
    }

    public void ResetRotation(bool smooth)
    {
        // Tweens back to orgRotation over 0.6 s with an in-out quad ease, using DOTween's
        // RotateMode.Fast.
        transform.DORotate(orgRotation, 0.6f, RotateMode.Fast).SetEase(Ease.InOutQuad);
    }

    public void ResetRotation()
    {
        transform.eulerAngles = orgRotation;
    }
}
