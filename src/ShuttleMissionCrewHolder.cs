/*
 * Shows the crew member currently on a shuttle mission: face, name, mission icon, remaining time
 * and a pay-to-skip button. The skip cost is read from the timer's model in SetData and refreshed
 * on each timer update, and that subscription is removed in OnDisable. Skipping pays hard currency
 * through CrewService, or opens the store and retries once hard currency has been bought.
 */
using Backend;
using Backend.Model;
using Backend.Service;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ShuttleMissionCrewHolder : MonoBehaviour
{
    public ImagePivotAligner crewImage;
    public Image missionIcon;
    public LocalizedText nameLabel;
    public LocalizedTimer timer;
    public Text buttonLabel;
    public UIButtonBase buyButton;

    private UnityAction purchaseCallback;

    private CrewMemberType member;
    private int cost;

    public void SetData(CrewMemberModel data, CrewStyleData style, UnityAction purchaseCallback)
    {
        this.purchaseCallback = purchaseCallback;

        member = data.memberId;

        crewImage.sprite = IconData.GetSprite(IconData.UiIconCollections.Icons, style.faceImageID);
        nameLabel.color = style.descriptionColor;
        nameLabel.key = style.memberNameSid;

        CrewMemberMissionModel mission = data.GetActiveMission();

        missionIcon.sprite = IconData.GetSprite(IconData.UiIconCollections.Icons, mission.imageID);
        missionIcon.SetNativeSize();


        // The timer is bound to an ID made of the member name followed by "Mission".
        timer.timerID = data.name + "Mission";
        timer.timerModel.timerUpdatedEvent += TimerUpdated;

        cost = timer.timerModel.costToSkip;

        buttonLabel.text = cost.ToString();
    }

    /// <summary>
    /// A cost equal to the balance is enough. The button stays locked until PayToSkipCallback runs.
    /// </summary>
    public void OnPayToSkip()
    {
        if (cost <= Backend.Services.UserService.GetUser().GetBalance(Currency.Hard))
        {
            buyButton.disabled = true;
            Backend.Services.CrewService.PayToSkipMission(member, cost, PayToSkipCallback);
        }
        else
        {
            UIEvents.InvokeGoToStoreEvent(StoreService.BoughtItem.HardCurrency, delegate (StoreService.BoughtItem boughtItem)
            {
                // Retry the skip once hard currency was bought
                if (boughtItem == StoreService.BoughtItem.HardCurrency)
                {
                    OnPayToSkip();
                }
            });
        }
    }

    private void OnDisable()
    {
        timer.timerModel.timerUpdatedEvent -= TimerUpdated;
    }

    private void PayToSkipCallback(bool success, CrewMemberType memberName, string message)
    {
        // Re-enables the button and calls purchaseCallback whether or not the skip succeeded, so
        // the owner refreshes in either case.
        buyButton.disabled = false;

        if (purchaseCallback != null)
        {
            purchaseCallback();
        }
    }

    private void TimerUpdated()
    {
        // Keeps the displayed and charged cost in step with the timer's current skip price.
        cost = timer.timerModel.costToSkip;
        buttonLabel.text = cost.ToString();
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
