/*
 * Holds the player's bonus list parsed from server data and tells listeners when it is rebuilt.
 * SetData replaces the list from the "bonuses" entry and raises userBonusesChanged only when that
 * entry exists. GetTotalBonuses sums the bonus values of the current list. ShowEnergizerAd plays a
 * video ad and, when it finishes, sends an activation event to the backend.
 */
using System.Collections.Generic;
using GameSparks.Core;

namespace Backend.Service
{
    public class BonusesService
    {
        public delegate void UserBonusesChanged();
        public event UserBonusesChanged userBonusesChanged;

        public List<BonusModel> bonuses = new List<BonusModel> ();

        public bool IsLoaded = true;

        public void InvokeUserBonusesChanged()
        {
            if (userBonusesChanged != null)
                userBonusesChanged();
        }
        
        
        
        public void SetData(GSData data)
        {
            // The list is replaced before the null check, so a payload without "bonuses" leaves an
            // empty list and raises no change event.
            bonuses = new List<BonusModel>();
            var array = data.GetGSDataList("bonuses");
            if (array != null)
            {
                for (int i = 0, c=array.Count; i < c; i++)
                {
                    var model = new BonusModel(array[i]);
                    bonuses.Add(model);
                }
                InvokeUserBonusesChanged();
            }
        }

        public int GetTotalBonuses()
        {
            int result = 0;
            // An empty list gives 0; two bonuses of 5 and 10 give 15.
            for (int i = 0, count = this.bonuses.Count; i < count; i++)
                result += bonuses[i].bonus;

            return result;
        }


        public void ShowEnergizerAd()
        {
            AdManager.ShowVideo("energizeBonusVideo", HandleShowAdResult);
        }

        void HandleShowAdResult(AdManager.AdResult result)
        {
            switch (result)
            {
                case AdManager.AdResult.Finished:
                    UnityEngine.Debug.Log("The ad was successfully shown.");
                    
                    // Only a finished ad sends the event, and the response callback is empty, so
                    // the request's success or failure has no effect here.
                    ServiceHelper.SendEventData("ACTIVATE_ENERGIZER_BONUS", delegate(bool success, GameSparks.Api.Responses.LogEventResponse response) {  });
                    break;
                case AdManager.AdResult.Skipped:
                    UnityEngine.Debug.Log("The ad was skipped before reaching the end.");
                    break;
                case AdManager.AdResult.Failed:
                    UnityEngine.Debug.LogError("The ad failed to be shown.");
                    break;
            }
        }

    }
}
