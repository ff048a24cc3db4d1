/*
 * Runs the tutorial level as a GameMode. Creating it resets the player's speed upgrade level to 0.
 * Finishing the race sends tutorial-complete analytics, plays the goal sound and results music,
 * and marks the tutorial as played on the user's tutorial model. Race start data is tagged
 * "tutorial", start analytics are null, end analytics carry tracking statistics, and no ghosts are
 * loaded.
 */
using System.Collections.Generic;

public class TutorialMode : GameMode {
    public TutorialMode() {
        GameManager.Player.Upgrades.SetSpeedLevel(0);
    }

    protected override void OnRaceFinished() {
        AnalyticsManager.TutorialComplete(GameData.currLevelID, GameMode.Current.GetRaceEndAnalytics(new Dictionary<string, object>()));
        AudioManager.PlaySFXClip("Goal", 1f);
        AudioManager.PlayResultScreenMusic();

        Backend.Services.UserService.User.tutorialModel.playedTutorialLevel = true;
    }

    public override Dictionary<string, object> GetRaceStartData(Dictionary<string, object> data) {
        // Dictionary.Add throws on an existing key, so the incoming dictionary must not already
        // hold these keys.
        data.Add(KEY_RACE_TYPE, "tutorial");
        data.Add(KEY_LEVEL_ID, "tutorial");

        // call base after data additions
        return base.GetRaceStartData(data);
    }

    public override Dictionary<string, object> GetRaceEndData(Dictionary<string, object> data) {
        return base.GetRaceEndData(data);
    }

    /// <summary>
    /// Returns null instead of a dictionary.
    /// </summary>
    public override Dictionary<string, object> GetRaceStartAnalytics(Dictionary<string, object> data) {
        return null;
    }

    public override Dictionary<string, object> GetRaceEndAnalytics(Dictionary<string, object> data) { 
        data.Add("time", TrackingManager.CurrentTrackingData.FinishTime);
        data.Add("crashes", TrackingManager.CurrentTrackingData.Crashes);
        data.Add("barrierBounces", TrackingManager.CurrentTrackingData.BarrierBounces);
        data.Add("flickShots", TrackingManager.CurrentTrackingData.FlickShots);
        data.Add("chargeShots", TrackingManager.CurrentTrackingData.ChargeShots);
        data.Add("driftShots", TrackingManager.CurrentTrackingData.DriftShots);
        return data;
    }

    #region Define
    public override string Environment { get { return "environments/tutorial/Tutorial"; } }
    public override bool LoadGhosts { get { return false; } }
    public override string GameModeID { get { return "tutorial"; } }
    #endregion
}
