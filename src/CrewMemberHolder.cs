/*
 * Shows the 3D model of the selected crew member on an elevator, swapping, raising and lowering it
 * as things change. The triggers are a new selection, updated backend crew data, and the holder's
 * own Show and Hide calls. Awake maps member IDs to prefabs and parents the holder to the
 * elevator, and OnEnable replays the current selection before subscribing. The fields
 * currMemberID, currCrewData, currCrewMember and showing carry state between these paths. Finished
 * show, hide and mission sequences are reported through the static crewModelShowing flag and
 * event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class CrewMemberHolder : MonoBehaviour {

    //Delegates
    public delegate void CrewModelShowingEvent(bool showing);

    //Events
    static public event CrewModelShowingEvent crewModelShowingEvent;

    /// <summary>
    /// Holds the last value passed through InvokeCrewModelShowingEvent, and is forced back to false
    /// in OnDisable.
    /// </summary>
    static public bool crewModelShowing = false;

    [Serializable]
    public class CrewMemberPrefabData {
        public string memberID;
        public GameObject prefab;
    }

    //Properties
    public ShuttleModelController shuttle;

    public CrewElevator elevator;

    public CrewMemberPrefabData[] prefabs;

    [Header("Audio")]
    public AudioSource audioSource;

    public AudioClip elevatorUp;

    public AudioClip elevatorDown;

    //Private
    Dictionary<string, int> prefabMap = new Dictionary<string, int>();

    string currMemberID;

    /// <summary>
    /// Set by Show and cleared by Hide. While it is false, model switches happen without raising
    /// the elevator.
    /// </summary>
    bool showing = false;

    CrewMemberModelController currCrewMember;

    Backend.Model.CrewMemberModel currCrewData;

    //Delegate methods
    static void InvokeCrewModelShowingEvent(bool showing) {
        // The flag is stored before the event fires, so listeners that read crewModelShowing see
        // the new value.
        crewModelShowing = showing;

        if(crewModelShowingEvent != null) {
            crewModelShowingEvent(showing);
        }
    }

    private void Awake() {
        for(int i = 0, max = prefabs.Length; i < max; i++) {
            prefabMap.Add(prefabs[i].memberID, i);
        }

        // Parenting the holder to the elevator makes the model move with it.
        transform.parent = elevator.transform;

        elevator.Init();

        LogMessage("</color>Crew member holder awake : " + UIEvents.currentSelectedCrewMember);
    }

    private void OnEnable() {
        LogMessage("Crew member holder :: OnEnable :: currMemberID : " + currMemberID 
            + " :: UIEvents.currentSelectedCrewMember : " + UIEvents.currentSelectedCrewMember 
            + " :: Services is ready : " + Backend.Services.ServicesReady);

        //Reset/Restore everything
        if (!string.IsNullOrEmpty(UIEvents.currentSelectedCrewMember)){
            // Runs before subscribing, so a selection made while the holder was disabled is
            // restored.
            OnCrewMemberChanged(UIEvents.currentSelectedCrewMember);
        }

        UIEvents.crewMemberChanged += OnCrewMemberChanged;

        Backend.Services.CrewService.crewDataUpdatedEvent += OnCrewDataUpdated;
    }

    private void OnDisable() {
        UIEvents.crewMemberChanged -= OnCrewMemberChanged;

        Backend.Services.CrewService.crewDataUpdatedEvent -= OnCrewDataUpdated;

        crewModelShowing = false;
    }

    void OnCrewDataUpdated() {
        LogMessage("Crew member Holder :: crew member Updated " + currMemberID);

        // Re-running with the unchanged ID goes through the "same member" branch, which reacts to
        // changes in onMission.
        OnCrewMemberChanged(currMemberID);
    }

    void OnCrewMemberChanged(string memberID) {
        if (string.IsNullOrEmpty(memberID)) return;

        LogMessage("Crew member changed to " + memberID + " :: old crew member : " + currMemberID);

        // Crew data is fetched again on every call, even when the ID has not changed, so onMission
        // and inventory are current.
        currCrewData = Backend.Services.CrewService.GetCrewMember(memberID);

        if (memberID != currMemberID) {
            //Update the character
            if (string.IsNullOrEmpty(currMemberID)) {
                // On the very first selection the model is built at once if the member is not on a
                // mission. The elevator logic below then still runs.
                if (currCrewMember == null && !currCrewData.onMission) {
                    currMemberID = memberID;

                    LogMessage("Create Crew member : " + memberID);

                    UpdateCrewMember();
                }
            }

            LogMessage("Crew member on mission " + currCrewData.onMission);

            currMemberID = memberID;

            // Three cases. If the elevator is up, it is lowered with the model's going-down
            // animation and SwitchCharacter is passed as the callback. If it is mid-animation, it
            // is hidden with 0.0f instead. Otherwise the swap happens immediately.
            if (elevator.showing) {
                elevator.Hide(() => { SwitchCharacter(); }, 0.1f);

                LogMessage("Elevator down :: Audio play 1");

                if (currCrewMember != null) {
                    currCrewMember.GoingDownTheElevator();
                }

                audioSource.PlayOneShot(elevatorDown);
            } else if (elevator.animating) {
                elevator.Hide(() => { SwitchCharacter(); }, 0.0f);
            } else {
                SwitchCharacter();
            }
        } else {
            LogMessage("Crew member the same as before " + currMemberID);

            // A member now on a mission is sent down with the elevator if it is up; otherwise the
            // model is just hidden.
            if (currCrewData.onMission) {
                LogMessage("Crew member on mission");

                if (elevator.showing) {
                    SendOnMission();
                } else {

                    if (currCrewMember != null) {
                        currCrewMember.gameObject.SetActive(false);
                    }
                }
            } else {

                // When the elevator is down, the model is reactivated or rebuilt. If the holder is
                // showing and the member has inventory, the return-from-mission sequence plays.
                if (!elevator.showing) {
                    if (currCrewMember != null) {
                        currCrewMember.gameObject.SetActive(true);
                    } else {
                        UpdateCrewMember();
                    }

                    if (showing) {
                        if (currCrewData.inventory.Length > 0) {
                            //Return from mission animation
                            ReturnFromMission();
                        }
                    }
                }
            }
        }
    }

    void ShowComplete() {
        LogMessage("Send Event :: Show Complete");

        // Reports the elevator's own showing state rather than a fixed true.
        InvokeCrewModelShowingEvent(elevator.showing);
    }

    /// <summary>
    /// Always destroys the old model first. A member not on a mission gets a fresh model, raised
    /// with the elevator if the holder is showing. A member on a mission gets no model, and only
    /// the showing event is sent.
    /// </summary>
    void SwitchCharacter() {
        if (currCrewMember != null) {
            Destroy(currCrewMember.gameObject);
            currCrewMember = null;
        }

        if (!currCrewData.onMission) {
            LogMessage("Got here :: Crew member is not on mission");

            UpdateCrewMember();

            if (showing) {
                elevator.Show(ShowComplete, 0f);

                currCrewMember.GoingUpTheElevator();

                LogMessage("Elevator Up :: Audio play 1");

                audioSource.PlayOneShot(elevatorUp);
            }
        } else if (showing) {
            LogMessage("Send Event :: Switch Character");

            InvokeCrewModelShowingEvent(elevator.showing);
        }
    }

    void UpdateCrewMember() {
        if (currCrewMember != null) {
            Destroy(currCrewMember.gameObject);
            currCrewMember = null;
        }

        // The prefabMap lookup throws if currMemberID is missing from prefabs. worldPositionStays
        // false keeps the prefab's local transform under the holder.
        GameObject inst = Instantiate(prefabs[prefabMap[currMemberID]].prefab, transform, false);

        currCrewMember = inst.GetComponent<CrewMemberModelController>();
    }

    void ReturnFromMission() {
        // The same 2.2 value is passed to both the elevator and the model's ReturnFromMission.
        elevator.Show(ShowComplete, 2.2f);

        currCrewMember.ReturnFromMission(2.2f);

        LogMessage("Elevator Up :: Audio play 2");

        audioSource.PlayOneShot(elevatorUp);
    }

    void SendOnMission() {
        // Elevator.Hide receives 1.7f together with SendOnMissionComplete as its callback.
        elevator.Hide(SendOnMissionComplete, 1.7f);

        currCrewMember.SendOnMission();

        LogMessage("Elevator down :: Audio play 2");

        audioSource.PlayOneShot(elevatorDown);
    }

    void SendOnMissionComplete() {
        LogMessage("Shuttle Away!");

        currCrewMember.gameObject.SetActive(false);

        // The model is hidden first, and the showing event is sent 2.7 s later through DelayEvent.
        StartCoroutine(DelayEvent(2.7f));
    }

    IEnumerator DelayEvent(float delay) {
        yield return new WaitForSeconds(delay);

        LogMessage("Send Event :: Send On Mission Complete waiter");

        InvokeCrewModelShowingEvent(elevator.showing);
    }

    /// <summary>
    /// After lowering, the model is hidden and the event sent, and then the elevator is snapped by
    /// SnapToShowPos.
    /// </summary>
    void HideComplete() {

        if (currCrewMember != null) {
            currCrewMember.gameObject.SetActive(false);
        }

        LogMessage("Send Event :: Hide Complete");

        InvokeCrewModelShowingEvent(elevator.showing);

        elevator.SnapToShowPos();
    }

    public void Show() {
        LogMessage("Crew member holder :: Show :: currMemberID : " + currMemberID + " :: UIEvents.currentSelectedCrewMember : " + UIEvents.currentSelectedCrewMember);

        showing = true;

        // Snapping to the hidden position first makes the elevator always rise from the bottom.
        elevator.SnapToHidePos();

        if (!currCrewData.onMission) {
            if (currCrewMember != null) {
                // The model is rebuilt when it belongs to a different member than the current crew
                // data.
                if (currCrewMember.member != currCrewData.memberId) {
                    UpdateCrewMember();
                }

                currCrewMember.gameObject.SetActive(true);
                currCrewMember.GoingUpTheElevator();
            }

            elevator.Show(ShowComplete, 0f);

            LogMessage("Elevator Up :: Audio play 3");

            audioSource.PlayOneShot(elevatorUp);
        }
    }

    public void Hide() {
        // The early return makes repeated Hide calls do nothing. The elevator only animates down
        // if it is currently showing.
        if (!showing) return;

        showing = false;

        if (elevator.showing) {
            elevator.Hide(HideComplete, 0f);

            LogMessage("Elevator down :: Audio play 3");

            audioSource.PlayOneShot(elevatorDown);

            if (currCrewMember != null) {
                currCrewMember.GoingDownTheElevator();
            }
        }
    }

    /// <summary>
    /// The body is empty, so every LogMessage call above produces no output.
    /// </summary>
    void LogMessage(string msg) {
    }
}
