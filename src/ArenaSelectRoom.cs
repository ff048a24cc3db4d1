/*
 * Shows and hides a 3D arena-selection scene in response to UI events. An atArena event shows the
 * room, tells the arena panel which arena is selected and places the camera, and a leftArena event
 * hides the room. While the room is shown, its camera replaces the locker-room camera. Planet
 * rotation is switched off when the camera tweens in toward the level-select target, and switched
 * back on after the camera tweens out to the position captured in Awake. Awake subscribes to both
 * events and then deactivates the room, so it stays hidden until the first atArena event.
 */
using UnityEngine;
using DG.Tweening;
using Backend;

public class ArenaSelectRoom : MonoBehaviour {
    public Camera cam;
    public PlanetRotator planetRotator;
    public Transform levelSelectCamTarget;

    /// <summary>
    /// Cached on first access of arenaPanel from UIManager's career screen, so later reads skip the
    /// lookup.
    /// </summary>
    ArenaPanel m_arenaPanel;
    public ArenaPanel arenaPanel {
        get {
            if (m_arenaPanel == null)
                m_arenaPanel = UIManager.instance.careerScreen.arenaPanel;
            return m_arenaPanel;
        }
    }

    Vector3 camOrgPos = default;

    private void Awake() {
        cam.gameObject.SetActive(false);
        gameObject.SetActive(false);

        UIEvents.atArena += OnAtArena;
        UIEvents.leftArena += OnLeftArena;

        // Recorded once, before any tween, as the zoomed-out home position; ZoomOut tweens back
        // here and compares against it.
        camOrgPos = cam.transform.position;
    }

    void OnDestroy() {
        UIEvents.atArena -= OnAtArena;
        UIEvents.leftArena -= OnLeftArena;
    }

    public void OnAtArena(int arenaIdx, bool jumpToLevelSelect = false) {
        if (arenaPanel.arenaSelectRoom == null)
            arenaPanel.arenaSelectRoom = this;

        arenaPanel.UpdateSelectedArena(arenaIdx);
        Show(arenaIdx);

        // A false flag starts the camera at the level-select target and tweens out to camOrgPos. A
        // true flag starts at camOrgPos and tweens in to the target.
        if (jumpToLevelSelect == false) {
            cam.transform.position = levelSelectCamTarget.position;
            ZoomOut(); //zoom out 
        } else {
            cam.transform.position = camOrgPos;
            ZoomIn();
        }
    }
    
    public void OnLeftArena() {
        Hide();
    }

    public void ZoomIn() {
        planetRotator.rotationEnabled = false;
        cam.transform.DOMove(levelSelectCamTarget.position, 0.4f);
    }

    public void ZoomOut() {
        // The tween is skipped when the camera already sits at camOrgPos, so updatePlanetDisplays
        // is left unchanged in that case.
        if (cam.transform.position != camOrgPos) {
            planetRotator.updatePlanetDisplays = true; // dont update prior, causes breakpoint of getting player reward before UpdateRewards is ran
            // After the 0.4 s move, planet display updates are turned back off and rotation is
            // re-enabled.
            cam.transform.DOMove(camOrgPos, 0.4f).OnComplete(delegate {
                planetRotator.updatePlanetDisplays = false;
                planetRotator.rotationEnabled = true;
            });
        }
    }

    public void Show(int arenaIdx) {
        planetRotator.Init();
        gameObject.SetActive(true);
        planetRotator.rotationEnabled = true;

        if (LockerRoomCamera.instance != null) { 
            LockerRoomCamera.instance.SetActive(false);
        }
        cam.gameObject.SetActive(true);

        planetRotator.Show(arenaIdx);
    }

    public void Hide() {
        if (LockerRoomCamera.instance != null) {
            LockerRoomCamera.instance.SetActive(true);
        }
        planetRotator.rotationEnabled = false;

        cam.gameObject.SetActive(false);
        gameObject.SetActive(false);
    }
}
