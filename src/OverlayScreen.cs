/*
 * Shows tutorial overlay prefabs over the screen, one instance per overlay type, keyed by the
 * type's name. ShowItem instantiates the prefab, marks it as current and the screen as showing,
 * and listens for game state changes so every overlay is cleared on entering the locker room.
 * RemoveItem and ClearAllItems destroy instances and, once none remain, clear the showing flag and
 * stop listening.
 */
using UnityEngine;
using static Backend.Services;
using System.Collections.Generic;

public class OverlayScreen : ScreenBase {
    public enum OverlayType {
        None,
        AimDiagonaly,
        AimUp,
        TouchScreen,
        LootCrateDrag
    }

    [Header("Overlay Screen")]
    public GameObject aimDiagonalyPrefab;
    public GameObject aimUpPrefab;
    public GameObject touchScreenPrefab;
    public GameObject lootCrateDragPrefab;

	/// <summary>
	/// Type of the most recently shown overlay; None once that overlay has been removed.
	/// </summary>
	private OverlayType currItemType = OverlayType.None;

    private Dictionary<string, GameObject> items = new Dictionary<string, GameObject>();

    public GameObject ShowItem(OverlayType type) {
        if (type == OverlayType.None) {
            return null;
        }

        GameObject prefab = null;

        switch (type) {
            case OverlayType.AimDiagonaly:
                prefab = aimDiagonalyPrefab;
                break;
            case OverlayType.AimUp:
                prefab = aimUpPrefab;
                break;
            case OverlayType.TouchScreen:
                prefab = touchScreenPrefab;
                break;
            case OverlayType.LootCrateDrag:
                prefab = lootCrateDragPrefab;
                break;
        }

        // A type whose prefab field is unassigned shows nothing and returns null.
        if (prefab != null) {
            GameObject instance = Instantiate(prefab, transform, false);
            currItemType = type;
            // Dictionary.Add throws if an overlay of this type is already shown.
            items.Add(type.ToString(), instance);
            showing = true;
            GameEvents.gameStateEvent += OnGameStateEvent;
            return instance;
        }

        return null;
    }

    void OnGameStateEvent(GameManager.State state) {
        if (state == GameManager.State.LockerRoom) {
            ClearAllItems();
        }
    }

	public void RemoveItem(OverlayType type) {
		if (type == OverlayType.None) {
			return;
		}

        string itemName = type.ToString();

        if (items.ContainsKey(itemName)) {
            Destroy(items[itemName]);
            items.Remove(itemName);
        }

        // Removing the current item resets it to None, not to an older overlay that is still on
        // screen.
        if (!items.ContainsKey(currItemType.ToString())) {
            currItemType = OverlayType.None;
        }

        if (items.Count == 0) {
            showing = false;
            GameEvents.gameStateEvent -= OnGameStateEvent;
        }
	}

    public void RemoveCurrentItem() {
        if (currItemType != OverlayType.None) {
            RemoveItem(currItemType);
        }
    }

    public void ClearAllItems() {
        foreach (string itemKey in items.Keys) {
            Destroy(items[itemKey]);
        }

        items.Clear();

        currItemType = OverlayType.None;
        showing = false;
        GameEvents.gameStateEvent -= OnGameStateEvent;
    }
}
