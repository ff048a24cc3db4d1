using UnityEngine;

/// <summary>
/// Represents a game object that can interact with the player in some way.
/// </summary>
public class InteractionTarget : MonoBehaviour {

    // Represents the state of the object.
    public enum ObjectState
    {
        // The object is in its inactive state.
        Inactive,

        // The object is in its active/enabled state.
        Activated,

        // The object is disabled and cannot be used/triggered.
        Disabled,
    }

    // The object's state upon instantiation.
    public ObjectState defaultState;

    // The object's current state.
    private ObjectState currentState;

    // The object's current state.
    public ObjectState State
    {
        // Setting the same value again does not call UpdateState.
        get { return currentState; }
        set
        {
            if (value != currentState)
            {
                currentState = value;
                UpdateState();
            }
        }
    }

    /// <summary>
    /// Applies defaultState on spawn; because the default field is Inactive, UpdateState does not
    /// run for an Inactive default.
    /// </summary>
    private void Awake()
    {
        Reset();
    }

    public virtual void Reset()
    {
        State = defaultState;
    }

    /// <summary>
    /// Called after every state change; subclasses react here.
    /// </summary>
    public virtual void UpdateState() {}
}
