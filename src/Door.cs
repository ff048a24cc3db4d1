/*
 * Opens or closes a door through an Animator "IsOpen" bool, following the inherited state:
 * Inactive closes it, Activated opens it and Disabled leaves it as it is.
 */
using UnityEngine;

/// <summary>
/// Represents a oppenable door that blocks off an area.
/// </summary>
public class Door : InteractionTarget {

    // The animator that plays open and close animations.
    [SerializeField]
    private Animator controller;

    public bool IsOpen { get; private set; }

    private void Awake()
    {
        // If none is assigned in the inspector, it falls back to an Animator on the same object.
        if (!controller)
        {
            controller = GetComponent<Animator>();
        }
    }

    /// <summary>
    /// The base State setter calls this only when the state actually changes.
    /// </summary>
    public override void UpdateState()
    {
        switch (State)
        {
            case ObjectState.Inactive:
                Close();
                break;
            case ObjectState.Activated:
                Open();
                break;
            case ObjectState.Disabled:
                break;
            default:
                break;
        }
    }

    public void Open()
    {
        // The guard writes the Animator parameter only on a real change from closed to open.
        if (!IsOpen)
        {
            IsOpen = true;
            controller.SetBool("IsOpen", IsOpen);
        }
    }

    public void Close()
    {
        if (IsOpen)
        {
            IsOpen = false;
            controller.SetBool("IsOpen", IsOpen);
        }
    }
}
