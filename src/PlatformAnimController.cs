/*
 * Drives the "Intro" and "Outro" clips of a legacy Animation component. PlayIntro plays the intro
 * and waits its length. If a callback is set, it then invokes the callback and plays the outro.
 * Reset poses the intro's first frame and cancels any pending wait.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlatformAnimController : MonoBehaviour
{
    public Animation anim;
    [HideInInspector]
    public System.Action introCompleteCallback;

    private Coroutine completeWaiter;
    

    public void Reset()
    {
        // Rewinding and zeroing both speeds, then playing, sampling and stopping, freezes the
        // object on intro frame 0 without animating.
        anim["Outro"].time = 0;
        
        anim["Outro"].speed = 0;
        anim["Intro"].time = 0;
        anim["Intro"].speed = 0;
        anim.Play("Intro");
        anim.Sample();
        anim.Stop();
        if (completeWaiter != null)
        {
            StopCoroutine(completeWaiter);
        }
    }

    public void PlayIntro()
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
        anim["Intro"].speed = 1;
        anim.Play("Intro");

        // The coroutine handle is kept so that Reset can cancel a pending completion.
        completeWaiter = StartCoroutine(IntroComplete(anim["Intro"].length));
    }

    IEnumerator IntroComplete(float delay)
    {
        yield return new WaitForSeconds(delay);

        // The outro plays only when a callback is set, and it starts right after the callback
        // returns.
        if (introCompleteCallback != null)
        {
            introCompleteCallback();
            anim["Outro"].speed = 1;
            anim.Play("Outro");
        }
    }
}
