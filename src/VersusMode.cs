/*
 * A GameMode for versus races; it tags race start data with the race type "versus" and takes
 * everything else from GameMode.
 */
using System.Collections.Generic;

public class VersusMode : GameMode {
    public VersusMode() {
    }

    #region Data

    public override Dictionary<string, object> GetRaceStartData(Dictionary<string, object> data) {
        data.Add(KEY_RACE_TYPE, "versus");
        return base.GetRaceStartData(data);
    }

    #endregion

    #region Define

    public override string GameModeID { get { return "versus"; } }

    #endregion
}
