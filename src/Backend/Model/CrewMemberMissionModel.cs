/*
 * Serializable data for one crew mission row. Most members are properties with protected setters,
 * so only this class or a subclass can fill them, while isNewContent and trailID are public
 * fields. Log writes GetLog's text to the Unity console. GetLog is virtual so that subclasses can
 * add their own lines in the same prefixed format.
 */
using UnityEngine;
using GameSparks.Core;
namespace Backend.Model{
    [System.Serializable]
    public class CrewMemberMissionModel
    {
        public bool isNewContent;
        public SendCrewOnMissionRow.SendOnMissionRowType type { get; protected set; }
        public string shortCode { get; protected set; }

        public string memberID { get; protected set; }

        public string headerSID { get; protected set; }

        public string descriptionSID { get; protected set; }

        public int timeToComplete { get; protected set; }

        public int requiredPlayerLevel { get; protected set; }

        public Currency currencyType { get; protected set; }

        public int cost { get; protected set; }

        public string imageID { get; protected set; }

        public bool enabled { get; protected set; }

        public bool unlocked { get; protected set; }

        /// <summary>
        /// Unlike most members, this is a writable public field that defaults to empty.
        /// </summary>
        public string trailID = string.Empty;

        public bool isActive { get; protected set; }

        public virtual void Log(string extra)
        {
            Debug.Log(GetLog(extra));
        }

        /// <summary>
        /// Every line starts with extra, and the leading newline separates the dump from the
        /// console's prefix. currencyType is not part of the output.
        /// </summary>
        public virtual string GetLog(string extra)
        {
            string returnString = "\n";
            returnString += extra + "Mission Row Data\n";
            returnString += extra + "is Active : " + isActive + "\n";
            returnString += extra + "Type : " + type.ToString() + "\n";
            returnString += extra + "short Code : " + shortCode + "\n";
            returnString += extra + "member ID : " + memberID + "\n";
            returnString += extra + "header SID : " + headerSID + "\n";
            returnString += extra + "description SID : " + descriptionSID + "\n";
            returnString += extra + "time To Complete : " + timeToComplete + "\n";
            returnString += extra + "required Player Level : " + requiredPlayerLevel + "\n";
            returnString += extra + "cost : " + cost + "\n";
            returnString += extra + "image ID : " + imageID + "\n";
            returnString += extra + "enabled : " + enabled + "\n";
            returnString += extra + "unlocked : " + unlocked + "\n";
            return returnString;
        }
    }
}
