/*
 * Sets a single medal slot's sprite from a level result, where 1 to 3 are placings, other values
 * are unplaced, and boss levels use their own icons.
 */
using UnityEngine;
using UnityEngine.UI;
using Backend.Model;
using static Backend.Services;

public class ArenaPositionMedal : MonoBehaviour {
    public Image icon;
    public GameObject disabledBossIcon;

    /// <summary>
    /// A positive value on a boss level always shows "boss_icon", whatever the number. A value of 0
    /// or below shows the disabled medal, and on a boss level the disabled boss overlay is shown as
    /// well.
    /// </summary>
    public void SetData(int position, bool isBossLevel) {
        if(position > 0) {
            if(!isBossLevel) {
                icon.sprite = IconData.GetSprite(IconData.UiIconCollections.Icons, GetMedalForPosition(position));
            } else {
                icon.sprite = IconData.GetSprite(IconData.UiIconCollections.Icons, "boss_icon");
            }
            icon.SetNativeSize();
            disabledBossIcon.SetActive(false);
        } else {
            icon.sprite = IconData.GetSprite(IconData.UiIconCollections.Icons, GetMedalForPosition(position));
            icon.SetNativeSize();

            if(isBossLevel) {
                disabledBossIcon.SetActive(true);
            } else {
                disabledBossIcon.SetActive(false);
            }
        }

    }

    /// <summary>
    /// Values other than 1, 2 or 3, including 0 and -1, map to the disabled "none" medal.
    /// </summary>
    private string GetMedalForPosition(int position) {
        switch(position) {
            case 1:
                return "medal_gold_small";
            case 2:
                return "medal_silver_small";
            case 3:
                return "medal_bronze_small";
            default:
                return "medal_none_small_disabled";
        }
    }
}
