/*
 * Drives a timed hazard beam through phases read off the simulation frame counter: on for
 * onFrames, then a quiet stretch, then a warning stretch with start effects, then on again. Init
 * converts the timings from seconds to fixed-step frames. stateFrame records the frame each phase
 * began, and every check measures elapsed frames from it. A level Start event resets the cycle and
 * applies startActive. EnableLaser and DisableLaser switch the beam object, the paired effect
 * objects and the audio, while VisuallyDisable keeps the beam hidden but leaves the timing
 * running.
 */
using static Backend.Services;
using UnityEngine;
using UnityEngine.Events;

public class Laser : LevelTriggerBase {

	[Header("Laser components")]
	public AudioSource audioSource;
	public Transform laser;
	public Transform leftClamp;
	public Transform rightClamp;
	[Header("Laser effects")]
	public GameObject leftEffectStart;
	public GameObject leftEffectLoop;
	public GameObject leftEffectStop;
	public GameObject rightEffectStart;
	public GameObject rightEffectLoop;
	public GameObject rightEffectStop;
	public AudioClip startSFX;
	public AudioClip loopSFX;
	public AudioClip stopSFX;
	[Header("Laser settings")]
	public float laserDepth = 2f;
	public float laserHeight = 0.4f;
	public float clampOffset;
	public float laserOffset;
	public bool startActive = true;
	public float offTime = 2.0f;
	public float onTime = 1.0f;
	public float warningTime = 1.0f;
	public bool isActive = true;

	/// <summary>
	/// Set by VisuallyDisable and cleared only by Reset; while set, EnableLaser and the warning cue
	/// do nothing.
	/// </summary>
	private bool visuallyDisabled;
	private bool warningActive;
	/// <summary>
	/// Simulation frame at which the current phase began; Reset sets it to 0, so the first phase is
	/// timed from frame 0.
	/// </summary>
	private int stateFrame;

	/// <summary>
	/// These are defaults only; Init replaces all three from the second-based settings.
	/// </summary>
	private int onFrames = 60;
	private int offFrames = 120;
	private int warningFrames = 60;

	protected override void Init() {
		base.Init();
		isActive = startActive;
		// Seconds become fixed-step frames, e.g. 1.5 s at 60 updates per second gives 90 frames.
		onFrames = Mathf.RoundToInt(onTime / Time.fixedDeltaTime);
		offFrames = Mathf.RoundToInt(offTime / Time.fixedDeltaTime);
		warningFrames = Mathf.RoundToInt(warningTime / Time.fixedDeltaTime);
	}

	void OnEnable() {
		LevelEvents.levelTriggerEvent += OnLevelTriggerEvent;
	}

	void OnDisable() {
		LevelEvents.levelTriggerEvent -= OnLevelTriggerEvent;
	}

	/// <summary>
	/// Only Start acts here: Reset turns everything off and clears stateFrame, then startActive
	/// decides whether the beam comes on at once.
	/// </summary>
	void OnLevelTriggerEvent(LevelEvents.LevelTriggerType type) {
		switch (type) {
			case LevelEvents.LevelTriggerType.Intro:
				break;
			case LevelEvents.LevelTriggerType.Countdown:
				break;
			case LevelEvents.LevelTriggerType.Start:
				Reset();
				isActive = startActive;
				if (isActive)
					EnableLaser();
				break;
			case LevelEvents.LevelTriggerType.Finish:
				break;
		}
	}

	/// <summary>
	/// Runs every rendered frame but times phases in simulation frames, so a switch happens on the
	/// first Update at or past the threshold; nothing advances while Enabled is false.
	/// </summary>
	private void Update() {
		if (Enabled) {
			if (isActive) {
				// Turn off if active duration is exceeded
				if (SimulationManager.SimulationFrame - stateFrame >= onFrames) {
					stateFrame = SimulationManager.SimulationFrame;
					// Clearing the flag makes the next off period begin with the quiet stretch
					// rather than the warning.
					warningActive = false;
					isActive = false;
					DisableLaser();
				}
			}
			else if (warningActive) {
				// Turn on if warning time is exceeded
				if (SimulationManager.SimulationFrame - stateFrame >= offFrames - warningFrames) {
					// The whole off period totals offFrames: offFrames 120 and warningFrames 60
					// give 60 quiet frames, then 60 warning frames. If warningFrames is larger,
					// the difference is negative and the beam comes on at the next Update after
					// the warning starts.
					stateFrame = SimulationManager.SimulationFrame;
					isActive = true;
					EnableLaser();
				}
			}
			else {
				// Quiet stretch: once warningFrames have passed, the start effects and clip play
				// as a cue (unless visually disabled) and the warning stretch begins.
				if (SimulationManager.SimulationFrame - stateFrame >= warningFrames) {
					stateFrame = SimulationManager.SimulationFrame;

					if (!visuallyDisabled) {
						audioSource.PlayOneShot(startSFX);
						EnableEmission(true, leftEffectStart);
						EnableEmission(true, rightEffectStart);
					}

					warningActive = true;
				}
			}
		}
	}

	void UpdateLaser() {
		Vector3 localScale = transform.localScale;
		float scale = (1f / localScale.x);

		Vector3 clampScale = new Vector3(1f, 1f, scale);
		Vector3 clampPosition = Vector3.right * (localScale.z * 0.5f + clampOffset * scale);
		leftClamp.localPosition = -clampPosition;
		leftClamp.localScale = clampScale;

		rightClamp.localPosition = clampPosition;
		rightClamp.localScale = clampScale;

		float length = transform.localScale.x * scale - laserOffset * scale;
		laser.localScale = new Vector3(laserDepth, laserHeight, length);
	}

	/// <summary>
	/// Leaves the beam off with stateFrame at 0; the caller decides whether to turn it back on, as
	/// the Start event does.
	/// </summary>
	public override void Reset() {
		base.Reset();
		stateFrame = 0;
		visuallyDisabled = false;
		isActive = false;
		DisableLaser();
	}

	/// <summary>
	/// This only hides the beam; isActive and the timers keep cycling in Update.
	/// </summary>
	public override void VisuallyDisable() {
		base.VisuallyDisable();
		visuallyDisabled = true;
		DisableLaser();
	}

	public void EnableLaser() {
		// Returning here also skips the tutorial below, so a visually disabled laser never shows
		// it.
		if (visuallyDisabled)
			return;

		laser.gameObject.SetActive(true);
		EnableEmission(true, leftEffectLoop);
		EnableEmission(true, rightEffectLoop);
		EnableEmission(false, leftEffectStop);
		EnableEmission(false, rightEffectStop);
		// The loop clip replaces the source's clip; DisableLaser stops it and plays the stop clip
		// as a one-shot.
		audioSource.clip = loopSFX;
		audioSource.loop = true;
		audioSource.Play();

		// On the first activation in Endless mode, the flag is set before the popup so the popup
		// appears once. The game stays paused until the popup's OK button calls
		// GameManager.Resume.
		if (GameManager.CurrentGameMode == GameManager.GameModes.Endless &&
			!UserService.User.tutorialModel.laserTutorial) {
			UserService.User.tutorialModel.SetFlag("laserTutorial", true);

			PopupManager.PopupOptions options = new PopupManager.PopupOptions {
				imageId = "lasers"
			};

			PopupManager.Show("ID_POPUP_TUTORIAL_LASERS_HEADER", "ID_POPUP_TUTORIAL_LASERS_DESCRIPTION", "ID_POPUP_OK", GameManager.Resume, PopupManager.PopupTypes.Information, 710, options);
			GameManager.Pause();
		}
	}

	/// <summary>
	/// There is no visuallyDisabled check here, so the stop effects and stop clip run on every
	/// call, including calls from Reset and VisuallyDisable.
	/// </summary>
	public void DisableLaser() {
		laser.gameObject.SetActive(false);
		EnableEmission(false, leftEffectStart);
		EnableEmission(false, rightEffectStart);
		EnableEmission(false, leftEffectLoop);
		EnableEmission(false, rightEffectLoop);
		EnableEmission(true, leftEffectStop);
		EnableEmission(true, rightEffectStop);

		audioSource.Stop();
		audioSource.PlayOneShot(stopSFX);
	}

	public bool IsActive {
		get {
			return isActive;
		}
	}

	/// <summary>
	/// Effect slots left unassigned are skipped.
	/// </summary>
	void EnableEmission(bool enable, GameObject system) {
		if (system != null)
			system.SetActive(enable);
	}

}
