/// <summary>
/// Popup holding the daily bonus panel
/// </summary>
public class DailyBonusPopup : ScreenBase {
	[UnityEngine.Header("Panels Screen")]
	public DailyBonusPanel dailyBonusPanel;


	public override void Init() {
		base.Init();

		// hide initially
		Hide(instant : false);

		// The pane opens whenever this event is raised, until OnCleanup removes the handler.
		UIEvents.showDailyBonusPopupEvent += ShowDailyBonusPane;
	}

	public void OnCleanup() {
		UIEvents.showDailyBonusPopupEvent -= ShowDailyBonusPane;
	}

	public override void OnClose() {
		Hide(instant : false);
		dailyBonusPanel.Hide();

		// Notifies listeners after both the popup and the panel are hidden.
		UIEvents.InvokeDailyBonusPopupHiddenEvent();
	}

	void ShowDailyBonusPane() {
		// Requests made while any other screen is current are ignored.
		if(UIEvents.currScreen == UIEvents.UIScreen.LockerRoomScreen) {
			Show(instant : false);

			dailyBonusPanel.Show();
		}
	}
}
