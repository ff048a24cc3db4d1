/*
 * Fills one row of the results list from a ResultScreenUser: name, time parameters, position,
 * level, player marker, medal background and nationality flag. Show and Hide fade the row's
 * CanvasGroup with DOTween instead of turning the object off.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ResultScreenPositionRow : MonoBehaviour {
   public CanvasGroup       cnvsGroup;
    public Text             userNameLabel;
    public LocalizedText    timeLabel;
    public Text             positionLabel;    // NOTE: Remember Text instead of Localized text, no need to translate
    public Text             levelLabel;
    public ImagePivotAligner positionBG;
    public Image            flag;
    public GameObject       playerMarker;
    
    public Color[]          medalColors;

    public void SetData (PositionResultSubScreen.ResultScreenUser data) {
        userNameLabel.text = !string.IsNullOrEmpty(data.name) ? data.name : "Unknown Display Name";
        
        System.TimeSpan t = new System.TimeSpan();
        // finishTime is in milliseconds. Example: 83456 ms gives Minutes 1, Seconds 23 and
        // Milliseconds 456.
        t = t.Add (System.TimeSpan.FromMilliseconds ((double)data.finishTime));
        
        
        // Parameters are cleared first, so a reused row does not keep values from its previous
        // data.
        timeLabel.ClearParams();
        timeLabel.AddParam(t.Minutes, false);
        timeLabel.AddParam(t.Seconds, false);
        timeLabel.AddParam(t.Milliseconds, true);

        // Position 0 (failed) or below shows "-".
        positionLabel.text = (data.position <= 0) ? "-" : data.position.ToString ();
        levelLabel.text = data.level.ToString();

        playerMarker.SetActive(data.isPlayer);
        positionBG.sprite = IconData.GetSprite(IconData.UiIconCollections.Icons,  GetMedalForPosition (data.position));
        
		// The flag sprite is looked up by the nationality string in the Flags icon collection.
		flag.sprite = IconData.GetSprite(IconData.UiIconCollections.Flags, data.nationality);
    }

    public void Show (float animTime = 0.2f) {
        cnvsGroup.DOFade (1, animTime);
    }

    public void Hide (float animTime = 0.2f) {
        cnvsGroup.DOFade (0, animTime);
    }

    /// <summary>
    /// Returns the medal color only for position 0 and white for every other position.
    /// </summary>
    private Color GetMedalLabelColorForPos (int pos) {
        if (pos == 0) {
            return ColorSettings.GetMedalColorForPosition (pos);
        }

        return Color.white;
    }

    /// <summary>
    /// Small-icon version of the same mapping: 0 is failed, 1 to 3 are gold, silver and bronze, and
    /// any other value is the plain icon.
    /// </summary>
    private string GetMedalForPosition (int position) {
        switch (position) {
            case 0:
                return "medal_failed_small";
            case 1:
                return "medal_gold_small";
            case 2:
                return "medal_silver_small";
            case 3:
                return "medal_bronze_small";
            default:
                return "medal_none_small";
        }
    }
}
