using System;
using UnityEngine;

/// <summary>
/// A scripting event for handling the player animations and settings
/// </summary>
public class PlayerScriptingEvent : ScriptingEvent
{
    public Type type = Type.Animate;
    public TeleportType teleportType = TeleportType.Position;

    [HideInInspector]
    public MIMCharacterBase.Actions enabledActions;

    private MIMCharacterBase character;

    [HideInInspector]
    public Transform teleportLocation;

    /// <summary>
    /// When the scripting event is triggered, do the work here.
    /// NOTE: You must add 'base.OnTrigger()' at the end every time you override this function!
    /// </summary>
    public override void OnTrigger()
    {
        // The player is fetched again on every trigger rather than cached at startup.
        character = GameManager.Player;

        switch (type)
        {
            case Type.Animate:

                break;
            case Type.Teleport:
                switch (teleportType)
                {
                    case TeleportType.Position:
                        // With no location assigned, the event's own transform is used, and it is
                        // stored back into teleportLocation for later triggers.
                        if (teleportLocation == null)
                        {
                            teleportLocation = transform;
                        }

                        // TeleportTo receives zero velocity and then SetPosition is called with
                        // the same point; both calls are made for a position teleport.
                        character.TeleportTo(teleportLocation.position, Vector3.zero, 0f);
                        character.SetPosition(teleportLocation.position, false);
                        break;
                    case TeleportType.Projectile:
                        // A projectile teleport happens only while the projectile is active and
                        // keeps its velocity; otherwise nothing moves, but the event still ends.
                        if (character.Projectile.Active)
                        {
                            character.TeleportTo(character.Projectile.Position, character.Projectile.Velocity, 0f);
                        }
                        break;
                    default:
                        break;
                }
                break;
            case Type.Reset:
                character.Reset();
                break;
            case Type.RestrictInput:
                // This replaces the whole set of enabled actions with the value stored on this
                // event.
                character.EnabledActions = enabledActions;
                break;
            case Type.Hide:
                character.rig.Hide();
                break;
            case Type.Show:
                character.rig.Show();
                break;
            default:
                break;
        }

        base.OnTrigger();
    }

    /// <summary>
    /// Special version for dialog dismissed events
    /// </summary>
    public void OnDialogDismissed()
    {
        // Uses the configured end delay, so a dialog can hold the chain open until it is
        // dismissed.
        End();
    }

    public enum TeleportType
    {
        Position, Projectile
    }

    public enum Type
    {
        Animate, Teleport, Reset, RestrictInput, Hide, Show
    }
}
