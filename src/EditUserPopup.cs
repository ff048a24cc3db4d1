/*
 * Lets the user edit a name and a flag in two tabs of one popup. Init links the tab selection to
 * OnTabChanged and prepares both selectors. ShowEditUserPopup brings the popup to the front and
 * selects the "name" tab. OnClose runs the close action, cleans up the selectors and tabs, and
 * hides.
 */
using UnityEngine.Events;

/// <summary>
/// Popup to edit the user's name and flag
/// </summary>
public class EditUserPopup : PopupBase {
	[UnityEngine.Header("Edit User Popup")]
	public NameSelectorHolder nameHolder;
	public FlagSelectorHolder flagsHolder;
	public TabHolder tabHolder;

	private UnityAction closeAction;


	public override void Init() {
		base.Init();

		tabHolder.Init();
		tabHolder.selectionCallback = OnTabChanged;

		nameHolder.Init();
		flagsHolder.Init();
	}

	public void ShowEditUserPopup(UnityAction closeAction) {
		this.closeAction = closeAction;

		transform.SetAsLastSibling();
		// Invoking the callback makes OnTabChanged run, so the name selector is visible on every
		// opening.
		tabHolder.SetSelected("name", invokeCallback : true);
		gameObject.SetActive(true);
	}


	void OnTabChanged(string id) {
		bool showNameSelector = false;
		bool showFlagSelector = false;

		// An unrecognised id leaves both selectors hidden.
		switch (id) {
			case "name" :
				showNameSelector = true;
				break;

			case "flags" :
				showFlagSelector = true;
				break;
		}

		nameHolder.showing = showNameSelector;
		flagsHolder.showing = showFlagSelector;
	}


	public void OnClose() {

		if (closeAction != null) {
			closeAction();
		}
		nameHolder.CleanUp();
		flagsHolder.CleanUp();
		tabHolder.CleanUp();

		Hide();
	}
}
