/*
 * League race mode, driven by the tournament service. The tournament service supplies the level
 * id, opponent and ghost ids, the speed level, the arena background and the difficulty. Its
 * builders add league keys first and then defer to GameMode, which fills defaults only where the
 * base code checks for missing keys. Outside qualifying, the end data reports whether the ghost
 * recording is still usable.
 */
using System.Collections.Generic;
using UnityEngine;
using Backend.Service;

public class LeagueMode : GameMode
{
    public const string LEAGUE_QUALIFICATION_KEY = "LEAGUE_QUALIFICATION";

    public LeagueMode() : base()
    {
        // Runs after the base constructor has registered this mode as Current; the tournament
        // speed level overrides the player's speed upgrade.
        GameManager.Player.Upgrades.SetSpeedLevel(Backend.Services.TournamentService.CurrentSpeedLevel);
    }

    public override Dictionary<string, object> GetRaceStartData(Dictionary<string, object> data)
    {
        var lvlId = Backend.Services.TournamentService.CurrLevelId();

        // Added before the base call so the base level-id default is skipped; a duplicate key
        // would make Add throw.
        data.Add(KEY_RACE_TYPE, "league");
        data.Add(KEY_LEVEL_ID, lvlId);
        data.Add(LEAGUE_QUALIFICATION_KEY, Backend.Services.TournamentService.IsQualifying);
        // Opponent id is sent only when the tournament has one.
        if (!string.IsNullOrEmpty(Backend.Services.TournamentService.CurrentOpponentId))
        {
            data.Add(KEY_OPPONENT_ID, Backend.Services.TournamentService.CurrentOpponentId);
        }

        return base.GetRaceStartData(data);
    }

    public override Dictionary<string, object> GetRaceEndData(Dictionary<string, object> data)
    {
        // When not qualifying, GHOST_VALID is false if the recording has reached Ended. The base
        // keeps this value, while qualifying races get its default true.
        if (!Backend.Services.TournamentService.IsQualifying)
        {
            bool valid = GameManager.Player.Recording.State != Lorviro.Recording.RecordingData.RecordingState.Ended;
            data.Add("GHOST_VALID", valid);
        }

        return base.GetRaceEndData(data);
    }

    public override Dictionary<string, object> GetMatchmakingData(Dictionary<string, object> data)
    {
        // Set first so the base builder does not replace it with the offline mode.
        data.Add(KEY_GAMEMODE, (int)EnumGameMode.leagueMode);

        if (!string.IsNullOrEmpty(Backend.Services.TournamentService.CurrentOpponentGhostId))
        {
            data.Add("GHOST_ID", Backend.Services.TournamentService.CurrentOpponentGhostId);
        }

        return base.GetMatchmakingData(data);
    }

    public override Dictionary<string, object> GetRaceStartAnalytics(Dictionary<string, object> data)
    {
        data.Add("division", Backend.Services.TournamentService.progression.division);
        data.Add("qualifying", Backend.Services.TournamentService.IsQualifying);

        return base.GetRaceStartAnalytics(data);
    }

    public override Dictionary<string, object> GetRaceEndAnalytics(Dictionary<string, object> data)
    {
        data.Add("time", TrackingManager.CurrentTrackingData.FinishTime);
        data.Add("position", TrackingManager.CurrentTrackingData.FinishingPosition);
        data.Add("crashes", TrackingManager.CurrentTrackingData.Crashes);
        data.Add("minesHit", TrackingManager.CurrentTrackingData.MinesHit);
        data.Add("flickShots", TrackingManager.CurrentTrackingData.FlickShots);
        data.Add("chargeShots", TrackingManager.CurrentTrackingData.ChargeShots);

        return base.GetRaceEndAnalytics(data);
    }

    #region GameMode Overrides

    public override string Environment
    {
        get
        {
            // The arena comes from the division background index, and the path pattern matches the
            // arena fallback in EventsMode.
            var id = Backend.Services.CareerService.GetArenaByIndex(Backend.Services.TournamentService.CurrentDivisionBackground).id;
            var diff = Backend.Services.TournamentService.CurrLevelDifficulty();
            return "environments/arenas/" + id + "/" + diff + "/" + (id + diff);
        }
    }

    public override bool LoadGhosts
    {
        get
        {
            // Ghosts are loaded only when an opponent ghost id is present.
            return !string.IsNullOrEmpty(Backend.Services.TournamentService.CurrentOpponentGhostId);
        }
    }

    public override CareerService.Tier Tier
    {
        get
        {
            // Tier is derived from the tournament level difficulty.
            return Backend.Service.CareerService.GetTier(Backend.Services.TournamentService.CurrLevelDifficulty());
        }
    }

    public override string GameModeID
    {
        get
        {
            return "league";
        }
    }

    #endregion
}
