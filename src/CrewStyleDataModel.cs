/*
 * Holds the crew style array in static state and keeps an index by memberID in step with it:
 * setting data rebuilds that index and then notifies subscribers, and both lookups go through the
 * index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Backend.Service;

[System.Serializable]
public class CrewStyleDataModel {
    static CrewStyleData[] _data;

    // Looks for string memberID
    static Dictionary<string, int> crewStyleDataMap = new Dictionary<string, int>();
    static void UpdateDataMap() {
        crewStyleDataMap.Clear();
        
        int n = _data.Length;
        for (int i = 0; i < n; ++i) {
            CrewStyleData styleData = _data[i];
            // Dictionary.Add throws if two entries share a memberID, so IDs must be unique in the
            // array.
            crewStyleDataMap.Add(styleData.memberID, i);
        }
    }

    public static event ChangeData OnChangeData;
    public delegate void ChangeData(CrewStyleData[] _data);

    public static CrewStyleData[] data {
        get {
            return _data;
        }
        set {
            _data = value;
            UpdateDataMap();
            if (OnChangeData != null) {
                OnChangeData(_data);
            }
        }
    } 

    public static CrewStyleData GetDataByMemberID(string memberID) {
        // An ID that is not in the index throws KeyNotFoundException.
        return _data[crewStyleDataMap[memberID]];
    }

    public static CrewStyleData GetDataByMemberID(CrewMemberType member) {
        if (member == CrewMemberType.None) {
            // None has no style entry, so null is returned without a lookup.
            return null;
        }
        string memberID = CrewService.GetMemberIDFromMember(member);
        return _data[crewStyleDataMap[memberID]];
    }
}
