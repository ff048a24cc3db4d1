/*
 * Controls the bottom bar of the loot crate screen. It subscribes to UI events while enabled and
 * unsubscribes when disabled. Its visibility handler enables or disables four buttons and slides
 * the bar vertically with a 0.2 second DOTween move.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Backend.Model;

public class LootCrateBottomBar : MonoBehaviour {
	public TextButton getLootcrateButton;
	public UIButtonBase topBarLiveTicketsStoreButton;
	public UIButtonBase topBarCurrencyStoreButton;
	public UIButtonBase topBarProfileButton;
    public bool isVisible = true;
	
	/// <summary>
	/// Subscribing here and unsubscribing in OnDisable means the handlers run only while the bar is
	/// active. It also keeps a destroyed bar from staying on the event.
	/// </summary>
	public void OnEnable() {
		UIEvents.engramCollected += OnEngramCollected;
		UIEvents.engramOpened += OnEngramOpened;
		UIEvents.bottomBarVisiblity += BottomBarVisibilityEvent;
	}

	public void OnDisable() {
		UIEvents.engramCollected -= OnEngramCollected;
		UIEvents.engramOpened -= OnEngramOpened;
		UIEvents.bottomBarVisiblity -= BottomBarVisibilityEvent;
	}

	void OnEngramCollected(LootCrateItemModel item, bool haveNextScreen = false) {

	}

	void OnEngramOpened() {
		
	}

    /// <summary>
    /// Showing the bar moves it to y = Defines.BottomExtent. Hiding it moves it to y = -343. The
    /// buttons are disabled before the hide tween starts, so they stop responding while the bar
    /// slides out.
    /// </summary>
    void BottomBarVisibilityEvent(bool visible) {
        isVisible = visible;

        if (visible) {
			topBarLiveTicketsStoreButton.disabled = false;
			topBarCurrencyStoreButton.disabled = false;
			getLootcrateButton.disabled = false;
			topBarProfileButton.disabled = false;
			transform.DOMove(new Vector3(0.0f, Defines.BottomExtent, 0.0f), 0.2f);
		} else {
			topBarLiveTicketsStoreButton.disabled = true;
			topBarCurrencyStoreButton.disabled = true;
			getLootcrateButton.disabled = true;
			topBarProfileButton.disabled = true;
            transform.DOMove(new Vector3(0.0f, -343f, 0.0f), 0.2f);
        }
    }
}
