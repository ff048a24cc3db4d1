/*
 * Handles the deluxe pickup. Init spawns the environment's special variant as a child.
 * OnAttractStart shows a pooled score pop with the game mode's DeluxePickups event value. Trigger
 * plays audio, then records a DeluxePickups tracking event and score entry.
 */
using UnityEngine;

public class SpecialPickup : Pickup
{

    /// <summary>
    /// Shared by every special pickup, so sequential sounds continue from one pickup to the next;
    /// StandardPickup keeps its own separate index.
    /// </summary>
    public static int currentAudioIndex;

    protected override void Init()
    {
        base.Init();

        variant = Instantiate(EnvironmentManager.SpecialPickup, transform);
    }

    public override void OnAttractStart()
    {
        int value = GameMode.Current.GetEventValue(TrackingManager.Type.DeluxePickups);
        // The pop appears only for a positive value, and only if the pool returns an object.
        if (value > 0)
        {
            ScoreNumber scoreNumber = ObjectPool.Get<ScoreNumber>("ScorePop");
            if (scoreNumber != null)
            {
                scoreNumber.Trigger("+" + value.ToString(), transform.position);
            }
        }
    }

    public override void Trigger(Vector3 point, Vector3 direction)
    {
        base.Trigger(point, direction);

        if (variant != null)
        {
            if (variant.sequentialSoundEffects)
            {
                // Wraps to the first clip once the index reaches the clip count, so a 3-clip
                // variant plays 0, 1, 2, 0 and so on.
                if (currentAudioIndex >= variant.triggerAudio.Length) { currentAudioIndex = 0; }
                AudioManager.PlaySFXClip(variant.triggerAudio[currentAudioIndex++], 1f);
            }
            else
            {
                AudioManager.PlaySFXClip(variant.triggerAudio, 1f);
            }
        }
        TrackingManager.Track(TrackingManager.Type.DeluxePickups);
        ScoreManager.AddScore(ScoreManager.ScoreType.DeluxePickups, 0);
    }
    void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawSphere(transform.position, 0.5f);
    }
}
