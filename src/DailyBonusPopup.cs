/// <summary>
/// Popup holding the daily bonus panel
/// </summary>
public class DailyBonusPopup : ScreenBase {
	[UnityEngine.Header("Panels Screen")]
	public DailyBonusPanel dailyBonusPanel;


	public override void Init() {
		base.Init();

		// hide initially
		Hide(show : false);

		UIEvents.showDailyBonusPopupEvent += ShowDailyBonusPane;
	}

	/// <summary>
	/// Unsubscribes from the static event; without this call the event keeps a reference to this
	/// popup.
	/// </summary>
	public void OnCleanup() {
		UIEvents.showDailyBonusPopupEvent -= ShowDailyBonusPane;
	}

	public override void OnClose() {
		Hide(show : false);

		UIEvents.InvokeDailyBonusPopupHiddenEvent();
	}

	void ShowDailyBonusPane() {
		// The event is ignored unless the locker room is the current screen.
		if(UIEvents.currScreen == UIEvents.UIScreen.LockerRoomScreen) {
			Show(show : false);

			dailyBonusPanel.Show();
		}
	}
}
