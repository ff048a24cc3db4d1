/*
 * Drives one crew member's model: each public action fires a matching animator trigger and plays
 * its clip, level-up events are filtered to this member, and taps play a short reaction unless the
 * UI is blocking input. The return from a mission waits in a coroutine that OnDisable stops.
 * Sounds are skipped along with the triggers when no Animator is assigned.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class CrewMemberModelController : MonoBehaviour {
    public CrewMemberType member;

    public Animator anim;
    public AudioSource audioSource;

    public ParticleSystem[] particles;

    [Header("AudioClips")]
    public AudioClip elevatorUp;
    public AudioClip elevatorDown;
    public AudioClip sendOnMission;
    public AudioClip returnFromMission;
    public AudioClip levelUp;
    public AudioClip tap;

    private Coroutine returnFromMissionWaiter;

    /// <summary>
    /// Subscribed only while enabled, so inactive models ignore level-ups.
    /// </summary>
    private void OnEnable() {
        CrewEvents.crewLevelUp += LevelUp;
    }

    private void OnDisable() {
        if (returnFromMissionWaiter != null) {
            StopCoroutine(returnFromMissionWaiter);
        }

        CrewEvents.crewLevelUp -= LevelUp;
    }

    public void GoingUpTheElevator() {
        Debug.Log("MEMBER " + member.ToString() + " :: Going up the elevator");

        if (anim != null) {
            anim.SetTrigger("GoingUpTheElevator");
            PlaySFX(elevatorUp);
        }
    }

    public void GoingDownTheElevator() {
        Debug.Log("MEMBER " + member.ToString() + " :: Going down the elevator");

        if (anim != null) {
            anim.SetTrigger("GoingDownTheElevator");
            PlaySFX(elevatorDown);
        }
    }

    public void SendOnMission() {
        Debug.Log("MEMBER " + member.ToString() + " :: Send the member on mission");

        if (anim != null) {
            anim.SetTrigger("SendOnMission");
            PlaySFX(sendOnMission);
        }
    }

    /// <summary>
    /// The handle is kept so OnDisable can stop a pending return; the trigger and sound fire after
    /// delay seconds.
    /// </summary>
    public void ReturnFromMission(float delay) {
        returnFromMissionWaiter = StartCoroutine(DelayReturnFromMission(delay));
    }

    IEnumerator DelayReturnFromMission(float delay) {
        yield return new WaitForSeconds(delay);
        Debug.Log("MEMBER " + member.ToString() + " :: Member return from mission");
        returnFromMissionWaiter = null;

        if (anim != null) {
            anim.SetTrigger("ReturnFromMission");
            PlaySFX(returnFromMission);
        }
    }

    /// <summary>
    /// Every subscribed model receives each event; only the matching member reacts.
    /// </summary>
    public void LevelUp(CrewMemberType member) {
        if (this.member == member) {
            Debug.Log("MEMBER " + this.member.ToString() + " :: Member Level up");

            if (anim != null) {
                anim.SetTrigger("LevelUp");
                PlaySFX(levelUp);
            }
        }
    }

    private void OnMouseUp() {
        if (UIManager.uiBlockingInput || CrewScreen.crewFullScreenPanelShowing) {
            return;
        }

        if (anim != null) {
            // Cross-fades into the OnMouseUp state on layer 0 over 0.1 of normalized transition
            // time, starting it from its beginning.
            anim.CrossFade("OnMouseUp", 0.1f, 0, 0f);
            PlaySFX(tap);
        }
    }

    /// <summary>
    /// The current sound is always stopped first, so a null clip silences the source; the
    /// AudioSource is fetched from this object when none is assigned.
    /// </summary>
    private void PlaySFX(AudioClip clip) {
        if (!audioSource) { audioSource = GetComponent<AudioSource>(); }

        audioSource.Stop();
        if (clip != null) {
            audioSource.clip = clip;
            audioSource.Play();
        }
    }

    private void OnPlayParticleFX() {
        Debug.Log("Play Particles : " + particles.Length);

        for (int i = 0; i < particles.Length; i++) {
            particles[i].Play();
        }
    }
}
