/*
 * Plays the shuttle's take-off and landing in response to crew events. Send-away waits 2.2 s and
 * then plays TakeOff with the hyperdrive shown; return plays Land at once. Each start stops a
 * pending end coroutine and resets first, so events that overlap restart the animation cleanly.
 * After 3 s the shuttle and hyperdrive are hidden and the animation rewound.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;

public class ShuttleModelController : MonoBehaviour {
    public Animation anim;
    public GameObject shuttle;
    public GameObject hyperDrive;

    [Header("Audio")]
    public AudioSource audioSource;
    public AudioClip   shuttleAway;
    public AudioClip   shuttleReturn;

    Vector3     startRotation;
    Coroutine   endAnimRoutine;

    /// <summary>
    /// Both objects stay hidden until an event plays them.
    /// </summary>
    void Awake() {
        shuttle.gameObject.SetActive(false);
        hyperDrive.gameObject.SetActive(false);
    }

    void OnEnable() {
        CrewEvents.shuttleSentAway += OnShuttleSentAway;
        CrewEvents.shuttleReturn += OnShuttleReturn;
    }
    void OnDisable() {
        CrewEvents.shuttleSentAway -= OnShuttleSentAway;
        CrewEvents.shuttleReturn -= OnShuttleReturn;
    }

    void OnShuttleSentAway() {
        StartCoroutine(DelaySendShuttle());        
    }

    /// <summary>
    /// The delay coroutine is not tracked, so two quick send-away events each start a take-off.
    /// </summary>
    IEnumerator DelaySendShuttle() {
        yield return new WaitForSeconds(2.2f);
        SendAwayShuttle();
    }

    void OnShuttleReturn() {
        ReturnShuttle();
    }

    void SendAwayShuttle() {
        // Cuts short an earlier animation before the new one starts.
        if (endAnimRoutine != null) {
            StopCoroutine(endAnimRoutine);
            ResetShuttle();
        }

        audioSource.PlayOneShot(shuttleAway);
        shuttle.gameObject.SetActive(true);
        anim.Play("TakeOff");
        hyperDrive.gameObject.SetActive(true);
        endAnimRoutine = StartCoroutine(EndAnim());
    }

    void ReturnShuttle() {
        if (endAnimRoutine != null) {
            StopCoroutine(endAnimRoutine);
            ResetShuttle();
        }

        audioSource.PlayOneShot(shuttleReturn);
        shuttle.gameObject.SetActive(true);
        anim.Play("Land");
        endAnimRoutine = StartCoroutine(EndAnim());
    }

    IEnumerator EndAnim() {
        yield return new WaitForSeconds(3f);
        ResetShuttle();
        // Cleared so the next start skips its reset step.
        endAnimRoutine = null;
    }

    void ResetShuttle() {
        anim.Rewind("TakeOff");
        anim.Stop();
        shuttle.gameObject.SetActive(false);
        hyperDrive.gameObject.SetActive(false);
    }
}
