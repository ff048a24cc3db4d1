/*
 * Moves the locker-room camera between fixed poses. Each MoveTo method first stops any running
 * motion, then tweens position and rotation toward a target Transform or back to the pose saved by
 * Init, and calls the given action when the rotation tween ends. Init must run first, because it
 * stores the singleton, the Camera component, the starting parent and the starting local pose.
 * MoveToGameCamera starts no tween: it fills fields that Update reads each frame to blend toward
 * the game camera. KillCamTweens is the shared stop step for both kinds of motion.
 */
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;
using Backend.Model;
using static Backend.Services;
using Lorviro;
public class LockerRoomCamera : MonoBehaviour {

	/// <summary>
	/// Set by Init, not Awake, and cleared in OnDestroy, so it is null until Init has run.
	/// </summary>
	public static LockerRoomCamera instance;

	public Transform crewCamTarget;
	public Transform customizationCamTarget;
	public Transform projectileCustomizationCamTarget;
	public Transform careerCamTarget;
	public Transform sharePoseCamTarget;
	public Transform introCamTarget;
	[HideInInspector]public Transform lootCrateCamTarget;

	private Transform startParent;
	private Camera cam;
	private Vector3 cameraStartPos;
	private Vector3 cameraStartRot;
	private Tween camMoveTween;
	private Tween camRotTween;

	/// <summary>
	/// The fields from here to elapsedTime hold the frame-driven move started by MoveToGameCamera
	/// and advanced in Update.
	/// </summary>
	private bool doManualTween;
	private float tweenDuration;
	private float tweenDelay;

	private Transform tweenTarget;
	private Vector3 startPosition;
	private Quaternion startRotation;
	private UnityAction onTweenStart;
	private UnityAction onTweenComplete;

	/// <summary>
	/// Counts the delay first, then is set back to 0 and counts the move itself.
	/// </summary>
	private float elapsedTime;

	public void Init() {
		instance = this;

		// These captured values are the home pose that Reset, MoveToResetPosition and
		// IntroCameraMove return to.
		startParent = transform.parent;
		cam = GetComponent<Camera>();
        cameraStartPos = transform.localPosition;
        cameraStartRot = transform.localEulerAngles;
    }

    private void OnDestroy()
    {
        instance = null;
    }

    public void Reset() {
        cam.fieldOfView = 60;
        // The parent is restored before the local values are written, so they are read relative to
        // the original parent.
        transform.parent = startParent;
        transform.localPosition = cameraStartPos;
        transform.localEulerAngles = cameraStartRot;
    }

    public void MoveToResetPosition(UnityAction completeAction, float delay = 0) {
        KillCamTweens();
        float animTime = 1f;

        // Assigning parent keeps the world pose, so the local tweens then start from where the
        // camera is now.
        transform.parent = startParent;
        camMoveTween = transform.DOLocalMove(cameraStartPos, animTime).SetDelay(delay).SetEase(Ease.OutQuart);
        // Both tweens share animTime, so hanging the callback on the rotation tween fires it when
        // the whole move ends.
        camRotTween = transform.DOLocalRotate(cameraStartRot, animTime).SetDelay(delay).SetEase(Ease.OutQuad).OnComplete(() => { completeAction(); });
    }

	public void MoveToLootCrateTarget(UnityAction completeAction) {
		KillCamTweens ();
		// Vector3 equality is approximate in Unity, so a camera already at the crate calls
		// completeAction at once, in the same call, with no tween.
		if(transform.position != lootCrateCamTarget.position) {
			float animTime = 0.8f;
			camMoveTween = transform.DOMove (lootCrateCamTarget.position, animTime).SetEase (Ease.InOutQuad);
			camRotTween = transform.DORotate (lootCrateCamTarget.eulerAngles, animTime).SetEase (Ease.OutQuad).OnComplete (() => {
				completeAction();
			});
		} else {
			completeAction();
		}
	}

    public void MoveToCrewTarget(UnityAction completeAction) {
        KillCamTweens();
        float animTime = 0.8f;

        camMoveTween = transform.DOMove(crewCamTarget.position, animTime).SetEase(Ease.InOutQuad);
        camRotTween = transform.DORotate(crewCamTarget.eulerAngles, animTime).SetEase(Ease.OutQuad).OnComplete(() => { completeAction(); });
    }

    public void MoveToCustomizationTarget(UnityAction completeAction) {
        KillCamTweens();
        float animTime = 1f;

        camMoveTween = transform.DOMove(customizationCamTarget.position, animTime).SetEase(Ease.OutQuart);
        camRotTween = transform.DORotate(customizationCamTarget.eulerAngles, animTime).SetEase(Ease.OutQuad).OnComplete(() => { completeAction(); });
    }

    public void MoveToProjectileCustomizationTarget(UnityAction completeAction) {
        KillCamTweens();
        float animTime = 1f;

        camMoveTween = transform.DOMove(projectileCustomizationCamTarget.position, animTime).SetEase(Ease.OutQuart);
        camRotTween = transform.DORotate(projectileCustomizationCamTarget.eulerAngles, animTime).SetEase(Ease.OutQuad).OnComplete(() => { completeAction(); });
    }

    public void MoveToSharePoseTarget(UnityAction completeAction) {
        KillCamTweens();
        float animTime = 1.5f;

        camMoveTween = transform.DOMove(sharePoseCamTarget.position, animTime).SetEase(Ease.OutQuart);
        camRotTween = transform.DORotate(sharePoseCamTarget.eulerAngles, animTime).SetEase(Ease.OutQuart).OnComplete(() => { completeAction(); });
    }

    /// <summary>
    /// Unlike the other targets, the duration can be passed in and defaults to one second.
    /// </summary>
    public void MoveToCareerTarget(UnityAction completeAction, float animTime = 1f) {
        KillCamTweens();

        camMoveTween = transform.DOMove(careerCamTarget.position, animTime).SetEase(Ease.InOutQuad);
        camRotTween = transform.DORotate(careerCamTarget.eulerAngles, animTime).SetEase(Ease.OutQuad).OnComplete(() => {  completeAction();});
    }

	public void MoveToLoadingPosition(UnityAction completeAction, float animTime) {
		KillCamTweens ();

        bool isUp = false;

        // isUp picks one of two fixed local poses. Career boss levels, Tutorial and League use the
        // raised pose. Events with 0 or 1 opponents also use it, while 2 or more do not. Training
        // mode forces the raised pose whatever the mode.
        if (GameManager.CurrentGameMode == GameManager.GameModes.Career)
        {
            CareerModel.Level level = CareerService.GetLevelByIndex(CareerService.CurrentArenaIndex, CareerService.CurrentLevelIndex);
            if (level.type == CareerModel.Level.Type.Boss)
            {
                isUp = true;
            }
        }
        else if (GameManager.CurrentGameMode == GameManager.GameModes.Tutorial || GameManager.CurrentGameMode == GameManager.GameModes.League)
        {
            isUp = true;
        }
        else if (GameManager.CurrentGameMode == GameManager.GameModes.Endless)
        {
            isUp = false;
        }
        else if (GameManager.CurrentGameMode == GameManager.GameModes.Events)
        {
            EventsMetaDataModel.EventData eventData = EventsService.MetaData.GetEventById(EventsService.CurrentEventId);
            EventsMetaDataModel.OpponentSettings oppSettings = eventData.GetGamePlaySettingsOfType(EventsMetaDataModel.GamePlaySettings.GPSettingsTypes.Opponents) as EventsMetaDataModel.OpponentSettings;
            if (oppSettings.opponentCount == 0)
                isUp = true;
            else if (oppSettings.opponentCount == 1)
                isUp = true;
            else
                isUp = false;
        }

        if (GameData.trainingMode)
        {
            isUp = true;
        }

        if (isUp)
        {
            // These local tweens are not stored in camMoveTween or camRotTween; KillCamTweens
            // stops them by killing every tween on the transform.
            transform.DOLocalRotate(new Vector3(-6f, 0, 0), animTime);
            transform.DOLocalMoveX(0, animTime);
            transform.DOLocalMoveY(-0.7f, animTime);
            transform.DOLocalMoveZ(-5, animTime).OnComplete(() =>
            {
                if (completeAction != null)
                {
                    completeAction.Invoke();
                }
            });
        }
        else
        {
            transform.DOLocalRotate(new Vector3(1.22f, 0, 0), animTime);
            transform.DOLocalMoveX(0.42f, animTime);
            transform.DOLocalMoveY(0.12f, animTime);
            transform.DOLocalMoveZ(-3.9f, animTime).OnComplete(() =>
            {
                if (completeAction != null)
                {
                    completeAction.Invoke();
                }
            });

        }

			
        // This tween targets the Camera, not the transform, so the DOKill in KillCamTweens does
        // not stop it.
        cam.DOFieldOfView (45, animTime);
	}

	public void MoveToGameCamera(UnityAction completeAction, float duration, float delay) {
		KillCamTweens ();

		tweenDelay = delay;
		tweenDuration = duration;
		// The target Transform is read again every frame in Update, so a moving game camera is
		// followed.
		tweenTarget = IBCamera.current.transform;
		onTweenComplete = completeAction;
		// Unparenting happens only once the delay has passed, so the world-space blend in Update
		// is not moved by a parent.
		onTweenStart = () => { transform.SetParent(null); };

		elapsedTime = 0;
		doManualTween = true;
	}

    /// <summary>
    /// Snaps to the intro pose in world space, reparents while keeping that pose, then tweens back
    /// to the saved local start pose.
    /// </summary>
    public void IntroCameraMove(UnityAction completeAction, float duration, float delay) {
		KillCamTweens ();
        transform.position = introCamTarget.position;
        transform.rotation = introCamTarget.rotation;
        transform.parent = startParent;
        camMoveTween = transform.DOLocalMove(cameraStartPos, duration).SetDelay(delay).SetEase(Ease.InOutCubic);
        camRotTween = transform.DOLocalRotate(cameraStartRot, duration).SetDelay(delay).SetEase(Ease.InOutCubic).OnComplete(() => {
            if (completeAction != null) {
                completeAction();
            }
        });
    }

	void Update() {
		if (doManualTween) {
			// A cleared duration or target, as KillCamTweens leaves them, makes the frame do
			// nothing.
			if (tweenDuration > 0 && tweenTarget != null) {
				// Example: delay 0.5. Time adds up until elapsedTime reaches 0.5. Both values then
				// go to 0, and the same frame falls through to start the move.
				if (tweenDelay > 0) {
					elapsedTime += Time.deltaTime;
					if (elapsedTime >= tweenDelay) {
						tweenDelay = 0;
						elapsedTime = 0;
					} else {
						return;
					}
				}

				// elapsedTime is exactly 0 only on the move's first frame, so the start pose is
				// taken after onTweenStart has unparented the camera.
				if (elapsedTime == 0) {
					if (onTweenStart != null) {
						onTweenStart ();
					}

					startPosition = transform.position;
					startRotation = transform.rotation;
				}

				// val is the eased fraction of tweenDuration used to blend from the saved start
				// pose toward the target's current pose.
				float val = MathUtils.EaseOutSine (elapsedTime, 0, 1, tweenDuration);
				transform.position = Vector3.Lerp (startPosition, tweenTarget.position, val);
				transform.rotation = Quaternion.Slerp (startRotation, tweenTarget.rotation, val);
				elapsedTime += Time.deltaTime;

				// Time is added after blending, so the frame that passes tweenDuration ends the
				// move and calls onTweenComplete once.
				if (elapsedTime >= tweenDuration) {
					doManualTween = false;

					if (onTweenComplete != null) {
						onTweenComplete ();
					}
				}
			}
		}
	}

	public void SetActive(bool value) {
		// The original parent is toggled as well as this object, so the whole rig shows or hides
		// together.
		startParent.gameObject.SetActive (value);
		this.gameObject.SetActive (value);
	}

	private void KillCamTweens() {
		if (camMoveTween != null) {
			camMoveTween.Kill ();
		}

		if (camRotTween != null) {
			camRotTween.Kill ();
		}

		// DOKill also stops untracked tweens on this transform. The manual move fields are then
		// cleared so Update stops blending.
		transform.DOKill ();

		doManualTween = false;
		tweenDelay = 0;
		tweenDuration = 0;
		tweenTarget = null;
		onTweenComplete = null;
	}
}
