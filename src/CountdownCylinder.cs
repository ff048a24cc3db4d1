/*
 * Runs the level's start countdown on a cylinder whose texture holds one number per row, then
 * flashes a go sign and two arrows. Activated and Restart events call Setup, which caches
 * per-renderer materials and makes the number, go, arrow and bloom quads transparent; a Countdown
 * event calls StartCountdown, so Setup must have run first. Each step scrolls one texture row
 * across the cylinder while fading its tint, and a coroutine flashes the matching number quad and
 * bloom. The scroll tween's completion callback starts the next step, and once the count drops
 * below zero ShowGo reports completion to the current level data.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class CountDownCylinder : MonoBehaviour {

	public int textureRows = 4;
	/// <summary>
	/// Index of the texture row being shown; it is decremented before each step, so it ends at -1
	/// when the numbers are done.
	/// </summary>
	private int cnt = 4;

	public Renderer numQuadRenderer, goQuadRenderer, leftArrowQuadRenderer, rightArrowQuadRenderer, bloomQuadRenderer;
	public AudioSource audioSource;
	private Renderer rend;
	private Material mat;
	private Coroutine quadFadeWaiter;

	private Tween uvTween, fadeInTween, fadeOutTween, numQuadTween, bloomTween, leftArrowTween, rightArrowTween, goScaleTween;
	private Sequence goSequence;

	private Material numQuadMat, goQuadMat, arrowQuadMat, bloomMaterial;

	/// <summary>
	/// UV height of one texture row, set to 1 / textureRows when a countdown starts.
	/// </summary>
	private float rowPerc = 1f;

	private void OnEnable() {
		// listen to level events
		GameEvents.levelEvent += OnLevelEvent;
	}

	private void OnDisable() {
		// stop listening to level events
		GameEvents.levelEvent -= OnLevelEvent;
	}

	/// <summary>
	/// Only Activated, Countdown and Restart have any effect; the other event types are ignored.
	/// </summary>
	private void OnLevelEvent(GameEvents.LevelEventType type) {
		switch (type) {
			case GameEvents.LevelEventType.Activated:
				Setup();
				break;
			case GameEvents.LevelEventType.Intro:
				break;
			case GameEvents.LevelEventType.Countdown:
				StartCountdown();
				break;
			case GameEvents.LevelEventType.Start:
				break;
			case GameEvents.LevelEventType.Restart:
				Debug.Log("Count Down : Restart");
				Setup();
				break;
			case GameEvents.LevelEventType.Checkpoint:
				break;
			case GameEvents.LevelEventType.Complete:
				break;
		}
	}

	/// <summary>
	/// Materials are fetched only on the first call, and Renderer.material returns a per-renderer
	/// instance, so tint changes here do not reach other objects using the same asset.
	/// </summary>
	private void Setup() {
		cnt = 4;

		if (rend == null) {
			rend = GetComponent<Renderer>();
		}

		if (mat == null) {
			mat = rend.material;
		}

		if (numQuadMat == null) {
			numQuadMat = numQuadRenderer.material;
		}

		if (goQuadMat == null) {
			goQuadMat = goQuadRenderer.material;
		}

		if (arrowQuadMat == null) {
			// The right arrow is given the left arrow's material, so the single GoFade write to
			// arrowQuadMat fades both arrows together.
			arrowQuadMat = leftArrowQuadRenderer.material;
			// this is just to reduce draw calls
			rightArrowQuadRenderer.material = arrowQuadMat;
		}

		if (bloomMaterial == null) {
			bloomMaterial = bloomQuadRenderer.material;
		}

		bloomMaterial.SetColor("_Color", ColorUtil.ClearWhite);
		arrowQuadMat.SetColor("_TintColor", ColorUtil.ClearWhite);
		goQuadMat.SetColor("_TintColor", ColorUtil.ClearWhite);
		numQuadMat.SetColor("_TintColor", ColorUtil.ClearWhite);
	}

	private void StartCountdown() {
		Debug.Log("Start Countdown");

		// Stops the coroutine and tweens left over from an earlier countdown so that a restarted
		// count does not overlap them.
		if (quadFadeWaiter != null) {
			StopCoroutine(quadFadeWaiter);
		}

		if (uvTween != null) {
			uvTween.Kill();
		}

		if (goSequence != null) {
			goSequence.Kill();
		}

		if (numQuadTween != null) {
			numQuadTween.Kill();
		}

		if (bloomTween != null) {
			bloomTween.Kill();
		}

		if (leftArrowTween != null) {
			leftArrowTween.Kill();
		}

		if (rightArrowTween != null) {
			rightArrowTween.Kill();
		}

		if (goScaleTween != null) {
			goScaleTween.Kill();
		}

		// With textureRows 4, rowPerc is 0.25 and the first step decrements cnt to 3, so rows at v
		// offsets 0.75, 0.5, 0.25 and 0 are shown before cnt reaches -1.
		cnt = textureRows;
		rowPerc = 1f / textureRows;

		rend.enabled = true;

		if (audioSource.isPlaying) {
			audioSource.Stop();
		}

		audioSource.Play();

		JumpToNextNumber();
	}

	private void JumpToNextNumber(float delay = 0f) {

		cnt--;

		if (cnt >= 0) {
			float time = .5f;

			// Offset x is reset to 0 and tweened to 1 over 0.5 s with InQuart, scrolling the row
			// across once; when it finishes, the callback runs the next step.
			mat.mainTextureOffset = new Vector2(0f, cnt * rowPerc);
			uvTween = mat.DOOffset(new Vector2(1f, cnt * rowPerc), time).SetDelay(delay).SetEase(Ease.InQuart).OnComplete(() => {
				JumpToNextNumber();
			});

			mat.SetColor("_TintColor", ColorUtil.ClearWhite);

			if (fadeInTween != null) {
				fadeInTween.Kill();
			}

			if (fadeOutTween != null) {
				fadeOutTween.Kill();
			}

			// With time 0.5, the tint fades in to half alpha from about 0.167 s to 0.333 s and
			// fades out from about 0.333 s to 0.5 s, ending as the scroll ends.
			fadeInTween = mat.DOColor(ColorUtil.GetWhite(0.5f), "_TintColor", time * 0.333333f).SetDelay(delay + time * 0.333333f).SetEase(Ease.InExpo);
			fadeOutTween = mat.DOColor(ColorUtil.ClearWhite, "_TintColor", time * 0.33333f).SetDelay(delay + time * 0.666666f);

			quadFadeWaiter = StartCoroutine(DelayQuadFade(delay + time * 0.666666f, time));

		} else {
			rend.enabled = false;
			ShowGo();
		}
	}

	private void EnableInput() {
		InputEvents.InputEnabledEvent(true);

	}

	private IEnumerator DelayQuadFade(float delay, float time) {
		yield return new WaitForSeconds(delay);
		numQuadMat.SetColor("_TintColor", ColorUtil.GetWhite(0.5f));
		// Picks a quarter of the number texture from cnt: 3 gives (0.5, 1), 2 gives (0, 0.5), 1
		// gives (0.5, 0.5) and 0 gives (0, 0); cnt has not changed yet, because the next decrement
		// happens at 0.5 s.
		numQuadMat.mainTextureOffset = new Vector2(cnt % 2f * .5f, Mathf.FloorToInt((cnt + 1) / 2f) * .5f);
		numQuadTween = numQuadMat.DOColor(ColorUtil.ClearWhite, "_TintColor", time * 0.66666f);
		bloomMaterial.SetColor("_Color", Color.white);
		bloomTween = bloomMaterial.DOColor(ColorUtil.ClearWhite, "_Color", time * 0.66666f);
	}

	private void ShowGo() {
		goSequence = DOTween.Sequence();

		// After a third of a second the sequence calls CountdownComplete, and the go flashes begin
		// at the same moment.
		goSequence.AppendInterval(1f * 1f / 3f);
		goSequence.AppendCallback(CountdownComplete);
		// Each pair of tweens snaps GoFade to 0.4, holds it for 0.1 s, then fades it to 0 over 0.2
		// s; four flashes take 1.2 s in total.
		goSequence.Append(DOTween.To(() => GoFade, x => { GoFade = x; }, 0.4f, 0f).SetEase(Ease.OutQuad));
		goSequence.AppendInterval(1f / 10f);
		goSequence.Append(DOTween.To(() => GoFade, x => { GoFade = x; }, 0f, 0.2f).SetEase(Ease.OutQuad));
		goSequence.Append(DOTween.To(() => GoFade, x => { GoFade = x; }, 0.4f, 0f).SetEase(Ease.OutQuad));
		goSequence.AppendInterval(1f / 10f);
		goSequence.Append(DOTween.To(() => GoFade, x => { GoFade = x; }, 0f, 0.2f).SetEase(Ease.OutQuad));
		goSequence.Append(DOTween.To(() => GoFade, x => { GoFade = x; }, 0.4f, 0f).SetEase(Ease.OutQuad));
		goSequence.AppendInterval(1f / 10f);
		goSequence.Append(DOTween.To(() => GoFade, x => { GoFade = x; }, 0f, 0.2f).SetEase(Ease.OutQuad));
		goSequence.Append(DOTween.To(() => GoFade, x => { GoFade = x; }, 0.4f, 0f).SetEase(Ease.OutQuad));
		goSequence.AppendInterval(1f / 10f);
		goSequence.Append(DOTween.To(() => GoFade, x => { GoFade = x; }, 0f, 0.2f).SetEase(Ease.OutQuad));

		// The scale tween waits the same third of a second so that the go quad stretches while the
		// first flash starts.
		goScaleTween = goQuadRenderer.transform.DOScale(new Vector3(1.5f, 1.2f, 1f) ,0.3f).SetDelay(1f * 1f / 3f);

		leftArrowTween = leftArrowQuadRenderer.transform.DOLocalMoveY(0f ,0.5f);
		rightArrowTween = rightArrowQuadRenderer.transform.DOLocalMoveY(0f ,0.5f);
	}

	public void CountdownComplete() {
		LevelManager.CurrentLevelData.OnCountdownComplete();
	}

	/// <summary>
	/// Reads the go quad's alpha; setting it tints the arrows at 0.2352941 of that value, so 0.4
	/// gives about 0.094.
	/// </summary>
	public float GoFade {
		get { return goQuadMat.GetColor("_TintColor").a; }
		set {
			goQuadMat.SetColor("_TintColor", ColorUtil.GetWhite(value));
			arrowQuadMat.SetColor("_TintColor", ColorUtil.GetWhite(value * 0.2352941f) );
		}
	}
}
