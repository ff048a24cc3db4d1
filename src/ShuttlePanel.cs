using UnityEngine;
using UnityEngine.UI;
using Backend;
using UnityEngine.Events;
using Backend.Service;
using Backend.Model;

/// <summary>
/// Screen listing five mission slots, filled in order: free shuttles, one buyable slot, locked
/// slots, then crew already on missions overwrite from slot 0.
/// </summary>
public class ShuttlePanel : ScreenBase
{
    public LocalizedText shuttleAmountLabel;
    
    public GameObject shuttleMissionPrefab;
    public VerticalLayoutGroup shuttleMissionHolder;
	
    public LocalizedText shuttlePanelDescription;


    /// <summary>
    /// Fixed at five slots; UpdateDisplay indexes this array by crew on mission, so more than five
    /// crew on missions would run past the end.
    /// </summary>
    ShuttleMission[] shuttleMissions = new ShuttleMission[5];
    int firstFreeMissionSlot;

    int currentShuttleCount;
    int currentShuttleLimit;
    int currentShuttleCost;

    UnityAction missionSkipCallback;

    public override void Init()
    {
        base.Init();
        for (int i = 0; i < 5; ++i)
        {
            GameObject temp = Instantiate(shuttleMissionPrefab) as GameObject;
            temp.transform.SetParent(shuttleMissionHolder.transform, false);

            shuttleMissions[i] = temp.GetComponent<ShuttleMission>();
            shuttleMissions[i].Init();
        }
        // Subscribed once at Init and removed only in CleanUp, so shuttle counts stay current
        // while the panel is hidden.
        Backend.Services.UserService.userShuttlesChangedEvent += ShuttleDataChanged;
    }

    public override void CleanUp()
    {
        base.CleanUp();
        Backend.Services.UserService.userShuttlesChangedEvent -= ShuttleDataChanged;
    }



    /// <summary>
    /// The callback marks a "skip mission" context; it changes the description text and is invoked
    /// by a purchase or a skip, then cleared.
    /// </summary>
    public void Show(UnityAction missionSkipCallback)
    {
        this.missionSkipCallback = missionSkipCallback;
        Show(false);
    }

    public override void Show(bool instant = false)
    {
        // Nothing is shown until crew data exists, because UpdateDisplay reads the crew list.
        if (Backend.Services.CrewService.dataExists)
        {
            base.Show(instant);

			// Crew updates are only followed while shown; Hide removes this handler, so Show and
			// Hide must stay paired to avoid double subscription.
			Backend.Services.CrewService.crewDataUpdatedEvent += CrewDataChanged;

            showBackground = true;
            UIEvents.InvokeBackgroundVisibilityEvent(true, transform.GetSiblingIndex(), transform.parent);

            UserModel user = Backend.Services.UserService.GetUser();
            currentShuttleCount = user.ShuttleCount;
            currentShuttleLimit = user.ShuttleLimit;
            currentShuttleCost = user.ShuttleCost;
            Debug.Log("Shuttle Panel :: Show :: currentShuttleCount : " + currentShuttleCount + " :: currentShuttleLimit : " + currentShuttleLimit + " :: currentShuttleCost : " + currentShuttleCost);
            // If we got here, we can show the UI... but the shuttlePerMissionCount could have arrived already/are fresh
            UpdateDisplay();

            AnalyticsManager.ScreenVisit("ShuttlePanel");
        }
    }


    public override void Hide(bool instant = false)
    {
        base.Hide(instant);
		Backend.Services.CrewService.crewDataUpdatedEvent -= CrewDataChanged;
        // Clearing here stops a stale skip callback from firing on a later, unrelated visit.
        missionSkipCallback = null;
    }

    void ShuttleDataChanged(int shuttleCount, int shuttleLimit, int shuttleCost)
    {
        currentShuttleCount = shuttleCount;
        currentShuttleLimit = shuttleLimit;
        currentShuttleCost = shuttleCost;

        if (Backend.Services.CrewService.dataExists)
        {
            // If we got here, we can show the UI... but the shuttlePerMissionCount could have arrived already/are fresh
            UpdateDisplay();
        }
    }

    void CrewDataChanged()
    {
        UpdateDisplay();
    }

    void UpdateDisplay()
    {
        // Set the shuttle count
        shuttleAmountLabel.ClearParams();
        // Two parameters, count then limit; the true flag on the second appears to end the
        // parameter list.
        shuttleAmountLabel.AddParam(currentShuttleCount, false);
        shuttleAmountLabel.AddParam(currentShuttleLimit, true);

        // Set the description based on the requirements
        if (currentShuttleCount > 0)
        {
            // Can Potentially Skip / Have no missions in progress and can do next mission
            shuttlePanelDescription.key = "ID_CREW_SPACESHUTTLES_DESCRIPTION";
        }
        else if (missionSkipCallback != null)
        {
            // Want To Skip but no shuttles available
            shuttlePanelDescription.key = "ID_CREW_SPACESHUTTLES_UNAVAILABLE_DESCRIPTION";
        }
        else
        {
            shuttlePanelDescription.key = "ID_CREW_SPACESHUTTLES_DESCRIPTION";
        }

        // Reset all shuttle missions
        CrewMemberModel[] crew = Backend.Services.CrewService.GetCrewList();
        // Hidden crew members do not count toward the number of slots that can be offered for
        // purchase.
        int crewCount = crew.Length;

        // Calclate missions available, honoring hidden flags
        int availableCrewMissionCount = 0;
        for (int i = 0; i < crewCount; ++i)
        {
            if (!crew[i].hidden)
                ++availableCrewMissionCount;
        }

        bool alreadyPurchasing = false;
        int missionSlotCount = shuttleMissions.Length;
        for (int i = 0; i < missionSlotCount; ++i)
        {
            // Each slot is reset before being reassigned, so no state from a previous refresh
            // survives.
            shuttleMissions[i].Init();

            // The first <number_of_shuttles> missions are free slots (no crew on missions)
            if (currentShuttleLimit > i)
            {
                shuttleMissions[i].SetFreeSlot();
            }
            // Then we have available purchases, up to the number of avilable missions (crew)
            else if (i < availableCrewMissionCount)
            {
                // Only one slot is ever offered for purchase at a time; further eligible slots
                // show locked.
                if (!alreadyPurchasing)
                {
                    shuttleMissions[i].SetPurchaseSlot(currentShuttleCost, ShuttlePurchased);
                    alreadyPurchasing = true;
                }
                else
                {
                    shuttleMissions[i].SetLockedSlot();
                }
            }
            // Then we have disabled purchases for the rest
            else
            {
                shuttleMissions[i].SetLockedSlot();
            }
        }

        // Set current crew missions

        // The UI slot we are currently using
        firstFreeMissionSlot = 0;


        // Slots for crew on missions are written last, overwriting the free, buy or locked state
        // from slot 0 upward.
        for (int i = 0; i < crewCount; ++i)
        {
            CrewMemberModel crewMember = crew[i];
            if (crewMember.onMission)
            {
                CrewStyleData crewStyleData = CrewStyleDataModel.GetDataByMemberID(crewMember.memberId);
                shuttleMissions[firstFreeMissionSlot].SetOnMission(crewMember, crewStyleData, MemberSkipedMission);
                ++firstFreeMissionSlot;
            }
        }
    }


    void MemberSkipedMission()
    {
        if (missionSkipCallback != null)
        {
            missionSkipCallback();
            // Cleared after use so the skip runs only once even if another event follows.
            missionSkipCallback = null;
        }

        ClosePanel();
    }

    void ShuttlePurchased()
    {
        // If we are in the context of a crew member skipping a mission, then skip it
        if(missionSkipCallback != null)
        {
            missionSkipCallback();
            missionSkipCallback = null;

            ClosePanel();
        }
    }

    public void ClosePanel()
    {
        Hide();
    }
}
