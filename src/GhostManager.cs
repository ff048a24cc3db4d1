/*
 * Keeps the current ghosts, pooled MIMGhost objects carrying RecordingData, in a static dictionary
 * keyed by id, and moves recordings between the game, local disk and the ghost service.
 * SaveRecording builds a GhostModel from the user, tracking data and per-mode level info, then
 * either writes the recording to disk or submits it. LoadGhost and LoadGhostsForLevel first clear
 * the current ghosts and store the callback in OnGhostsLoaded, then ask the ghost service. On
 * completion, OnGhostLoadComplete can cache the loaded recordings to disk before invoking that
 * callback. LoadGhostsFromDisk fills the dictionary from cached files, and UnloadGhost returns
 * ghosts to the object pool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Backend;
using Backend.Model;
using Lorviro.Recording;
using UnityEngine;
using Random = System.Random;
using static Backend.Model.CareerModel;

public class GhostManager : MonoBehaviour {
	
	/// <summary>
	/// Keys are ghost ids; disk loads use LocalGhost_0 to LocalGhost_3.
	/// </summary>
	public static Dictionary<string, MIMGhost> ghosts = new Dictionary<string, MIMGhost>();

	/// <summary>
	/// Holds only the latest callback, so a second load started before the first completes replaces
	/// it.
	/// </summary>
	private static Action<bool> OnGhostsLoaded;

    #region GHOST_LOADING_EVENTS
    public delegate void GhostLoadingEventHandler(string id,float progress);

    public static event GhostLoadingEventHandler ghostLoadingEvent;

    // ... to raise the event, create void calling this function with params as a parameter
    public static void GhostLoadingEvent(string id,float progress)
    {
        if (ghostLoadingEvent != null)
            ghostLoadingEvent(id,progress);
    }

    public delegate void GhostLoadedEventHandler(MIMGhost ghost);

    public static event GhostLoadedEventHandler ghostLoadedEvent;

    // ... to raise the event, create void calling this function with params as a parameter
    public static void GhostLoadedEvent(MIMGhost ghost)
    {
        if (ghostLoadedEvent != null)
            ghostLoadedEvent(ghost);
    }

    #endregion

    public static void SaveRecording(MIMCharacterBase character, RecordingData data)
    {
		// Don't save ghost if mode does not support it
		if(!GameMode.Current.SaveGhosts) { return; }
		
		if (Defines.VerboseLogging)
			Debug.Log("GhostManager.SaveRecording(" + character.name + ")");

        if (data.State == RecordingData.RecordingState.Ended)
        {
            Debug.LogWarning("- Recording ended before finishing the race");
            return;
        }

        UserModel user = Services.UserService.GetUser();

        GhostModel ghostModel = new GhostModel
        {
            playerId = user.id,
            playerDisplayName = user.displayName,

            finishPos = TrackingManager.CurrentTrackingData.FinishingPosition,
            finishTime = TrackingManager.CurrentTrackingData.FinishTime
        };

        if (Defines.VerboseLogging)
        {
            Debug.Log("- Player");
            Debug.Log("-- Id: " + ghostModel.playerId);
            Debug.Log("-- Name: " + ghostModel.playerDisplayName);

            Debug.Log("- Recording");
            Debug.Log("-- Length: " + data.CurrentFrame);
            Debug.Log("-- Time: " + ghostModel.finishTime);
            Debug.Log("-- Position: " + ghostModel.finishPos);
        }

        // Only Career, League and Events fill level fields; in other modes arenaId, levelId and
        // tierId keep their defaults.
        if (GameManager.CurrentGameMode == GameManager.GameModes.Career)
        {
            Level _level = Services.CareerService.GetLevelByIndex(Services.CareerService.CurrentArenaIndex, Services.CareerService.CurrentLevelIndex);
            ghostModel.arenaId = _level.arenaId;
            ghostModel.levelId = LevelManager.CurrentLevelId;
            ghostModel.tierId = Services.CareerService.CurrentTierIndex;

            if (Defines.VerboseLogging)
            {
                Debug.Log("- Mode: Career");
                Debug.Log("-- Arena: " + ghostModel.arenaId);
                Debug.Log("-- Tier: " + ghostModel.tierId + " (Tier Id: " + _level.tierId + ")");
                Debug.Log("-- Level: " + ghostModel.levelId);
            }
        }
        else if (GameManager.CurrentGameMode == GameManager.GameModes.League)
        {
            ghostModel.levelId = Services.TournamentService.CurrLevelId();

            if (Defines.VerboseLogging)
            {
                Debug.Log("- Mode: League");

                Debug.Log("-- Level: " + ghostModel.levelId);
            }
        }
		else if (GameManager.CurrentGameMode == GameManager.GameModes.Events)
		{
			ghostModel.levelId = Services.EventsService.CurrentLevelId;

			if (Defines.VerboseLogging)
			{
				Debug.Log("- Mode: Events");
				Debug.Log("-- Level: " + ghostModel.levelId);
			}
		}
		
        // Assign customization
        ghostModel.customization = character.rig.customization.customizationModel;
		
		if (Defines.localGhosts)
		{
			// The path always uses the career service's current arena, level and tier, whatever
			// the mode, plus the user id and a random suffix from 100000 to 999998. Only the
			// recording is written here, not the GhostModel.
			string path = Defines.RecordingFolder + "/" + Services.CareerService.CurrentArenaId + "/" + Services.CareerService.CurrentLevelId + "/" + Services.CareerService.CurrentTierIndex + "/" + user.id + "_" + UnityEngine.Random.Range(100000, 999999) + ".ghost";
            Debug.Log("GhostManager.SaveRecording locally: " + path);
			IOManager.WriteCompressed(data, path);
		}
		else{
        	Services.GhostService.SubmitGhost(ghostModel, data);
		}
    }

	public static void LoadGhost(string ghostId, System.Action<bool> callback)
    {
        // Old ghosts are unloaded before the request, so results never mix with the previous set.
        UnloadGhosts();
        OnGhostsLoaded = callback;
        Services.GhostService.LoadGhost(ghostId, OnGhostLoadComplete);
    }

    public static void LoadGhostsForLevel(System.Action<bool> callback)
    {
        UnloadGhosts();
        OnGhostsLoaded = callback;
        // No progress callback is passed.
        Services.GhostService.Matchmaking((System.Action<float>)null, OnGhostLoadComplete);
    }
	
    /// <summary>
    /// Only Career mode looks for files; other modes find none and still report true.
    /// </summary>
    public static void LoadGhostsFromDisk(System.Action<bool> callback)
    {
        UnloadGhosts();

        string[] ghostFiles = null;

		if (GameManager.CurrentGameMode == GameManager.GameModes.Career)
		{
            Level _level = Services.CareerService.GetLevelByIndex(Services.CareerService.CurrentArenaIndex, Services.CareerService.CurrentLevelIndex);

            bool isBoss = _level.type == Level.Type.Boss;

            // For boss levels the folder comes from the level progression's currentLevelId instead
            // of the boss level's own id.
            string levelId = !isBoss ? _level.id : Services.CareerService.GetLevelProgression(_level.arenaId, _level.tierId, _level.id).currentLevelId;

            ghostFiles = IOManager.GetFilesInFolder(Defines.RecordingFolder + "/" + _level.arenaId + "/" + levelId + "/" + Services.CareerService.CurrentTierIndex + "/", false, "*");
		}

		if(ghostFiles != null && ghostFiles.Length > 0)
		{
			Random rnd = new Random();
			// Ordering by random keys shuffles the files, and the loop keeps at most four. Seven
			// files therefore yield four randomly chosen ghosts.
			ghostFiles = ghostFiles.OrderBy(x => rnd.Next()).ToArray();
			
			Debug.Log("Found " + ghostFiles.Length + " ghosts");
			
			for(int i = 0; i < Mathf.Min(ghostFiles.Length, 4); i++)
			{
				GhostModel ghostModel = new GhostModel();
                // The ids stay unique because UnloadGhosts emptied the dictionary first, so Add
                // cannot hit a duplicate key.
                ghostModel.ghostId = "LocalGhost_" + i;
				
                MIMGhost ghost = ObjectPool.Get<MIMGhost>("Ghost", Vector3.zero, Quaternion.Euler(new Vector3(0,90,0)));
                ghost.Recording = IOManager.ReadCompressed<RecordingData>(ghostFiles[i]);
				
				ghost.GhostModel = ghostModel;
				
				// Apply player customization
				ghost.Reset();
				ghost.rig.customization.ApplyCustomization(GameManager.Player.rig.customization.customizationModel);
				
				
				ghosts.Add(ghostModel.ghostId, ghost);
			}
		}

        if (callback != null)
        {
            // The callback is invoked directly and OnGhostsLoaded is left as it was.
            callback(true);
        }
    }

    private static void OnGhostLoadComplete(bool success)
    {
        // Caches each loaded ghost under arena/level/tier/ghostId.ghost. This is the folder layout
        // LoadGhostsFromDisk reads in Career mode.
        if (success && Defines.cacheGhosts)
        {
			Debug.Log("GhostManager.OnGhostLoadComplete: Saving ghosts locally...");
			
			foreach (KeyValuePair<string, MIMGhost> item in ghosts)
			{
                string path = Defines.RecordingFolder + "/" + item.Value.GhostModel.arenaId + "/" + item.Value.GhostModel.levelId + "/" + item.Value.GhostModel.tierId + "/" + item.Value.GhostModel.ghostId + ".ghost";
                IOManager.WriteCompressed(item.Value.Recording, path);
			}
        }

        OnGhostsLoaded(success);
    }
	
	public static void AddGhost(string id, MIMGhost ghost)
	{
		if(ghosts == null)
		{
			ghosts = new Dictionary<string, MIMGhost>();
		}
        Debug.Log("Adding ghost: " + id + ", " + ghost.name);

		// An existing id is overwritten with the new ghost object.
		if(!ghosts.ContainsKey(id))
		{
			ghosts.Add(id, ghost);
		}
		else{
			ghosts[id] = ghost;
		}

        // The platform ghost is shown for Career boss levels, League outside qualifying, and
        // always in Versus; other modes show nothing.
        switch (GameManager.CurrentGameMode)
        {
            case GameManager.GameModes.Career:
                if (Services.CareerService.CurrentLevelType == Level.Type.Boss)
                {
                    LoadingSequence.ShowPlatformGhost(ghost.GhostModel.customization);
                }
                break;
            case GameManager.GameModes.League:
                if (!Services.TournamentService.IsQualifying)
                {
                    LoadingSequence.ShowPlatformGhost(ghost.GhostModel.customization);
                }
                break;
            case GameManager.GameModes.Versus:
                LoadingSequence.ShowPlatformGhost(ghost.GhostModel.customization);
                break;
        }
	}

    public static void UnloadGhosts()
    {
        // A null or empty dictionary is skipped without logging.
        if(ghosts != null && ghosts.Count > 0)
        {
			Debug.Log("GhostManager.UnloadGhosts unloading...");
			
            // UnloadGhost removes entries, so iteration runs over a copy of the Keys. The Clear
            // afterwards empties the dictionary.
            foreach (string id in ghosts.Keys.ToList())
            {
                UnloadGhost(id);
            }
			
			ghosts.Clear();
			
			Debug.Log("GhostManager.UnloadGhosts unloaded");
        }
    }

    public static bool UnloadGhost(string id)
    {
		MIMGhost _ghost;
        // On a hit, the recording is cleared and dropped, customization is unloaded, the ghost is
        // reset and pooled, and the id is removed. A missing id is logged and returns false.
        if (ghosts.TryGetValue(id, out _ghost))
        {
            Debug.Log("Unloading ghost: " + id);
            _ghost.Recording.Clear();
            _ghost.Recording = null;

            _ghost.UnloadCustomization();
            _ghost.Reset();

            ObjectPool.instance.PoolObject(_ghost.gameObject);
            ghosts.Remove(id);

            return true;
        }
        Debug.Log("Could not unload ghost with id: " + id + ", ghost does not exist in dictionary");
        return false;
    }
	
	public static bool HasGhosts
	{
		// False both when the dictionary is null and when it is empty.
		get { return ghosts != null && ghosts.Count > 0; }
	}
}
