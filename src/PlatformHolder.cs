/*
 * Drives the start platform that carries the player during a level intro. It listens to level and
 * UI events while enabled. The Intro event places the platform at the current checkpoint, puts the
 * player on its anchor and starts the intro animation. Update then pins the player to that anchor
 * every frame until the animator's completion callback, a level Activated event or the locker-room
 * screen clears the running flag. Start gives each listed renderer the environment's
 * start-platform material.
 */
using UnityEngine;

public class PlatformHolder : MonoBehaviour {

    public static Material runtimeMaterial;

    public PlatformAnimController platformAnimator;
    public MIMCharacterBase character;
    public Transform characterPos;
    public Renderer[] renderers;
    public VisibilityChecker visibilityChecker;

    bool introRunning;

    void Awake()
    {
    }

    void Start () {
        // Without this callback, introRunning would stay true until the next reset event.
        platformAnimator.introCompleteCallback = IntroComplete;

        for(int i=0; i< renderers.Length; i++)
        {
            renderers[i].sharedMaterial = EnvironmentManager.StartPlatformMaterial;
        }
    }

    void OnEnable()
    {
        // Paired with the removals in OnDisable, so a disabled platform receives no events.
        GameEvents.levelEvent += OnLevelEvent;
        UIEvents.showUIScreenEvent += OnshowUIScreenEvent;
    }

    void OnDisable()
    {
        GameEvents.levelEvent -= OnLevelEvent;
        UIEvents.showUIScreenEvent -= OnshowUIScreenEvent;
    }

    private void OnshowUIScreenEvent(UIEvents.UIScreen uiScreen)
    {
        if (uiScreen != UIEvents.UIScreen.LockerRoomScreen) { return; }
        
        introRunning = false;
        platformAnimator.Reset();
    }

    void OnLevelEvent(GameEvents.LevelEventType type)
    {
        switch (type)
        {
            case GameEvents.LevelEventType.Activated:
                introRunning = false;
                platformAnimator.Reset();

                SetupMaterial();
                break;
            case GameEvents.LevelEventType.Intro:
                StartIntro();
                break;
            case GameEvents.LevelEventType.Start:
                break;
            case GameEvents.LevelEventType.Restart:
                break;
            case GameEvents.LevelEventType.Checkpoint:
                break;
            case GameEvents.LevelEventType.Complete:
                break;
        }
    }

    void SetupMaterial()
    {
    }

    void StartIntro()
    {
        Debug.Log("Start intro");
        character = GameManager.Player;


        Vector3 floorPos = LevelManager.CurrentLevelData.GetCheckpoint(false);
        // The platform sits below the checkpoint point by a fixed negative Y offset.
        transform.position = floorPos + new Vector3(0f, -0.127998f, 0f);

        character.SetPosition(characterPos.position, false);
        platformAnimator.PlayIntro();

        AudioManager.PlaySFXClip("intro", 1f);
        introRunning = true;
    }

    void Update()
    {
        if (introRunning)
        {
            // Re-applied every frame so the player follows the animated anchor.
            character.SetPosition(characterPos.position, false);
        }
    }

 	void IntroComplete() {
        introRunning = false;
    }

}
