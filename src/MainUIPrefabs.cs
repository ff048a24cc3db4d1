/*
 * After one second of scaled game time from start, the in-game loot crate screen is shown by
 * setting its showing flag.
 */
using System.Collections;
using UnityEngine;

public class MainUIPrefabs : MonoBehaviour {

    public LootCrateIngameScreen lootCrateIngameScreen;

    private void Start () {
        StartCoroutine (DelayShowLootCrateScreen (1f));
    }

    private IEnumerator DelayShowLootCrateScreen (float delay) {
        yield return new WaitForSeconds (delay);
        lootCrateIngameScreen.showing = true;
    }
}
