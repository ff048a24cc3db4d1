/*
 * Builds a panel that lists, for one arena, a row per unlocked tier with a medal for each level,
 * or a locked message instead. SetData reads the arena, tier and level progress from
 * CareerService, turns each level into a medal value and hands the list to a pooled
 * ArenaPositionRow keyed by tier id. Rows are created once and then reused or hidden on later
 * calls. The panel height grows by 60 units per extra visible row, measured from the size captured
 * in Init, so Init must run before SetData.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using Backend.Model;
using static Backend.Services;

public class ArenaPositionInfoPanel : MonoBehaviour {
    public RectTransform rowHolder;
    public LocalizedText lockedLabel;

    public GameObject rowPrefab;

    private RectTransform m_rectTransform;
    private Dictionary<string, ArenaPositionRow> rows = new Dictionary<string, ArenaPositionRow>();

    /// <summary>
    /// Counts rows shown by the last full SetData pass. It sizes the panel and is reset only when
    /// an unlocked arena is shown.
    /// </summary>
    private int activeRows = 0;

    /// <summary>
    /// Height baseline for exactly one row. It is read by UpdateSize, so it must be captured before
    /// any resize.
    /// </summary>
    private Vector2 startSize;

    public void Init() {
        startSize = rectTransform.sizeDelta;
    }

    /// <summary>
    /// An index of -1 stands for an arena the caller treats as locked. An arena without progression
    /// shows its required level instead. Otherwise every tier is walked, and each tier with
    /// progression gets a row.
    /// </summary>
    public void SetData(int arenaIndex) {
        if(arenaIndex == -1) {
            lockedLabel.key = "ID_LOCKED_ARENA";
            lockedLabel.gameObject.SetActive(true);
            UpdateSize(activeRows);
            HideAllRows();
            return;
        }

        var arena = CareerService.GetArenaByIndex(arenaIndex);
        var progression = CareerService.GetArenaProgression(arena.id);
        if(progression == null) {
            // The parameter is set and then applied silently, followed by a single Refresh, so the
            // text is built once with the level filled in.
            lockedLabel.SetParam(arena.levelRequired);
            lockedLabel.silentKey = "ID_UNLOCKS_AT_LEVEL";
            lockedLabel.Refresh();
            lockedLabel.gameObject.SetActive(true);
            UpdateSize(activeRows);
            HideAllRows();
            return;
        }

        lockedLabel.gameObject.SetActive(false);
        activeRows = 0;

        // Remembers the last tier that got a row, so only that row loses its divider after the
        // loop.
        string lastRow = string.Empty;
        for(int i = 0; i < arena.tiers.Length; i++) {
            var tierId = arena.tiers[i].id;

            var tierProg = CareerService.GetTierProgression(arena.id, tierId);
            // A tier without progression hides any row pooled for it earlier, so stale tiers from
            // a previous arena do not stay visible.
            if(tierProg != null) {
                lastRow = tierId;
                var medals = new List<int>();
                for(int j = 0; j < arena.tiers[i].levels.Length; j++) {
                    var level = CareerService.GetLevelByIndex(arenaIndex, i, j);
                    var levelProg = CareerService.GetLevelProgression(arena.id, tierId, arena.tiers[i].levels[j].id);
                    if(levelProg != null) {
                        int index = 0;
                        // Boss levels have no placing. They become 1 once currentStreak reaches
                        // the required streak and 0 before that, and ArenaPositionMedal shows 1 as
                        // the boss icon.
                        if(level.type == CareerModel.Level.Type.Boss) {
                            index = levelProg.currentStreak < level.streak ? 0 : 1;
                        } else {
                            index = levelProg.position;
                        }
                        medals.Add(index);
                    } else {
                        // -1 marks a level with no progression. It falls through to the disabled
                        // medal sprite.
                        medals.Add(-1);
                    }
                }

                AddRow(tierId, medals);
            } else {
                HideRow(tierId);
            }
        }
        
        UpdateSize(activeRows);

        if(rows.ContainsKey(lastRow)) {
            rows[lastRow].SetDeviderVisibility(false);
        }
    }

    /// <summary>
    /// Reuses the row pooled for this tier or instantiates one under rowHolder. Each call turns the
    /// divider back on and adds one to activeRows.
    /// </summary>
    private void AddRow(string tierId, List<int> medals) {
        ArenaPositionRow row = null;
        if(rows.ContainsKey(tierId)) {
            row = rows[tierId];
        } else {
            var obj = GameObject.Instantiate(rowPrefab, rowHolder, false);
            row = obj.GetComponent<ArenaPositionRow>();
            rows.Add(tierId, row);
        }
        row.SetData(tierId, medals);
        row.SetDeviderVisibility(true);
        row.Show();
        activeRows++;
    }

    /// <summary>
    /// Hides the rows for the four Tier enum values, whose names match the tier ids used as
    /// dictionary keys.
    /// </summary>
    private void HideAllRows() {
        HideRow(Backend.Service.CareerService.Tier.Regular);
        HideRow(Backend.Service.CareerService.Tier.Pro);
        HideRow(Backend.Service.CareerService.Tier.Elite);
        HideRow(Backend.Service.CareerService.Tier.Master);
    }

    private void HideRow(Backend.Service.CareerService.Tier tier) {
        HideRow(tier.ToString());
    }
    private void HideRow(string tierId) {
        if(rows.ContainsKey(tierId)) {
            rows[tierId].Hide();
        }
    }

    /// <summary>
    /// Zero rows is treated as one. For example, with a start height of 100 and 3 rows the panel
    /// becomes 100 + 60 * 2 = 220 tall.
    /// </summary>
    private void UpdateSize(int activeRows) {
        if(activeRows == 0) {
            activeRows = 1;
        }

        rectTransform.sizeDelta = new Vector2(startSize.x, startSize.y + 60 * (activeRows - 1));
    }

    /// <summary>
    /// Looks up the RectTransform on first use and caches it.
    /// </summary>
    public RectTransform rectTransform {
        get {
            if(m_rectTransform == null) {
                m_rectTransform = GetComponent<RectTransform>();
            }
            return m_rectTransform;
        }
    }
}
