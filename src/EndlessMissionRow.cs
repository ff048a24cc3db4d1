/*
 * Shows one mission row: its localized label, its progress, and either the complete marker or the
 * skip button. Skipping opens a confirmation popup. On yes it skips if the soft-currency balance
 * covers the cost; otherwise it opens the store and waits. A coin change then closes the shop and
 * retries the payment, while closing the store re-enables the button.
 */
using UnityEngine;
using UnityEngine.UI;

using Backend;
using Backend.Model;
using static Backend.Services;

public class EndlessMissionRow : MonoBehaviour
{
	public LocalizedText label;
	public ProgressBar progressBar;
	public UIButtonBase skipButton;
	public GameObject completeIndicator;

	private string missionId;
	private int skipCost;

	public void Init()
	{
		progressBar.Init();
	}

	public void SetData(MissionModel.Mission mission)
	{
		missionId = mission.id;
		label.key = "ID_EM_" + mission.id;
		progressBar.Target = mission.target;
		// Completed missions show a full bar whatever their counted progress.
		progressBar.Value = !mission.completed ? mission.TotalCount : mission.target;
		skipCost = mission.costToSkip;
		if (progressBar.Percentage >= 1f)
		{
			completeIndicator.SetActive(true);
			skipButton.gameObject.SetActive(false);
		}
		else
		{
			completeIndicator.SetActive(false);
			skipButton.gameObject.SetActive(true);
			skipButton.disabled = false;
		}
	}

	public void OnSkipMission()
	{
		// Disabled while the popup or the store flow is open so a second tap cannot start another.
		skipButton.disabled = true;

		PopupManager.Show("ID_POPUP_EM_SKIP_HEADER", "ID_POPUP_EM_SKIP_MESSAGE",
		new PopupManager.PopupButtonData[]
		{
			new PopupManager.PopupButtonData(Localization.GetLocalizedString("ID_POPUP_YES_COST", skipCost), PayToSkipConfirmed)
			{
				iconCollection = IconData.UiIconCollections.Currencies,
				iconId = ServiceHelper.GetCurrencyIconId(Currency.Soft)
			},
			new PopupManager.PopupButtonData("ID_POPUP_NO", PayToSkipCanceled)
		}, PopupManager.PopupTypes.Default, 
		new PopupManager.PopupOptions
		{
			forceVerticalButtonLayout = true
		});
	}

	private void PayToSkipConfirmed()
	{
		if (Backend.Services.UserService.User.GetBalance(Currency.Soft) >= skipCost)
		{
			MissionService.SkipMission(missionId);
			return;
		}
		else
		{
			UserService.userCoinChangedEvent += OnUserCoinsChangedEvent;
			UIEvents.closeStoreEvent += OnCloseStoreEvent;
			UIEvents.InvokeGoToStoreEvent(Backend.Service.StoreService.BoughtItem.SoftCurrency, null, false);
		}
	}

	private void OnUserCoinsChangedEvent(long debit, long credit, long balance)
	{
		// Each handler unsubscribes from both events first, so only whichever of coin change or
		// store close comes first takes effect.
		UserService.userCoinChangedEvent -= OnUserCoinsChangedEvent;
		UIEvents.closeStoreEvent -= OnCloseStoreEvent;
		if(UIManager.instance.shopPanel.showing) UIManager.instance.shopPanel.OnClose();
		PayToSkipConfirmed();
	}

	private void OnCloseStoreEvent()
	{
		UserService.userCoinChangedEvent -= OnUserCoinsChangedEvent;
		UIEvents.closeStoreEvent -= OnCloseStoreEvent;
		skipButton.disabled = false;
	}

	private void PayToSkipCanceled()
	{
		skipButton.disabled = false;
	}
}
