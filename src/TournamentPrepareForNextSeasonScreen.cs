/*
 * Waits for the next tournament season. SetData shows a countdown for the given timer while that
 * timer is active, and a spinner otherwise. When the countdown completes, or when the timer is
 * missing or inactive, DisableTimer shows the spinner and listens for timer updates. An update for
 * the same timer id calls SetData again, which brings back the countdown if the timer is now
 * active. OnDisable removes both handlers, and the description text depends on whether the player
 * is new.
 */
using Backend;
using Backend.Model;
using Backend.Service;
using UnityEngine;
using UnityEngine.UI;

public class TournamentPrepareForNextSeasonScreen : ScreenBase
{
    [Header("Prepare Next Season Screen")]
    public LocalizedText timerHeader;
    public LocalizedTimer timer;
    public GameObject spinner;
    public LocalizedText descriptionLabel;
    private string timerId;

    public void SetData(string timerId)
    {
        this.timerId = timerId;
        if ((!string.IsNullOrEmpty(this.timerId) && (Services.TimerService.GetTimer(this.timerId, false) != null)) && Services.TimerService.GetTimer(this.timerId, false).active)
        {
            this.timer.timerID = this.timerId;
            // timerID is set first, so this subscribes to the model for the new timer;
            // OnTimerComplete removes the handler when it fires.
            this.timer.timerModel.timerCompleteEvent += new TimerModel.TimerComplete(this.OnTimerComplete);
            this.timer.gameObject.SetActive(true);
            this.timerHeader.gameObject.SetActive(true);
            this.spinner.SetActive(false);
        }
        else
        {
            this.DisableTimer();
        }
        this.descriptionLabel.key = !Services.TournamentService.progression.isNewPlayer ? "ID_SOLRALIO_SEASON_PREPERATION_DESCRIPTION" : "ID_SOLRALIO_SEASON_PREPERATION_FIRST_TIME_DESCRIPTION";
    }

    private void OnTimerComplete()
    {
        this.timer.timerModel.timerCompleteEvent -= new TimerModel.TimerComplete(this.OnTimerComplete);
        this.DisableTimer();
    }

    private void DisableTimer()
    {
        this.timer.gameObject.SetActive(false);
        this.timerHeader.gameObject.SetActive(false);
        this.spinner.SetActive(true);
        Services.TimerService.timerUpdatedEvent += new TimerService.TimerUpdatedEventHandler(this.OnTimerUpdated);
    }

    private void OnTimerUpdated(string timerId, TimerModel model)
    {
        // Updates for other timers are ignored. SetData runs before the unsubscribe, so if the
        // timer is still inactive, DisableTimer adds a second handler and the removal leaves one,
        // and the screen keeps listening.
        if (timerId == this.timerId)
        {
            this.SetData(timerId);
            Services.TimerService.timerUpdatedEvent -= new TimerService.TimerUpdatedEventHandler(this.OnTimerUpdated);
        }
    }

    private void OnDisable()
    {
        Services.TimerService.timerUpdatedEvent -= new TimerService.TimerUpdatedEventHandler(this.OnTimerUpdated);
        // timerModel may be null here, so it is checked before unsubscribing.
        if (this.timer.timerModel != null)
        {
            this.timer.timerModel.timerCompleteEvent -= new TimerModel.TimerComplete(this.OnTimerComplete);
        }
    }
}
