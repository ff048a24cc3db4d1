/*
 * Handles the standard pickup. Init spawns the environment's standard variant as a child.
 * OnAttractStart shows a pooled score pop with the game mode's Pickups event value. Trigger plays
 * audio, then records a Pickups tracking event and score entry.
 */
using UnityEngine;

public class StandardPickup : Pickup
{
    /// <summary>
    /// Shared by every standard pickup, so sequential sounds carry on across pickups; it is
    /// separate from SpecialPickup's index.
    /// </summary>
    public static int currentAudioIndex;

    protected override void Init()
    {
        base.Init();

        variant = Instantiate(EnvironmentManager.StandardPickup, transform);
    }

    public override void OnAttractStart()
    {
        int value = GameMode.Current.GetEventValue(TrackingManager.Type.Pickups);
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
                // Wraps to the first clip once the index reaches the clip count, so clips play in
                // a repeating cycle.
                if (currentAudioIndex >= variant.triggerAudio.Length) { currentAudioIndex = 0; }
                AudioManager.PlaySFXClip(variant.triggerAudio[currentAudioIndex++], 1f);
            }
            else
            {
                AudioManager.PlaySFXClip(variant.triggerAudio, 1f);
            }
        }
        TrackingManager.Track(TrackingManager.Type.Pickups);
        ScoreManager.AddScore(ScoreManager.ScoreType.Pickups, 0);
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawSphere(transform.position, 0.5f);
    }
}
