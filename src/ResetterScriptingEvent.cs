/*
 * Resets level pieces of one chosen kind when triggered. For each target GameObject carrying a
 * BoostLane or Barrier component, it first removes that piece's colliders from the
 * ignored-collider lists of the player's controller and projectile, then calls the piece's own
 * Reset. Null entries and targets without the matching component are skipped. The base OnTrigger
 * then runs, playing the trigger sound and requesting the end that starts any chain events.
 */
using UnityEngine;

/// <summary>
/// A scripting event for resetting things, specific types
/// </summary>
public class ResetterScriptingEvent : ScriptingEvent
{
    public Type type = Type.BoostLanes;

    public GameObject[] targets;

    /// <summary>
    /// When the scripting event is triggered, do the work here.
    /// NOTE: You must add 'base.OnTrigger()' at the end every time you override this function!
    /// </summary>
    public override void OnTrigger()
    {
        Type resetType = type;
        switch (resetType)
        {
            case Type.BoostLanes:
                foreach (GameObject item in targets)
                {
                    if (item != null)
                    {
                        BoostLane boostLane = item.GetComponent<BoostLane>();
                        // A Unity object converts to false when GetComponent finds nothing, so
                        // GameObjects without a BoostLane are passed over.
                        if (boostLane)
                        {
                            // The same collider set is removed from both the controller and the
                            // projectile before the lane resets, so neither keeps it on its ignore
                            // list.
                            GameManager.Player.Controller.RemoveIgnoredCollider(boostLane.colliders);
                            GameManager.Player.Projectile.RemoveIgnoredCollider(boostLane.colliders);
                            boostLane.Reset();
                        }
                    }
                }
                break;
            case Type.Barriers:
                foreach (GameObject barrierObj in targets)
                {
                    if (barrierObj == null)
                    {
                        continue;
                    }

                    // Barrier handling mirrors the boost lane branch, using continue for null
                    // entries instead of a nested check.
                    Barrier barrier = barrierObj.GetComponent<Barrier>();
                    if (barrier)
                    {
                        GameManager.Player.Controller.RemoveIgnoredCollider(barrier.colliders);
                        GameManager.Player.Projectile.RemoveIgnoredCollider(barrier.colliders);
                        barrier.Reset();
                    }
                }
                break;
            default:
                break;
        }

        // Called after the resets so the trigger sound, the end request and the chain events
        // follow the reset work.
        base.OnTrigger();
    }

    public enum Type
    {
        BoostLanes, Barriers
    }
}
