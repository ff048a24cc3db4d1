using System;

using static Backend.Services;

// Would be nice to have as structs, but Unity inspector doesn't support an editor for them.
public class ShuttleData {
    public int numberOfOwnedShuttles;
    public int numberOfAvaliableShuttles;
    public int[] priceOfShuttles;

    public ShuttleData(int _numberOfOwnedShuttles, int[] _priceOfShuttles) {
        numberOfOwnedShuttles = _numberOfOwnedShuttles;
        // At the start every owned shuttle counts as available. The crew update lowers this number
        // later.
        numberOfAvaliableShuttles = _numberOfOwnedShuttles;
        priceOfShuttles = _priceOfShuttles;
    }
}

// The user will have the ability to change the number of shuttles, but we only want to integrate when ready.
// This will provide fake data while waiting for backend to finish and also add fake number of available shuttles, should they ever be added. 
[System.Serializable]
public class ShuttleDataModel {
    static ShuttleData _data;

    public static event ChangeData OnChangeData;
    public delegate void ChangeData(ShuttleData _data);

    public static ShuttleData data {
        get {
            return _data;
        }
        set {
            _data = value;
            // The available count is recomputed only when crew data exists. Otherwise it stays
            // equal to the owned count.
            if (CrewService.dataExists) {
                updateNumberOfFreeShuttles();
            }
            if (OnChangeData != null) {
                OnChangeData(_data);
            }
        }
    }

    /// <summary>
    /// The default data is assigned through the property, so listeners and the crew check run.
    /// After that it follows every crew update.
    /// </summary>
    static ShuttleDataModel() {
        data = GetFakeShuttleData();
        CrewService.crewDataUpdatedEvent += CrewDataChanged;
    }

    private static void CrewDataChanged() {
        updateNumberOfFreeShuttles();
        if (OnChangeData != null) {
            OnChangeData(data);
        }
    }

    private static void updateNumberOfFreeShuttles() {
        Backend.Model.CrewMemberModel[] crewInLockerroom = CrewService.GetCrewList();
        // Each crew member on a mission takes one shuttle. For example, 3 owned with 4 on missions
        // gives -1, which is clamped to 0.
        data.numberOfAvaliableShuttles = data.numberOfOwnedShuttles;
        int n = crewInLockerroom.Length;
        for (int i = 0; i < n; ++i) {
            Backend.Model.CrewMemberModel member = crewInLockerroom[i];
            if (member.onMission) {
                data.numberOfAvaliableShuttles--;
            }
        }
        if (data.numberOfAvaliableShuttles < 0) {
            data.numberOfAvaliableShuttles = 0;
        }
    }

    static ShuttleData GetFakeShuttleData() {
        return new ShuttleData(3, new int[] { 200, 300, 400, 500 });
    }
}
