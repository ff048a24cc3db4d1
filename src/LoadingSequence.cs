/*
 * Moves the locker-room platform through a loading pipe in stages. Start raises it to
 * sequenceStartTarget, Stop waits a mode-dependent delay and raises it to sequenceEndTarget, and
 * ExitDuration seconds later the pipe and platform are deactivated. Each stage raises
 * GameEvents.LoadingPipeEvent, and every static member works through the one registered instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class LoadingSequence : MonoBehaviour
{
  private static LoadingSequence instance;

  [Header("Animation values")]
  public float entryDuration = 1f;
  public float exitDuration = 2f;
  [Tooltip("The time it takes for the character to move up the pipe towards the exit")]
  public float exitPreparationDuration = 1f;
  [Tooltip("An optional time to delay the exit move")]
  public float exitDelay = 0f;
  [Tooltip("An optional time to delay the exit move in VS modes")]
  public float exitDelayVS = 5f;
  [Tooltip("An optional time to delay the exit move in Endless modes")]
  public float exitDelayEndless = 5f;

  private CharacterPlatform platform = null;

  public GameObject loadingPipe = null;

  public Transform sequenceStartTarget;
  public Transform sequenceEndTarget;

  private Tween platformTween = null;

  void Awake()
  {
    // Only the first instance to awake registers, but Unity's bool test is also false for a
    // destroyed object, so a later one can take over.
    if(!instance)
      instance = this;
  }

  public static void Start()
  {
    if(instance)
    {
      Debug.Log("<color=white>LoadingSequence.Start</color>");
      instance.StartSequence();
    }
  }

  public static void Stop()
  {
    if (instance)
    {
      Debug.Log("<color=white>LoadingSequence.Stop</color>");

      // A positive delay runs MoveToExit from a coroutine whose remaining time other code can read
      // or change through WaitTime.
      if(ExitDelay > 0f)
      {
        instance.StartCoroutine(instance.Wait(ExitDelay, instance.MoveToExit));
      }
      else
      {
        instance.MoveToExit();
      }
    }
  }

  public static void ShowPlatformGhost(Backend.Model.CustomizationModel customizationModel)
  {
    if (!instance.platform)
    {
      instance.platform = LockerRoomManger.Platform;
    }

    if (instance.platform != null)
    {
      Debug.Log("LoadingSequence.ShowPlatformGhost: Applying customization");
      instance.platform.playerPreview.gameObject.SetActive(true);
      instance.platform.playerPreview.rig.Hide();
      instance.platform.playerPreview.ApplyCustomization(customizationModel);

      // The rig stays hidden while the customization applies and is revealed after a 2-second
      // Wait.
      instance.StartCoroutine(instance.Wait(2f, () => { Debug.Log("LoadingSequence.ShowPlatformGhost: Ghost is ready, show it!"); instance.platform.playerPreview.rig.Show(); instance.platform.playerPreview.TriggerSpawnEffect(); instance.platform.playerPreview.rig.ShowProjectile(); }));
      GameManager.Player.rig.SetTrigger("LoadingVersus");
    }
  }

  public static void HidePlatformGhost()
  {
    if(instance != null)
      {
      if (!instance.platform)
      {
        instance.platform = LockerRoomManger.Platform;
      }
      if (instance.platform != null)
      {
        instance.platform.playerPreview.rig.Hide();
        instance.platform.playerPreview.rig.HideProjectile();

        instance.platform.playerPreview.gameObject.SetActive(false);
      }
    }
  }

  private void StartSequence()
  {
    Debug.Log("<color=white>LoadingSequence.StartSequence</color>");
    platform = LockerRoomManger.Platform;
    if (platform != null && platform.gameObject.activeInHierarchy)
    {
      loadingPipe.SetActive(true);
      // Only the platform's Y is tweened, over EntryDuration. When it lands, OnSequenceStarted
      // raises Entered and plays the loading-tube voice clip.
      platformTween = platform.transform.DOMoveY(sequenceStartTarget.position.y, EntryDuration).OnComplete(OnSequenceStarted);

      GameEvents.LoadingPipeEvent(GameEvents.LoadingPipeStatus.Entering);

      platform.platformAudio.Play();
      GameManager.Player.rig.SetTrigger("Loading");

      AudioManager.SetChannelVolume(AudioManager.MusicChannel.Primary, 0f, 3f);
      AudioManager.SetChannelVolume(AudioManager.MusicChannel.Secondary, 0f, 3f);
    }
    else
    {
      // We got no active platform, let the sequence end instantly without any movment.
      GameEvents.LoadingPipeEvent(GameEvents.LoadingPipeStatus.Exited);
    }
  }

  private void OnSequenceStarted()
  {
    Debug.Log("<color=white>LoadingSequence.OnSequenceStarted</color>");

    GameEvents.LoadingPipeEvent(GameEvents.LoadingPipeStatus.Entered);

    AudioManager.PlayVoiceClip(AudioLibrary.Category.LoadingTube);
  }

  private void MoveToExit()
  {
    Debug.Log("<color=white>LoadingSequence.MoveToExit</color>");

    // Without an active platform the move is skipped, but ExitSequence still raises Exiting and,
    // later, Exited.
    if (platform != null && platform.gameObject.activeInHierarchy)
    {
      platformTween = platform.transform.DOMoveY(sequenceEndTarget.position.y, ExitPreparationDuration).SetEase(Ease.InQuad).OnComplete(ExitSequence);

      GameEvents.LoadingPipeEvent(GameEvents.LoadingPipeStatus.PrepareExit);
    }
    else
    {
      ExitSequence();
    }
  }

  private void ExitSequence()
  {
    Debug.Log("<color=white>LoadingSequence.ExitSequence</color>");
    // OnSequenceEnded is scheduled by name, so renaming it stops the pipe being deactivated and
    // Exited from firing.
    Invoke("OnSequenceEnded", ExitDuration);

    // reset the rotation for the rotator script
    if (platform != null && platform.gameObject.activeInHierarchy)
    {
      platform.platformRotator.ResetRotation();
    }

    GameEvents.LoadingPipeEvent(GameEvents.LoadingPipeStatus.Exiting);
  }

  private void OnSequenceEnded()
  {
    Debug.Log("<color=white>LoadingSequence.OnSequenceEnded</color>");
    loadingPipe.SetActive(false);

    // kill the platform once it's all done
    if (platform)
    {
      platform.platformAudio.Stop();
      platform.gameObject.SetActive(false);
    }

    GameEvents.LoadingPipeEvent(GameEvents.LoadingPipeStatus.Exited);
  }

  private float waitTime = -1f;

  /// <summary>
  /// Counts waitTime down by Time.deltaTime each frame, so the wait holds while the time scale is
  /// 0. The callback runs on the first frame the count reaches zero or below, and waitTime then
  /// returns to -1. All running Waits share and decrement this one field.
  /// </summary>
  private System.Collections.IEnumerator Wait(float delay, System.Action callback)
  {
    waitTime = delay;
    yield return new WaitWhile(() => { waitTime -= Time.deltaTime;return waitTime > 0; });
    callback();
    waitTime = -1f;
    yield return null;
  }

  /// <summary>
  /// Each duration getter falls back to a fixed value without an instance. ExitPreparationDuration
  /// falls back to 2, although its field defaults to 1.
  /// </summary>
  public static float EntryDuration
  {
    get { if (instance) { return instance.entryDuration; } else { return 1f; } }
  }

  public static float ExitDuration
  {
    get { if (instance) { return instance.exitDuration; } else { return 2f; } }
  }

  public static float ExitPreparationDuration
  {
    get { if (instance) { return instance.exitPreparationDuration; } else { return 2f; } }
  }

  public static float ExitDelay
  {
    get {
      if (instance) {
        // Career boss levels, non-qualifying League races and Versus use exitDelayVS, and Endless
        // uses exitDelayEndless. For example, a qualifying League race breaks out of the switch
        // and returns exitDelay.
        switch (GameManager.CurrentGameMode) {
          case GameManager.GameModes.Career:
            if (Backend.Services.CareerService.CurrentLevelType == Backend.Model.CareerModel.Level.Type.Boss)
            {
              return instance.exitDelayVS;
            }
            break;
          case GameManager.GameModes.League:
            if (!Backend.Services.TournamentService.IsQualifying)
            {
              return instance.exitDelayVS;
            }
            break;
          case GameManager.GameModes.Versus: return instance.exitDelayVS;
          case GameManager.GameModes.Endless: return instance.exitDelayEndless;
        }

        return instance.exitDelay;
      }
      else
        return 0f;
    }
  }

  /// <summary>
  /// Reads -1 when idle. Setting zero or less makes a running Wait invoke its callback on the next
  /// frame.
  /// </summary>
  public static float WaitTime
  {
    get { return instance.waitTime; }
    set { instance.waitTime = value; }
  }
}
