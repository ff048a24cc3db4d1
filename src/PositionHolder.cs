/*
 * Fills the large result panel for one racer: time or score text, position number, medal icon,
 * divider color, name and header key. SetData chooses the header key and display position from the
 * game mode. In events mode a failed result uses the event's fail id. In endless mode the panel
 * shows the tracked score and the logo instead of a position. clearData shows a placeholder for an
 * index that has no result.
 */
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class PositionHolder : MonoBehaviour {
    public ImagePivotAligner medalImage;
    public Image            divider;
    public Text             positionLabel;
    public LocalizedText    timeHeader;
    public Text             timeLabel;
    public Text             nameLabel;
    public GameObject       logoImage;

    [Header ("Colors")]
    public Color timerStartColor = Color.white;
    public Color countDownTimerColor = Color.white;

    public void SetData (PositionResultSubScreen.ResultScreenUser data) {
        timeLabel.text = TrackingManager.GetFormatedTime (data.finishTime, Localization.GetLocalizedString ("ID_TIME_M_S_MS"));
        // Default header key; a non-positive TimeLimit means the mode has no countdown.
        string timeHeaderSID = GameMode.Current.TimeLimit <= 0 ? "ID_FINISH_LINE_DEFAULT_DESCRIPTION" : "ID_FINISH_LINE_TIME_DESCRIPTION";

        int position = data.position;
        // Position 0 (failed) or below shows as "-".
        positionLabel.text = (position <= 0) ? "-" : position.ToString ();
        positionLabel.gameObject.SetActive(true);
        logoImage.SetActive(false);

        // A failed events result builds its header key from the mode's FailId, giving
        // "ID_FINISH_LINE_<FailId>_DESCRIPTION".
        if(data.position == 0 && GameManager.CurrentGameMode == GameManager.GameModes.Events)
        {
            EventsMode eventsMode = GameMode.Current as EventsMode;
            timeHeaderSID = "ID_FINISH_LINE_" + eventsMode.FailId + "_DESCRIPTION";
        }
        //Endless specific
        else if (GameManager.CurrentGameMode == GameManager.GameModes.Endless)
        {
            timeHeaderSID = "ID_RS_ENDLESS_SCORE";
            // Endless shows the tracked score, with thousands separators in the installed UI
            // culture, in place of a time.
            timeLabel.text = TrackingManager.CurrentTrackingData.Score.ToString("N0", CultureInfo.InstalledUICulture);
            timeLabel.color = Color.white;
            // Setting the position to -1 makes the medal lookup fall through to "medal_none_large"
            // and gives the divider color for -1.
            position = -1;
            positionLabel.gameObject.SetActive(false);
            logoImage.SetActive(true);
        }

        medalImage.sprite = IconData.GetSprite(IconData.UiIconCollections.Icons, GetMedalForPosition(position));
        nameLabel.text = !string.IsNullOrEmpty(data.name) ? data.name : "Unknown Display Name";

        divider.color = ColorSettings.GetMedalColorForPosition (position);

        bool hasTimer = GameMode.Current.TimeLimit > 0;
        // The countdown color is used only when the mode has a time limit, and the header key is
        // applied last, after every mode override above.
        timeLabel.color = !hasTimer ? timerStartColor : countDownTimerColor;
        timeHeader.key = timeHeaderSID;
    }

    /// <summary>
    /// Takes a zero-based index, so index 0 shows position "1", the gold medal and the first-place
    /// divider color, with "-" as the name.
    /// </summary>
    public void clearData (int index) {
        timeLabel.text = Localization.GetLocalizedString ("ID_TIME_NO_DATA");
        int position = index + 1;
        positionLabel.text = position.ToString ();
        medalImage.sprite = IconData.GetSprite (IconData.UiIconCollections.Icons, GetMedalForPosition (position));
        nameLabel.text = "-";

        divider.color = ColorSettings.GetMedalColorForPosition (position);
    }

    /// <summary>
    /// 0 means failed, 1 to 3 give gold, silver and bronze, and every other value, including -1 for
    /// endless, gives the plain medal.
    /// </summary>
    private string GetMedalForPosition (int position) {
        switch (position) {
            case 0:
                return "medal_failed_large";
            case 1:
                return "medal_gold_large";
            case 2:
                return "medal_silver_large";
            case 3:
                return "medal_bronze_large";
            default:
                return "medal_none_large";
        }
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
    /// Opens Everyplay's sharing dialog and records a screen visit under "EveryPlay_ShareModal".
    /// </summary>
    public void OnShowSharingModal () {
        Debug.Log ("ShowSharingModal");
        Everyplay.ShowSharingModal ();
        AnalyticsManager.ScreenVisit ("EveryPlay_ShareModal");
    }

}
