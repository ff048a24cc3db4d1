/*
 * Drives the events pod: it shows the active event count, a countdown for the shortest active
 * event timer, and a locked or unlocked state based on player level. OnEnable draws from the
 * cached events metadata at once, then asks the events service to reload and redraws the count and
 * timer in OnInfoLoaded. The chosen timer ID is written back to the metadata, so later draws can
 * skip the search.
 */
using UnityEngine;
using UnityEngine.UI;
using static Backend.Services;

public class EventsPod : MonoBehaviour {
    public LocalizedTimer timer;
    public LocalizedText eventCountLabel;
    public GameObject LockedHolder;
    public Text unlockLevelLabel;
    public GameObject infoBox;
    public GameObject mouseCatcher;
    public GameObject outerRing;

    /// <summary>
    /// Keeps the last chosen timer between calls; when a search finds nothing, the earlier ID is
    /// checked again.
    /// </summary>
    string currTimerId = string.Empty;

    void OnEnable() {
        UpdateEventCountLabel();

        if (!string.IsNullOrEmpty(EventsService.MetaData.shortestActiveTimerId)) {
            UpdateTimer();
        } else {
            timer.gameObject.SetActive(false);
        }

        EventsService.LoadEventInfo(OnInfoLoaded);

        if(UserService.User.stats.level >= UserService.User.tutorialModel.eventUnlockLevel || UserService.User.tutorialModel.isLegacyPlayer) {
            LockedHolder.SetActive(false);
            infoBox.SetActive(true);
            mouseCatcher.SetActive(true);
            outerRing.SetActive(true);
        } else {
            LockedHolder.SetActive(true);
            infoBox.SetActive(false);
            mouseCatcher.SetActive(false);
            outerRing.SetActive(false);
            unlockLevelLabel.text = UserService.User.tutorialModel.eventUnlockLevel.ToString();
        }
    }

    void OnInfoLoaded(bool success) {
        UpdateEventCountLabel();
        UpdateTimer();
    }

    void UpdateEventCountLabel() {
        // A count of -1 hides the label.
        if (EventsService.MetaData.activeEventCount != -1) {
            eventCountLabel.SetParam(EventsService.MetaData.activeEventCount);
            eventCountLabel.gameObject.SetActive(true);
        } else {
            eventCountLabel.gameObject.SetActive(false);
        }
    }

    void UpdateTimer() {
        if (!string.IsNullOrEmpty(EventsService.MetaData.shortestActiveTimerId)) {
            currTimerId = EventsService.MetaData.shortestActiveTimerId;
        } else {

            //No shortest timer, so search through the timers for the one that is least of time
            var timers = TimerService.GetTimers();

            var shortestTime = int.MaxValue;

            foreach (var id in timers.Keys) {
                // Picks the active timer with "event_" in its ID and the fewest seconds left; with
                // event_a at 120 and event_b at 45, event_b wins.
                if (id.Contains("event_") && timers[id].active && timers[id].secondsRemaining < shortestTime) {
                    shortestTime = timers[id].secondsRemaining;
                    currTimerId = id;
                }
            }
        }

        // Shows the countdown only for a timer that exists and is active; otherwise it hides the
        // timer.
        if (!string.IsNullOrEmpty(currTimerId) && TimerService.GetTimer(currTimerId) != null && TimerService.GetTimer(currTimerId).active) {
            timer.gameObject.SetActive(true);
            timer.timerID = currTimerId;
            EventsService.MetaData.shortestActiveTimerId = currTimerId;
        } else {
            timer.gameObject.SetActive(false);
        }
    }
}
