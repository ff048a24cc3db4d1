/*
 * Fires the Animator's "Unlock" trigger animDelay seconds after a request and hands completion
 * back to a stored callback. A request made while the object is inactive is remembered and
 * replayed from Update once it becomes active. AnimComplete invokes that callback; nothing in this
 * class calls it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class PlanetLockHolder : MonoBehaviour {
    public Animator anim;
    public float animDelay = 1f;

    Action animCompleteCallback;
    bool playAnimWhenActive;

    public void PlayUnlockAnimation(Action animCompleteCallback) {
        this.animCompleteCallback = animCompleteCallback;

        if (gameObject.activeInHierarchy)
            StartCoroutine(DelayUnlockAnimation(animDelay));
        else
            playAnimWhenActive = true;
    }

    IEnumerator DelayUnlockAnimation(float delay) {
        yield return new WaitForSeconds(delay);
        // The Animator controller must define a trigger named "Unlock".
        anim.SetTrigger("Unlock");
    }

    public void AnimComplete() {
        if (animCompleteCallback != null)
            animCompleteCallback();
    }

    private void Update() {
        if (playAnimWhenActive && gameObject.activeInHierarchy) {
            playAnimWhenActive = false;
            PlayUnlockAnimation(animCompleteCallback);
        }
    }
}
