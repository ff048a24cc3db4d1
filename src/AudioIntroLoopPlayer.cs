/*
 * Plays an intro clip once and then switches to a looping clip on the same AudioSource, with
 * optional linear DOTween fades on start and stop. Play starts startClip and a coroutine that
 * waits startClip.length seconds before swapping in loopClip with looping on. Stop cancels that
 * coroutine and either stops at once or fades out first. The playing flag blocks repeated Play or
 * Stop calls. KillTweens runs first in both, so fades never overlap. orgVolume, read in Awake, is
 * both the fade-in target and the restore level.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class AudioIntroLoopPlayer : MonoBehaviour {
	public AudioClip startClip;
	public AudioClip loopClip;
	public float fadeInTime;
	public float fadeOutTime;
	
	private AudioSource audioSource;
	private bool       playing;
	private float      orgVolume = 1;

	private Coroutine  startWaiter;
	private Tween      fadeInTween;
	private Tween      fadeOutTween;

	void Awake() {
		audioSource = GetComponent<AudioSource>();
		orgVolume = audioSource.volume;
	}

	public void Play() {
		if (playing) return;

		KillTweens();
		
		if (fadeInTime > 0) {
			audioSource.volume = 0f;
			fadeInTween = audioSource.DOFade(orgVolume, fadeInTime).SetEase(Ease.Linear);
		}
		
		audioSource.clip = startClip;
		audioSource.loop = false;
		audioSource.Play();

		startWaiter = StartCoroutine(StartClipReay(startClip.length));

		playing = true;
	}
	
	
	 public IEnumerator StartClipReay(float delay) {
            yield return new WaitForSeconds(delay);
            
            startWaiter = null;

            audioSource.clip = loopClip;
            audioSource.loop = true;
            audioSource.Play();
        }

	public void Stop() {
		if (!playing) return;

		KillTweens();
		
		// Without this, a Stop during the intro would still let the coroutine start loopClip
		// afterwards.
		if (startWaiter != null) StopCoroutine(startWaiter);
		
		if (fadeOutTime > 0f) {
			// playing stays true until the fade ends, so Play is ignored during a fade-out. The
			// volume is set back to its original level once the fade ends and playback stops.
			fadeOutTween = audioSource.DOFade(0f, fadeOutTime).SetEase(Ease.Linear).OnComplete(FadeOutComplete);
		}
		else {
			playing = false;
			audioSource.Stop();
		}
	}

	private void FadeOutComplete() {
		playing = false;
		audioSource.Stop();
		audioSource.volume = orgVolume;
	}
	
	private void KillTweens() {
		if (fadeInTween != null)  fadeInTween.Kill();
		if (fadeOutTween != null) fadeOutTween.Kill();
		fadeInTween  = null;
		fadeOutTween = null;
	}
}
