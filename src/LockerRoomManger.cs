/*
 * Runs the locker-room scene: it subscribes to game, UI, loading-pipe and loot-crate events in
 * Awake and reacts to them. It switches between the gameplay and locker-room views, moves the
 * locker-room camera to a target for each screen, and creates and fills one loot crate.
 * SnapToLockerRoom is the entry point: it shows the room, puts the player on the platform and
 * plays the intro move. The loading-pipe statuses Entering, Entered, Exiting and Exited take the
 * room back down in that order. Camera moves take CamAt callbacks that hand control to the
 * matching UI screen once the camera arrives.
 */
using UnityEngine;
using DG.Tweening;
using Backend;
using Backend.Model;
using System.Collections.Generic;
using System.Collections;
using static Backend.Services;
using Lorviro;

/// <summary>
/// The static instance is set in Init, not in Awake, so the static getters return null until Start
/// or a first snap has run.
/// </summary>
public class LockerRoomManger : MonoBehaviour {
    public static LockerRoomManger instance;
    public LockerRoomCamera lockerRoomCamera;
    public GameObject lockerRoomHolder;
    public Transform lootCratePosition;
    public Animator lootCrateDoors;
    public Light lockerRoomLight;
    /// <summary>
    /// Seconds over which the locker-room light fades to black when the pipe reports Entering.
    /// </summary>
    float toLoadingPipeAnimTime = 1f;

    [Header("Prefabs")]
    public GameObject lootCratePrefab;

    public CharacterPlatform platform;
    public CrewMemberHolder crewMemberHolder;
    public LootCrateIngameScreen lootCrateIngameScreen;
    public GameObject shareBackground;

    public delegate void ShowNextLootcrateEvent();
    public static event ShowNextLootcrateEvent showNextLootcrateEvent;
    /// <summary>
    /// Lets other code ask for the next crate without holding a reference; when nothing is
    /// subscribed the call does nothing.
    /// </summary>
    public static void InvokeShowNextLootcrateEvent() {
        if (showNextLootcrateEvent != null) showNextLootcrateEvent();
    }

    /// <summary>
    /// Makes Init run once, whether it is first called from Start or from SnapToLockerRoom.
    /// </summary>
    bool           initialized;
    /// <summary>
    /// Set by SnapToLockerRoom and cleared only by the pipe's Entered step; the screen handler uses
    /// it to tell a first arrival after a level from a return from another screen.
    /// </summary>
    bool           isInLockerRoom;
    /// <summary>
    /// Colour restored to the level light on Exiting; it is white, not a value captured from the
    /// light.
    /// </summary>
    Color          levelLightStartColor = Color.white;
    Color          LockerRoomLightStartColor;
    IBCamera       gameplayCamera;
    MIMPlayer      character;
    /// <summary>
    /// Captured once in Init and restored on each snap, so the platform starts every visit from the
    /// same place.
    /// </summary>
    Vector3        characterPlatformStartPos;
    bool           runAnimations;
    LootCrateController lootCrateController;

    /// <summary>
    /// Removes the same six handlers Awake adds, so static events stop calling this component once
    /// it is disabled.
    /// </summary>
    void OnDisable() {
        GameEvents.levelLoadEvent -= OnLevelLoadEvent;
        GameEvents.loadingPipeEvent -= OnLoadingPipeEvent;
        UIEvents.crewMemberChanged -= OnCrewMemberChanged;
        UIEvents.showUIScreenEvent -= OnShowUIScreenEvent;
        showNextLootcrateEvent -= ShowNextLootcrate;
        LootCrateController.OnLootCrateOpenComplete -= OnLootCrateOpenComplete;
    }
    /// <summary>
    /// Subscribing in Awake, before Start, means events fired during startup already reach the
    /// handlers; those handlers call SnapToLockerRoom, which runs Init itself.
    /// </summary>
    void Awake() {
        GameEvents.levelLoadEvent      += OnLevelLoadEvent;
        GameEvents.loadingPipeEvent    += OnLoadingPipeEvent;
        UIEvents.crewMemberChanged     += OnCrewMemberChanged;
        UIEvents.showUIScreenEvent     += OnShowUIScreenEvent;
        LootCrateController.OnLootCrateOpenComplete += OnLootCrateOpenComplete;
        showNextLootcrateEvent         += ShowNextLootcrate;
        LevelEvents.InvokeLockerRoomActiveEvent(true);
    }

    void Start() {
        Init();
    }

    /// <summary>
    /// Captures the start values before anything changes them, then hides the room, platform, pipe
    /// and camera until a snap.
    /// </summary>
    void Init() {
        if (initialized)  return;
        instance = this;

        Debug.Log("Initialize lockerroom");

        initialized                 = true;
        lockerRoomCamera.Init();
        characterPlatformStartPos   = platform.transform.localPosition;
        // Kept so the fade to black on Entering can be undone on Entered and again on each snap.
        LockerRoomLightStartColor   = lockerRoomLight.color;
        // gameplayCamera is only assigned here when a level light exists; the pipe's Exited step
        // falls back to IBCamera.current.
        if (LevelDirectionalLight.exists) {
            gameplayCamera              = IBCamera.current;
        }


        lockerRoomHolder.SetActive(false);
        platform.gameObject.SetActive(false);
        LoadingPipe.SetActive(false);
        lockerRoomCamera.SetActive(false);
    }

    // snap into view for lockerroom and instantly start everything
    public void SnapToLockerRoom() {
        // A second call while already in the room is ignored until the pipe's Entered step clears
        // the flag.
        if (isInLockerRoom) return;
        isInLockerRoom              = true;
        runAnimations               = true;

        // Covers a snap that arrives before Start has run.
        Init();

        platform.transform.localPosition = characterPlatformStartPos;
        character = GameManager.Player;

        character.Reset();
        character.rig.Show();

        // Only when a level light exists is the gameplay scene darkened, its camera switched off,
        // the stadium hidden and the player parented to the platform at local zero; otherwise the
        // player keeps its current parent.
        if (LevelDirectionalLight.exists) {
            LevelDirectionalLight.color = Color.black;
            gameplayCamera.EnableCamera(false);
            StadiumHolder.SetActive(false);
            character.transform.SetParent(platform.characterTransform);
            character.SetPosition(Vector3.zero, true);
        }

        lockerRoomLight.color       = LockerRoomLightStartColor;
        lockerRoomHolder.SetActive(true);
        platform.gameObject.SetActive(true);
        lockerRoomCamera.Reset();
        lockerRoomCamera.SetActive(true);
        LoadingPipe.SetActive(false);

        // setup character
        character.rig.HideSuitEffect();
        character.rig.SetBool("Floating", false);
        character.rig.SetBool("IsSad", false);
        character.rig.SetTrigger("Idle");
        character.rig.ShowProjectile();
        GameManager.GameState = GameManager.State.LockerRoom;

        lockerRoomCamera.IntroCameraMove(null, 1.5f, 0f);

        // character and platform setup
        var mimPos      = platform.characterTransform.localPosition;
        var mimRot      = platform.characterTransform.localEulerAngles;
        platform.characterTransform.localPosition = new Vector3(0f, -3f, 0f);
        platform.characterTransform.localEulerAngles = new Vector3(0f, 167f, 0f);
        character.rig.HideEmoteObject(0);
        character.rig.SetTrigger("LockerRoomIntro");
        platform.characterTransform.DOLocalRotate(mimRot, 1f).SetDelay(0.5f).SetEase(Ease.OutBack).OnComplete(() => { platform.platformRotator.SetOrgRotation(); });
        platform.characterTransform.DOLocalMove(mimPos, 1f).SetDelay(0.5f).SetEase(Ease.OutBack);
    }



    /// <summary>
    /// Entering moves the camera over the entry duration while the light fades over 1 s. Entered
    /// hides the room, resets the light for the next snap and clears isInLockerRoom. Exiting and
    /// Exited use the character and camera set during a snap.
    /// </summary>
    void OnLoadingPipeEvent(GameEvents.LoadingPipeStatus status) {
        switch (status) {
            case GameEvents.LoadingPipeStatus.Entering:
                lockerRoomCamera.MoveToLoadingPosition(null, LoadingSequence.EntryDuration);
                lockerRoomLight.DOColor(Color.black, toLoadingPipeAnimTime);
                break;
            case GameEvents.LoadingPipeStatus.Entered:
                isInLockerRoom = false;
                lockerRoomLight.color = LockerRoomLightStartColor;
                lockerRoomHolder.SetActive(false);
                GameManager.GameState     = GameManager.State.Loading;
                break;
            case GameEvents.LoadingPipeStatus.PrepareExit:
                break;
            case GameEvents.LoadingPipeStatus.Exiting:
                lockerRoomCamera.MoveToGameCamera(null, LoadingSequence.ExitDuration, 0f);
                LevelDirectionalLight.color = levelLightStartColor;
                // Parenting to GameManager.tr and then to null leaves the character at the scene
                // root, off the platform, before its position is reset to zero.
                character.transform.SetParent(GameManager.tr);
                character.transform.SetParent(null);
                character.SetPosition(Vector3.zero, true);
                break;
            case GameEvents.LoadingPipeStatus.Exited:
                lockerRoomCamera.SetActive(false);
                // gameplayCamera may still be unset if Init ran when no level light existed.
                if (gameplayCamera == null) gameplayCamera = IBCamera.current;
                gameplayCamera.EnableCamera(true);
                // Unloading comes last, after the gameplay camera is back on.
                LevelManager.UnloadLevel("LockerRoom");
                break;
        }
    }

    void OnShowUIScreenEvent(UIEvents.UIScreen uiScreen) {
        switch (uiScreen) {
            case UIEvents.UIScreen.LockerRoomScreen:
                // A user who has not watched the intro gets a snap plus the intro, unless skipping
                // is defined.
                if (!UserService.GetUser().tutorialModel.watchedIntro && !Defines.skipIntroAndTutorials) {
                    SnapToLockerRoom();
                    ShowIntro();
                } else {
                    // Not yet in the room means the first arrival after a level; a ticket balance
                    // of zero or less first prompts the push popup.
                    if (!isInLockerRoom) {
                        // First time in the lockerroom after level
                        if (UserService.User.GetBalance(Currency.Tickets) <= 0) {
                            PushHelper.AskForTicketsPushPopup(null);
                        }
                        SnapToLockerRoom();
                    } else {
                        // Returning from another screen while already in the room: release the
                        // crate camera and the drag overlay, then move the camera back;
                        // CamAtLockerRoom hides the crate when the camera arrives.
                        if (lootCrateController != null) {
                            lootCrateController.ReleaseCamera();
                            UIManager.instance.overlayScreen.RemoveItem(OverlayScreen.OverlayType.LootCrateDrag);
                        }
                        lockerRoomCamera.MoveToResetPosition(CamAtLockerRoom, 0f);
                        crewMemberHolder.Hide();
                    }

                    if (DailyBonusesService.claimedToday) {
                        UIManager.instance.topBarScreen.currencyOverlay.UpdateData();
                    }

                    UIManager.instance.topBarScreen.ticketOverlay.UpdateData();
                }
                break;
            case UIEvents.UIScreen.PlayMenu:
                if (!isInLockerRoom) SnapToLockerRoom();
                lockerRoomCamera.MoveToCareerTarget(CamAtPlayMenu, 1f);
                break;
            case UIEvents.UIScreen.CareerScreen:
                if (!isInLockerRoom) SnapToLockerRoom();
                // Coming from PlayMenu, the camera is already at the career target, so no second
                // move is started.
                if (UIEvents.previousScreen != UIEvents.UIScreen.PlayMenu) {
                    lockerRoomCamera.MoveToCareerTarget(CamAtCareer, 0f);
                }
                break;
            case UIEvents.UIScreen.TournamentScreen:
                // The tournament and events screens only set the game state and move no camera.
                GameManager.GameState = GameManager.State.LockerRoom;
                break;
            case UIEvents.UIScreen.EventsScreen:
                GameManager.GameState = GameManager.State.LockerRoom;
                break;
            case UIEvents.UIScreen.CrewScreen:
                crewMemberHolder.Show();
                lockerRoomCamera.MoveToCrewTarget(CamAtCrewMember);
                break;
            case UIEvents.UIScreen.LootCrateScreen:
                FetchLootCrate();
                break;
            case UIEvents.UIScreen.CustomizationScreen:
                lockerRoomCamera.MoveToCustomizationTarget(CamAtCustomization);
                break;
            case UIEvents.UIScreen.SettingsScreen:

                break;
            case UIEvents.UIScreen.ShareScreen:
                lockerRoomCamera.MoveToSharePoseTarget(CamAtShareMenu);
                break;
            case UIEvents.UIScreen.HudScreen:
                break;
            case UIEvents.UIScreen.PauseScreen:
                break;
            case UIEvents.UIScreen.ResultScreen:
                break;
            case UIEvents.UIScreen.DebugScreen:
                break;
            case UIEvents.UIScreen.TutorialScreen:
                break;
            case UIEvents.UIScreen.LoadingScreen:
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// The watched flag is set before anything plays. In stealth or skip mode the camera is turned
    /// on and LockerRoomScreen is shown at once, with no intro level.
    /// </summary>
    public void ShowIntro() {
        UserService.User.tutorialModel.SetFlag("watchedIntro", true);
        if (!Defines.stealthMode && !Defines.skipIntroAndTutorials) {
            UIEvents.introActiveEvent += OnIntroActiveEvent;
            LevelManager.LoadIntro();

        } else {
            lockerRoomCamera.SetActive(true);
            UIEvents.InvokeShowUIScreenEvent(UIEvents.UIScreen.LockerRoomScreen, true);
        }
    }

    /// <summary>
    /// Removes itself when the intro ends, so the Intro level is unloaded once for each ShowIntro
    /// call.
    /// </summary>
    void OnIntroActiveEvent(bool active) {
        if (!active) {
            UIEvents.introActiveEvent -= OnIntroActiveEvent;
            LevelManager.UnloadLevel("Intro");
            lockerRoomCamera.SetActive(true);
            UIEvents.InvokeShowUIScreenEvent(UIEvents.UIScreen.LockerRoomScreen, true);
        }
    }

    //FADE
    public static void ShowShareBackground() {
        // Starts at alpha 0 and fades to 1 over 0.4 s after a 0.4 s delay. Renderer.material gives
        // this renderer its own material instance, so the shared asset is not changed.
        if (!instance) return;
        instance.shareBackground.SetActive(true);
        Material mat = instance.shareBackground.GetComponent<Renderer>().material;
        mat.SetColor("_Color", new Color32(255, 255, 255, 0));
        mat.DOFade(1f, 0.4f).SetDelay(0.4f);
    }

    public static void HideShareBackground() {
        // Fades out over 0.4 s and deactivates the background only when the tween completes.
        if (!instance) return;
        Material mat = instance.shareBackground.GetComponent<Renderer>().material;
        mat.DOFade(0f, 0.4f).OnComplete(() => { instance.shareBackground.SetActive(false); });
    }

    void OnCrewMemberChanged(string memberID) { }

    /// <summary>
    /// On an aborted load, the screen event may already snap; if so, the explicit snap then returns
    /// at its isInLockerRoom check.
    /// </summary>
    void OnLevelLoadEvent(string levelId, GameEvents.LevelLoadStatus type) {
        switch (type) {
            case GameEvents.LevelLoadStatus.Ready:
                break;
            case GameEvents.LevelLoadStatus.Aborted:
                UIEvents.InvokeShowUIScreenEvent(UIEvents.UIScreen.LockerRoomScreen, true);
                SnapToLockerRoom();
                break;
        }
    }

    #region Camera were at
    /// <summary>
    /// Runs when the camera reaches the reset position.
    /// </summary>
    void CamAtLockerRoom() {
        if (lootCrateController != null) {
            lootCrateController.Hide();
        }
        lootCrateIngameScreen.Hide(false);
    }

    /// <summary>
    /// Makes sure a crate exists, shows the screen in its loading state, moves the camera and asks
    /// for crates; the answer arrives in HandleLootCratesResponse.
    /// </summary>
    public void FetchLootCrate() {
        if (lootCrateController == null) {
            CreateLootCrate();
        }

        lootCrateIngameScreen.Show(false);
        lootCrateIngameScreen.OnLootCratesLoading();
        lockerRoomCamera.MoveToLootCrateTarget(CamAtLootCrate);
        LootService.GetLootCrates(HandleLootCratesResponse);
    }

    /// <summary>
    /// Uses the cached crate list. shouldShow comes from the controller's canShowNewLootCrate, so a
    /// crate that is still fading in is not replaced. For example, with 3 cached crates and
    /// canShowNewLootCrate true, crates[0] is set, the volume goes to 1 and the camera resets.
    /// </summary>
    public void ShowNextLootcrate() {
        var crates = LootService.GetCrates();
        Debug.Log("give me another loot crate please? " + crates.Count);

        bool shouldShow = true;

        if(lootCrateController != null) {
            shouldShow = lootCrateController.canShowNewLootCrate;
        }

        if (crates.Count > 0) {
            if (lootCrateController == null) {
                CreateLootCrate();
            }

            // show the lootcrate if another one wont fade in
            if (shouldShow) {
                lootCrateController.SetData(crates[0]);
                lootCrateController.FadeVolume(1f);
            }
        } 
        if(shouldShow) {
            lootCrateController.ResetCamera();
        }
        lootCrateIngameScreen.Show(false);
        lootCrateIngameScreen.UpdateLabel();
    }

    /// <summary>
    /// With at least one crate, the first one is shown. With none, each non-empty trail ID is
    /// marked as seen and the map is cleared, so those notifications are not raised again.
    /// </summary>
    void HandleLootCratesResponse(List<LootCrateModel> crates) {
        Debug.Log("Got " + crates.Count + " lootcrates");
        if (crates.Count > 0) {
            lootCrateController.SetData(crates[0]);
            lootCrateController.FadeVolume(1f);
            lootCrateController.Show(false);
        } else {
            if (LootService.trailIDs.Count > 0) {
                foreach (var item in LootService.trailIDs.Keys) {
                    var trailID = LootService.trailIDs[item];
                    if (!string.IsNullOrEmpty(trailID)) {
                        HighlightTrailService.SetHaveSeenNotification(trailID);
                    }
                }
                LootService.trailIDs.Clear();
            }
        }
        lootCrateIngameScreen.Show(false);
        lootCrateIngameScreen.OnLootCratesLoaded();
    }

    IEnumerator DelayLootCrateCam() {
        yield return new WaitForEndOfFrame();
        lockerRoomCamera.MoveToLootCrateTarget(CamAtLootCrate);
    }

    /// <summary>
    /// Runs when the camera reaches the crate; it attaches the camera to the crate and then tells
    /// the loot-crate screen.
    /// </summary>
    void CamAtLootCrate() {
        lootCrateController.AttachCam();
        UIManager.instance.lootCrateScreen.CamAtLootCrate();
    }

    /// <summary>
    /// The crate is placed under lockerRoomHolder so it hides along with the room. Calling
    /// animator.Update(0) applies the animator's first pose at once, before the crate is first
    /// drawn. The crate's camera holder becomes the camera's crate target.
    /// </summary>
    void CreateLootCrate() {
        if (lootCrateController) return;

        GameObject prefab     = Instantiate(lootCratePrefab, lootCratePosition.position, lootCratePosition.rotation, lockerRoomHolder.transform);
        lootCrateController   = prefab.GetComponent<LootCrateController>();
        lootCrateController.lootCrateDoors = lootCrateDoors;
        lootCrateController.animator.Update(0f);
        lockerRoomCamera.lootCrateCamTarget = lootCrateController.cameraHolder;
    }

    /// <summary>
    /// A next crate is shown only while the loot-crate screen is the current screen.
    /// </summary>
    void OnLootCrateOpenComplete() {
        if (lootCrateController != null) {
            lootCrateController.OnOrbsCollected(true);
        }

        if(UIEvents.currScreen == UIEvents.UIScreen.LootCrateScreen) {
            ShowNextLootcrate();
        }
    }

    void CamAtCrewMember() {
        UIManager.instance.crewScreen.CamAtCrewMember();
    }

    void CamAtCustomization() {
        UIManager.instance.customizationScreen.CamAtCustomization();
    }

    void CamAtCareer() {
        UIManager.instance.careerScreen.CamAtCareer();
    }

    void CamAtPlayMenu() {
        UIManager.instance.playMenu.CamAtPlayMenu();
    }

    void CamAtShareMenu() {
        UIManager.instance.shareScreen.CamAtShareMenu();
    }
    #endregion

    #region Object getters
    /// <summary>
    /// Returns null when no instance has run Init.
    /// </summary>
    public static LockerRoomCamera Camera() {
        if (instance) return instance.lockerRoomCamera;
        return null;
    }

    public static Transform CharacterPosition {
        get {
            if (instance) return instance.platform.characterTransform;
            return null;
        }
    }

    public static CharacterPlatform Platform {
        get {
            return instance.platform;
        }
    }
    #endregion
}
