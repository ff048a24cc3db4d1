/*
 * Builds the unlock requirement text for a locked level. The text depends on the level just before
 * it in LevelSelectPanel.GetLevels(), found through the index CareerService returns for this
 * level.
 */
using System;
using Backend.Model;
using static Backend.Services;
using UnityEngine;
using UnityEngine.UI;

public class InfoBoxLockedHolder : MonoBehaviour
{
    public LocalizedText requirementLabel;
    [HideInInspector]
    public Action getLevelsCallback;

    public void SetData(int arenaIndex, CareerModel.Level level)
    {
        int levelIndex = CareerService.GetLevelIndexById(level.arenaId, level.tierId, level.id);

        // The first level (index 0) has no predecessor, so the label is left as it was.
        if(levelIndex-1 >= 0)
        {
            var prereqLevel = LevelSelectPanel.GetLevels()[levelIndex - 1];
            requirementLabel.ClearParams();
            // There are three cases. If the predecessor is a boss, the text names it and its
            // league. If this level is a boss, the text asks for a medal on every level of the
            // predecessor's league. Otherwise it asks for bronze on the predecessor.
            if (prereqLevel.type == CareerModel.Level.Type.Boss)
            {
                requirementLabel.AddParam("ID_" + prereqLevel.id.ToUpper() + "_NAME");
                requirementLabel.AddParam("ID_LEAGUE_" + prereqLevel.tierId.ToUpper() + "_HEADER");
                requirementLabel.silentKey = "ID_UNLOCK_REQUIREMENT_BOSS";
            }
            else if (level.type == CareerModel.Level.Type.Boss)
            {
                // SetParam is used here in place of ClearParams plus AddParam, with the league
                // header as the only parameter.
                requirementLabel.SetParam("ID_LEAGUE_" + prereqLevel.tierId.ToString().ToUpper() + "_HEADER");
                string goldPhrase = "ID_UNLOCK_REQUIREMENT_GOLD_ALL_LEVELS";

                // Regular asks for bronze and Pro for silver; None and any other tier keep the
                // gold phrase. For example, a locked boss after a Pro-tier level gets the silver
                // phrase.
                switch (Backend.Service.CareerService.GetTier(prereqLevel.tierId))
                {
                    case Backend.Service.CareerService.Tier.None:
                        goldPhrase = "ID_UNLOCK_REQUIREMENT_GOLD_ALL_LEVELS";
                        break;
                    case Backend.Service.CareerService.Tier.Regular:
                        goldPhrase = "ID_UNLOCK_REQUIREMENT_BRONZE_ALL_LEVELS";
                        break;
                    case Backend.Service.CareerService.Tier.Pro:
                        goldPhrase = "ID_UNLOCK_REQUIREMENT_SILVER_ALL_LEVELS";
                        break;
                }
                requirementLabel.silentKey = goldPhrase;
            }
            else
            {
                requirementLabel.AddParam("ID_" + prereqLevel.id.ToUpper() + "_NAME");
                requirementLabel.AddParam("ID_LEAGUE_" + prereqLevel.tierId.ToString().ToUpper() + "_HEADER");
                requirementLabel.silentKey = "ID_UNLOCK_REQUIREMENT_BRONZE";
            }

            // Applies the parameters and silentKey chosen above to the label.
            requirementLabel.Refresh();
        }

    }

    public void SetActive(bool value)
    {
        gameObject.SetActive(value);
    }
}
