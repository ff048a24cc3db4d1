/*
 * Tournament board screen. Show sets the division badge and the season timer and fills the list,
 * and Hide clears the list. A refresh has two steps: StartRefresh raises an overlay, and
 * RefreshData reloads the list and then hides the overlay.
 */
using Backend;
using Backend.Model;
using Backend.Service;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;

public class TournamentBoardScreen : ScreenBase
{
    [Header("Board Screen")]
    public SOLRALIOListView listView;
    public GameObject refreshOverlay;
    [Header("Top bar")]
    public Image divisionImage;
    public LocalizedTimer timer;

    public override void Show(bool instant = false)
    {
        // The overlay is hidden on every show, so a refresh left unfinished before hiding does not
        // carry over.
        this.refreshOverlay.SetActive(false);
        base.Show(instant);
        TournamentProgressionModel progression = Services.TournamentService.progression;
        this.divisionImage.sprite = IconData.GetSprite(IconData.UiIconCollections.Icons, "LeagueDivision_" + progression.division + "_small");
        string timerId = string.Empty;
        // If no leagueSeason timer exists, the timer keeps whatever timerID it had before.
        if (Services.TimerService.GetTimer("leagueSeason", false) != null)
        {
            timerId = "leagueSeason";
        }
        if (!string.IsNullOrEmpty(timerId))
        {
            this.timer.timerID = timerId;
        }
        this.listView.UpdateData();
    }

    public override void Hide(bool instant = false)
    {
        base.Hide(instant);
        this.listView.ClearList();
    }

    public void StartRefresh()
    {
        this.refreshOverlay.SetActive(true);
    }

    public void RefreshData()
    {
        this.listView.UpdateData();
        this.refreshOverlay.SetActive(false);
    }
}
