/*
 * Supplies the career-mode side of a race: the server race-start and matchmaking payloads,
 * analytics fields, environment path, ghost loading and tier. Each value is derived from the
 * career service's current arena, level and tier indices. The methods that add keys use
 * Dictionary.Add and then pass the dictionary to the base class, so the dictionary passed in must
 * not already hold those keys, since Add throws on a duplicate.
 */
using Backend;
using Backend.Model;
using static Backend.Services;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public class CareerMode : GameMode
{
    public CareerMode()
    {
        // Applies the stored career speed level to the player's upgrades as soon as the mode is
        // created.
        GameManager.Player.Upgrades.SetSpeedLevel(CareerService.CurrentSpeedLevel);
    }

    public override Dictionary<string, object> GetRaceStartData(Dictionary<string, object> data)
    {
        CareerModel.Level level = CareerService.GetLevelByIndex(CareerService.CurrentArenaIndex, CareerService.CurrentLevelIndex);

        // Boss levels report the level id held in the level progression rather than the boss
        // level's own id.
        string levelId = IsBoss ? CareerService.GetLevelProgression(level.arenaId, level.tierId, level.id).currentLevelId : level.id;

        data.Add(KEY_RACE_TYPE, "career");
        data.Add(KEY_ARENA_ID, level.arenaId);
        data.Add(KEY_LEVEL_ID, levelId);
        data.Add(KEY_TIER_NAME, level.tierId.ToUpper());
        data.Add(KEY_BOSS_MODE, IsBoss ? 1 : 0);

        return base.GetRaceStartData(data);
    }

    public override Dictionary<string, object> GetRaceEndData(Dictionary<string, object> data)
    {
        return base.GetRaceEndData(data);
    }

    public override Dictionary<string, object> GetMatchmakingData(Dictionary<string, object> data)
    {
        CareerModel.Level level = CareerService.GetLevelByIndex(CareerService.CurrentArenaIndex, CareerService.CurrentLevelIndex);

        data.Add(KEY_ARENA_SHORTCODE, level.arenaId);

        // Same test as IsBoss, computed from the level already fetched here.
        bool isBoss = level.type == CareerModel.Level.Type.Boss;
        string levelShortCode = isBoss ? CareerService.GetLevelProgression(level.arenaId, level.tierId, level.id).currentLevelId : level.id;

        data.Add(KEY_LEVEL_SHORTCODE, levelShortCode);
        // Difficulty is the current tier index; the game mode code 0 and the ghost limit of 4 are
        // fixed for career.
        data.Add(KEY_LEVEL_DIFFICULTY, CareerService.CurrentTierIndex);
        data.Add(KEY_GAMEMODE, 0);
        data.Add(KEY_GHOST_LIMIT, 4);
        data.Add(KEY_BOSS_MODE, IsBoss ? 1 : 0);

        return base.GetMatchmakingData(data);
    }

    public override Dictionary<string, object> GetRaceStartAnalytics(Dictionary<string, object> data)
    {
        data.Add("tier", CareerService.CurrentTierId);

        return base.GetRaceStartAnalytics(data);
    }

    public override Dictionary<string, object> GetRaceEndAnalytics(Dictionary<string, object> data)
    {
        // Finish figures come from the tracking data of the race that just ended.
        data.Add("time", TrackingManager.CurrentTrackingData.FinishTime);
        data.Add("position", TrackingManager.CurrentTrackingData.FinishingPosition);
        data.Add("crashes", TrackingManager.CurrentTrackingData.Crashes);
        data.Add("minesHit", TrackingManager.CurrentTrackingData.MinesHit);
        data.Add("flickShots", TrackingManager.CurrentTrackingData.FlickShots);
        data.Add("chargeShots", TrackingManager.CurrentTrackingData.ChargeShots);

        return base.GetRaceEndAnalytics(data);
    }

    public override string Environment
    {
        get
        {
            CareerModel.Level level = CareerService.GetLevelByIndex(CareerService.CurrentArenaIndex, CareerService.CurrentLevelIndex);
            // For arena a1 and tier gold this yields environments/arenas/a1/gold/a1gold.
            string env = $"environments/arenas/{level.arenaId}/{level.tierId}/{level.arenaId}{level.tierId}";
            return env;
        }
    }

    public bool IsBoss
    {
        get
        {
            CareerModel.Level level = CareerService.GetLevelByIndex(CareerService.CurrentArenaIndex, CareerService.CurrentLevelIndex);
            return level.type == CareerModel.Level.Type.Boss;
        }
    }

    public override bool LoadGhosts
    {
        get
        {
            // Ghosts load only while the user has a positive ticket balance.
            return UserService.User.GetBalance(Currency.Tickets) > 0;
        }
    }

    public override Backend.Service.CareerService.Tier Tier
    {
        get { return Backend.Service.CareerService.GetTier(CareerService.CurrentTierId); }
    }

    public override string GameModeID
    {
        get { return "career"; }
    }
}
