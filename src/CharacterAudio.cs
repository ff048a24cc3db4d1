using UnityEngine;

/// <summary>
/// Sound effects of the motor-driven character (CharacterMotor), played on its own audio source: a
/// charge loop that runs from StartCharge to StopCharge, and one-shot clips over it. A missing clip
/// plays nothing.
/// </summary>
public class CharacterAudio : MonoBehaviour
{
    public AudioSource audioSource;

    public AudioClip chargeLoop;
    public AudioClip charged;
    public AudioClip hitGround;
    public AudioClip shot;
    public AudioClip teleport;

    public void StartCharge()
    {
        if (chargeLoop == null)
        {
            return;
        }

        audioSource.clip = chargeLoop;
        audioSource.loop = true;
        audioSource.Play();
    }

    /// <summary>Stops the charge loop if it is what the source plays.</summary>
    public void StopCharge()
    {
        if (audioSource.clip == chargeLoop)
        {
            audioSource.Stop();
            audioSource.loop = false;
        }
    }

    public void PlayChargedSFX()
    {
        PlayOneShot(charged);
    }

    public void PlayHitGroundSFX()
    {
        PlayOneShot(hitGround);
    }

    public void PlayShotSFX()
    {
        PlayOneShot(shot);
    }

    public void PlayTeleportSFX()
    {
        PlayOneShot(teleport);
    }

    private void PlayOneShot(AudioClip clip)
    {
        if (clip != null)
        {
            audioSource.PlayOneShot(clip);
        }
    }
}
