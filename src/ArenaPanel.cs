/*
 * Runs an arena selection screen. Show refreshes the cached planet displays and plays the unlock
 * animation for the arena named by currUnlockedArenaId. It then sizes the page marker and marks
 * arenas that have highlight trails before rebuilding the info ribbon through UpdateSelectedArena.
 * Planet displays are created on demand by GetPlanetDisplay and call back into OnArenaClicked,
 * which passes the arena index to the level select panel and zooms the room in. selectedArenaIndex
 * and selectedArena keep the current choice between calls.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class ArenaPanel : ScreenBase {
    [Header("Arena Panel")]
    public LevelSelectPanel levelSelectPanel;
    public ArenaPositionInfoPanel infoPanel;
    public RectTransform touchArea;
    public PageMarker pageMarker;

    [Header("Prefabs")]
    public GameObject planetDisplayPrefab;

	[Header("Info Ribbon")]
	public GameObject comingSoonLabel;
	public LocalizedText arenaName;
	public LocalizedText arenaDescription;
	public GameObject particles1;
	public GameObject particles2;

	[Header("Misc")]
	public TextButton playButton;
	public TextButton payToSkipButton;
	public TextButton doubleTextButton;

    [Header("Audio")]
    public AudioClip arenaChangedClip;
	public AudioClip arenaSelectedClip;
	
	[HideInInspector]
	public ArenaSelectRoom arenaSelectRoom;
	private string selectedArena;
	[HideInInspector]
	public string currUnlockedArenaId = string.Empty;

    List<PlanetDisplay> planetPrefabsCache = new List<PlanetDisplay>();
    /// <summary>
    /// A value of -1 means no arena is selected, and UpdateSelectedArena compares against it to
    /// skip repeated updates.
    /// </summary>
    int selectedArenaIndex = -1;

    public override void Init() {
        infoPanel.Init();
        pageMarker.Init();
    }

    void OnlevelDataSynced() {

    }

    override public void Show(bool instant = false) {
        base.Show(instant);
		if (arenaSelectRoom != null)
		{
			arenaSelectRoom.ZoomOut();
		}
		payToSkipButton.gameObject.SetActive(false);
		playButton.gameObject.SetActive(true);
		doubleTextButton.gameObject.SetActive(false);

		int maxPlanets = planetPrefabsCache.Count;
        for(int i = 0; i<maxPlanets; i++)
        {
            planetPrefabsCache[i].UpdateData();

            // The id is checked for every cached display and cleared at the end of Show, so the
            // animation plays on a single Show only.
            if (!String.IsNullOrEmpty(currUnlockedArenaId) && planetPrefabsCache[i].GetArenaId() == currUnlockedArenaId)
            {
                planetPrefabsCache[i].PlayUnlockAnimation();
            }
        }

		var arenas = Backend.Services.CareerService.Career.arenas;
        var arenasLength = arenas.Length;
        
        pageMarker.SetMaxPages(arenasLength + 2);
        pageMarker.ClearHighlightMarkers();
        
		for(int i = 0; i<arenasLength; i++)
        {
            if (Backend.Services.HighlightTrailService.ArenaHaveTrail(arenas[i].id))
            {
                pageMarker.SetHighlightMarker(i);
            }
        }


        // Passing -1 reloads the arena at selectedArenaIndex when one was chosen before. If
        // selectedArenaIndex is still -1, the early return in UpdateSelectedArena leaves the
        // ribbon unchanged.
        UpdateSelectedArena(-1);

        UIEvents.InvokeMenuTutorialEvent(UIEvents.MenuTutorialEventIdentifiers.AtArenas);
		currUnlockedArenaId = string.Empty;
	}

    override public void Hide(bool instant = false) {
        base.Hide(instant);
		// Turns off the "ArenaUnlocking" input blocker whenever the panel hides.
		UIManager.SetInputBlocker("ArenaUnlocking", false);
	}

    public void UpdateSelectedArena( int index ) {
        Backend.Model.CareerModel.Arena arena = null; ;

        // Selecting the same index again skips the ribbon refresh and the change sound.
        if(index == selectedArenaIndex) {
            return;    
        }
        
        if(index >= 0) {
            arena = Backend.Services.CareerService.GetArenaByIndex(index);

            // If no arena exists at this index, the index is not stored, and the coming-soon
            // branch below resets it to -1.
            if(arena != null)
                selectedArenaIndex = index;
            
        } else if (!string.IsNullOrEmpty(selectedArena)) {
            arena = Backend.Services.CareerService.GetArenaByIndex(selectedArenaIndex);
        }
        
        if(arena != null) {
            selectedArena = arena.id;
            Debug.Log("Update data to arena : " + selectedArena);
            comingSoonLabel.SetActive(false);
            arenaName.key = "ID_" + selectedArena + "_NAME";
            arenaName.gameObject.SetActive(true);
            arenaDescription.key = "ID_" + selectedArena + "_PLANET_NAME";
            arenaDescription.gameObject.SetActive(true);
            infoPanel.SetData(selectedArenaIndex);

            // The arena stays locked unless Defines.ignoreLevelLock is set or the career service
            // returns a progression for it.
            playButton.disabled = Defines.ignoreLevelLock ? false : Backend.Services.CareerService.GetArenaProgression(selectedArena) == null;

            if (playButton.disabled)
            {
                playButton.SetText("ID_LOCKED");
            } else
            {
                playButton.SetText("ID_SELECT_ARENA");
            }
            
        } else {
            infoPanel.SetData(-1);
            selectedArenaIndex = -1;
            selectedArena = string.Empty;
            comingSoonLabel.SetActive(true);
            Debug.Log("Update data to arena : Comming soon");
            arenaName.gameObject.SetActive(false);
            arenaDescription.gameObject.SetActive(false);
			playButton.disabled = true;
			playButton.SetText("ID_LOCKED");
		}

        // With no arena found, selectedArenaIndex is -1, so the marker shows the requested index.
        // For example, asking for index 7 with no arena there highlights page 7 with the
        // coming-soon ribbon.
        pageMarker.SetSelectedIndex(selectedArenaIndex <= -1 ? index : selectedArenaIndex);
        AudioManager.PlayUIClip (arenaChangedClip, 1);
    }

    public void OpenSelectedArena()
    {
        // Does nothing until an arena has been selected.
        if (selectedArenaIndex >= 0)
        {
            OnArenaClicked(selectedArenaIndex);
        }
    }
    
    void OnArenaClicked(int arenaIndex)
    {
        Debug.Log("Arena Clicked " + arenaIndex);
        showing = false;
        levelSelectPanel.SetData(arenaIndex);
        arenaSelectRoom.ZoomIn();
		AudioManager.PlayUIClip(arenaSelectedClip, 1);
	}

    public PlanetDisplay GetPlanetDisplay(int index) {

        // List.Insert requires the index to be no greater than Count, so new indices must be
        // requested in order. For example, with 3 displays cached, index 3 creates the fourth
        // display.
        if(index >= planetPrefabsCache.Count) {
            GameObject go = Instantiate(planetDisplayPrefab, transform, false);
            PlanetDisplay pd = go.GetComponent<PlanetDisplay>();
        
            pd.Init(index, OnArenaClicked);

            planetPrefabsCache.Insert(index, pd);
        }

        return planetPrefabsCache[index];
    }
}
