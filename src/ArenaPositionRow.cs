/*
 * Shows one tier's row, with a localized league name, a tier colour on the top glow and one medal
 * per level taken from a pool of medal objects.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Backend.Service;

public class ArenaPositionRow : MonoBehaviour {
    public Image topGlow;
    public LocalizedText leagueText;
    public RectTransform medalHolder;
    public GameObject divider;

    public GameObject medalPrefab;

    private List<ArenaPositionMedal> medals = new List<ArenaPositionMedal>();

    /// <summary>
    /// The tier id is upper-cased for the text key and lower-cased for the colour key. The last
    /// entry in the list is always drawn as the boss level.
    /// </summary>
    public void SetData(string tierId, List<int> medals) {
        leagueText.key = "ID_LEAGUE_" + tierId.ToUpper();
        topGlow.color = ColorSettings.GetColorForKey("league_" + tierId.ToLower() + "_color");
        int lenght = medals.Count;
        for(int i = 0; i<lenght; i++) {
            AddMedal(i, medals[i], i == lenght - 1);
        }
    }

    /// <summary>
    /// Medals are pooled by index: an index past the pool instantiates a new medal under
    /// medalHolder, and a lower index reuses the existing one. Medals beyond the current list are
    /// left as they are.
    /// </summary>
    public void AddMedal(int index, int position, bool bossLevel = false) {
        ArenaPositionMedal medal = null;
        if(index >= medals.Count) {
            var obj = GameObject.Instantiate(medalPrefab, medalHolder, false);
            medal = obj.GetComponent<ArenaPositionMedal>();
            medals.Add(medal);
        } else {
            medal = medals[index];
        }
        medal.SetData(position, bossLevel);
    }

    public void SetDeviderVisibility(bool visible) {
        divider.SetActive(visible);
    }

    public void Show() {
        gameObject.SetActive(true);
    }
    public void Hide() {
        gameObject.SetActive(false);
    }
}
