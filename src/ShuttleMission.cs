/*
 * Shows one shuttle slot in one of four states: on a mission, free, for sale or locked. Init hides
 * every state, and SetOnMission hides the other three before filling the crew holder. The other
 * setters only switch their own holder on, so they depend on the slot having been cleared first.
 * Buying a shuttle either spends hard currency at once or sends the player to the store. In the
 * store case it waits for a gems change to retry the purchase, or for the store closing to give
 * up.
 */
using Backend;
using Backend.Model;
using static Backend.Services;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ShuttleMission : ScreenBase
{
    [Header("On Mission")]
    public ShuttleMissionCrewHolder crewOnMissionHolder;
    public LocalizedText crewNameLabel;
    public Image missionIcon;
    public LocalizedTimer timer;
    public LocalizedText buttonLabel;

    [Header("Avaliable")]
    public GameObject avaliableHolder;

    [Header("Purchase")]
    public GameObject purchaseHolder;
    public LocalizedText purchaseButtonLabel;
    public UIButtonBase purchaseButtonButton;

    [Header("Locked")]
    public GameObject lockedHolder;

    private int shuttleCost;

    private UnityAction purchaseShuttleCallback;

    public override void Init()
    {
        base.Init();

        crewOnMissionHolder.Hide();

        avaliableHolder.SetActive(false);
        purchaseHolder.SetActive(false);
        lockedHolder.SetActive(false);
    }

    public void SetOnMission(CrewMemberModel crewData, CrewStyleData crewStyleData, UnityAction purchaseCallback)
    {
        avaliableHolder.SetActive(false);
        purchaseHolder.SetActive(false);
        lockedHolder.SetActive(false);

        crewOnMissionHolder.SetData(crewData, crewStyleData, purchaseCallback);
        crewOnMissionHolder.Show();
    }

    public void SetFreeSlot()
    {
        avaliableHolder.SetActive(true);
    }

    public void SetPurchaseSlot(int cost, UnityAction purchaseCallback)
    {
        // The callback runs only after a successful purchase, from OnBoughtShuttle.
        purchaseShuttleCallback = purchaseCallback;

        purchaseHolder.SetActive(true);
        shuttleCost = cost;
        purchaseButtonLabel.text = cost.ToString();
    }

    public void SetLockedSlot()
    {
        lockedHolder.SetActive(true);
    }

    public void OnBuyShuttle()
    {
        // The button stays disabled until the purchase answers or the store closes without a gems
        // change.
        purchaseButtonButton.disabled = true;

        if (UserService.User.GetBalance(Currency.Hard) < shuttleCost)
        {
            // Whichever of these two events fires first removes both handlers, so each attempt
            // handles only one outcome.
            UserService.userGemsChangedEvent += OnUserGemsChangedEvent;
            UIEvents.closeStoreEvent += OnCloseStoreEvent;
            UIEvents.InvokeGoToStoreEvent(Backend.Service.StoreService.BoughtItem.HardCurrency,
                delegate (Backend.Service.StoreService.BoughtItem boughtItem)
                {
                });
        }
        else
        {
            UserService.BuyShuttle(shuttleCost, OnBoughtShuttle);
        }
    }

    private void OnUserGemsChangedEvent(long debit, long credit, long balance)
    {
        UserService.userGemsChangedEvent -= OnUserGemsChangedEvent;
        UIEvents.closeStoreEvent -= OnCloseStoreEvent;

        // The shop is closed only if it is still showing.
        if (UIManager.instance.shopPanel.showing)
        {
            UIManager.instance.shopPanel.OnClose();
        }

        // Any gems change triggers a retry at the stored cost.
        UserService.BuyShuttle(shuttleCost, OnBoughtShuttle);
    }

    private void OnCloseStoreEvent()
    {
        UserService.userGemsChangedEvent -= OnUserGemsChangedEvent;
        UIEvents.closeStoreEvent -= OnCloseStoreEvent;
        purchaseButtonButton.disabled = false;
    }

    public void OnBoughtShuttle(bool success)
    {
        // Re-enabled after every purchase answer, successful or not.
        purchaseButtonButton.disabled = false;

        if (success && purchaseShuttleCallback != null)
        {
            purchaseShuttleCallback();
        }
    }

}
