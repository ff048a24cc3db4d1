using System;
using UnityEngine;

/// <summary>
/// Allows you to manually rotate an object with a touch swipe
/// </summary>
public class ManualRotator : MonoBehaviour
{
    /// <summary>
    /// Values are powers of two so axes can be combined, e.g. X | Y = 3 allows both.
    /// </summary>
    [Flags]
    public enum Axis
    {
        X = 1,
        Y = 2,
        Z = 4
    }

    // Whether the rotator should react to touch input or not
    private bool isEnabled;

    // Whether the user is actively rotating the object
    private bool isTouching;

    // The initial position used to calculate the input delta for the rotation
    private Vector3 startInputPosition;

    // The default rotation to be used when reset
    public Vector3 defaultRotation;

    // The rotation delta for the current frame
    private Vector3 rotationDelta;

    // The combined rotation of the default rotation and the current rotation
    private Vector3 currentRotation;

    // The multiplier used to adjust how much the object rotates for an input movement
    public float rotationMultiplier = 1f;

    // The axis in which rotations are allowed
    [EnumFlags]
    public ManualRotator.Axis rotationAxis = ManualRotator.Axis.Y;

    /// <summary>
    /// Any value of defaultRotation set before Start is replaced with zero here.
    /// </summary>
    private void Start()
    {
        this.defaultRotation = Vector3.zero;
        this.currentRotation = this.defaultRotation;
    }

    /// <summary>
    /// Enables the rotation of the object
    /// </summary>
    public void Enable()
    {
        this.isEnabled = true;
    }

    /// <summary>
    /// Disables the rotation of the object
    /// </summary>
    public void Disable()
    {
        this.isEnabled = false;
    }

    public void SetRotationAxis(ManualRotator.Axis axis)
    {
        this.rotationAxis = axis;
    }

    /// <summary>
    /// Gets the default rotation
    /// </summary>
    /// <value>The default rotation.</value>
    public Vector3 DefaultRotation
    {
        get { return this.defaultRotation; }
    }

    /// <summary>
    /// Gets a value indicating whether the object is being manually rotated right now.
    /// </summary>
    /// <value><c>true</c> if interacting; otherwise, <c>false</c>.</value>
    public bool Interacting
    {
        get
        {
            // Returning early leaves isTouching unchanged, so a touch in progress is not ended
            // while input is blocked.
            if (!this.isEnabled || UIManager.uiBlockingInput)
            {
                return false;
            }
            
            // Only the first touch is read, and Begin and End run in the same call as a phase
            // change. LateUpdate relies on this getter to start and stop interactions.
            if (Input.touchCount > 0)
            {
                if (!isTouching)
                {
                    if (Input.GetTouch(0).phase == TouchPhase.Began)
                    {
                        this.BeginInteraction();
                    }
                }

                if (isTouching)
                {
                    // The delta committed on release is the one computed on the last frame that
                    // still reported interacting, not the release position.
                    if (Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(0).phase == TouchPhase.Canceled)
                    {
                        this.EndInteraction();
                    }
                }
            }
            else if (this.isTouching)
            {
                this.EndInteraction();
            }

            return this.isTouching;
        }
    }

    /// <summary>
    /// Resets the rotation.
    /// </summary>
    public void Reset()
    {
        this.rotationDelta = Vector3.zero;
        this.currentRotation = this.defaultRotation;
        this.transform.eulerAngles = this.defaultRotation;
    }

    /// <summary>
    /// Begins the manual interaction.
    /// </summary>
    private void BeginInteraction()
    {
        this.startInputPosition = this.CurrentInputPosition;
        this.rotationDelta = Vector3.zero;
        this.isTouching = true;
    }

    /// <summary>
    /// Ends the manual interaction.
    /// </summary>
    private void EndInteraction()
    {
        this.startInputPosition = Vector3.zero;
        this.currentRotation += rotationDelta;
        this.rotationDelta = Vector3.zero;
        this.isTouching = false;
    }

    /// <summary>
    /// Runs every enabled frame, even without a touch, so the committed rotation keeps overriding
    /// other changes to localEulerAngles.
    /// </summary>
    private void LateUpdate()
    {
        if (this.isEnabled)
        {
            if (this.Interacting)
            {
                if ((rotationAxis & Axis.X) != 0)
                {
                    // Deltas are measured from the touch start, not from the previous frame, so
                    // they are assigned rather than added. Vertical swipe drives X.
                    rotationDelta.x = (this.CurrentInputPosition.y - this.startInputPosition.y) * this.rotationMultiplier;
                }
                if ((rotationAxis & Axis.Y) != 0)
                {
                    // Horizontal swipe drives Y, negated. With multiplier 1, a 100-pixel swipe to
                    // the right gives -100 degrees.
                    rotationDelta.y = -(this.CurrentInputPosition.x - this.startInputPosition.x) * this.rotationMultiplier;
                }
                if ((rotationAxis & Axis.Z) != 0)
                {
                    rotationDelta.z = (this.CurrentInputPosition.z - this.startInputPosition.z) * this.rotationMultiplier;
                }
            }

            this.transform.localEulerAngles = this.currentRotation + this.rotationDelta;
        }
    }

    /// <summary>
    /// Gets the current input position from a single touch.
    /// </summary>
    /// <value>The current input position.</value>
    private Vector3 CurrentInputPosition
    {
        get { return new Vector3(Input.GetTouch(0).position.x, Input.GetTouch(0).position.y, 0); }
    }
}
