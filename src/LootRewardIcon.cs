/*
 * Shows a rarity icon and a row of copied level markers. Any of the three SetData overloads turns
 * an int, a string or an enum value into a rarity type. It then calls SetIcon, which leaves only
 * one rarity image visible, and SetLevels, which destroys the old markers and copies the hidden
 * level icon template m_level times into levelHolder. Start applies values set in the inspector,
 * but only when the type is not None.
 */
using UnityEngine;
using UnityEngine.UI;

public class LootRewardIcon : MonoBehaviour {

    /// <summary>
    /// The declaration order here is Common, Rare, Legendary, Epic. The int mapping below uses a
    /// different order, so casting an int to this enum does not match GetLootRewardTypeByInt.
    /// </summary>
    public enum LootRewardType {
        None,
        Common,
        Rare,
        Legendary,
        Epic
    }


    public LootRewardType m_type;

    [Header("GameObjects")]
    public Image commonIcon;
    public Image rareIcon;
    public Image legendaryIcon;
    public Image epicIcon;
    public Image levelIcon;
    public GameObject levelHolder;

    public int m_level = 1;
    /// <summary>
    /// Holds the markers made by the last SetLevels call, so the next call can destroy them.
    /// </summary>
    GameObject[] currLevels;

    void Start() {
        if (m_type != LootRewardType.None) {
            SetData(m_type, m_level);
        }
    }

    public void SetData(int type, int level) {
        m_type = GetLootRewardTypeByInt(type);
        m_level = level;
        SetIcon();
        SetLevels();
    }

    public void SetData(string type, int level) {
        m_type = GetLootRewardTypeByString(type);
        m_level = level;
        SetIcon();
        SetLevels();
    }

    public void SetData(LootRewardType type, int level) {
        m_type = type;
        m_level = level;
        SetIcon();
        SetLevels();
    }

    /// <summary>
    /// Matching is exact and case-sensitive. "Rare" or any unknown string becomes Common.
    /// </summary>
    LootRewardType GetLootRewardTypeByString(string rewardType) {
        switch (rewardType) {
            case "common":
                return LootRewardType.Common;
            case "rare":
                return LootRewardType.Rare;
            case "legendary":
                return LootRewardType.Legendary;
            case "epic":
                return LootRewardType.Epic;
            default:
                return LootRewardType.Common;
        }
    }

    /// <summary>
    /// Maps 0 to Common, 1 to Rare, 2 to Epic and 3 to Legendary. Any other value becomes Common.
    /// </summary>
    LootRewardType GetLootRewardTypeByInt(int rewardType) {
        switch (rewardType) {
            case 0:
                return LootRewardType.Common;
            case 1:
                return LootRewardType.Rare;
            case 2:
                return LootRewardType.Epic;
            case 3:
                return LootRewardType.Legendary;
            default:
                return LootRewardType.Common;
        }
    }

    /// <summary>
    /// Hides every image, including the levelIcon template, then shows just the one for m_type.
    /// None shows no rarity image at all.
    /// </summary>
    void SetIcon() {
        commonIcon.gameObject.SetActive(false);
        rareIcon.gameObject.SetActive(false);
        legendaryIcon.gameObject.SetActive(false);
        epicIcon.gameObject.SetActive(false);
        levelIcon.gameObject.SetActive(false);
        switch (m_type) {
            case LootRewardType.Common:
                commonIcon.gameObject.SetActive(true);
                break;
            case LootRewardType.Rare:
                rareIcon.gameObject.SetActive(true);
                break;
            case LootRewardType.Legendary:
                legendaryIcon.gameObject.SetActive(true);
                break;
            case LootRewardType.Epic:
                epicIcon.gameObject.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// Unity's Destroy removes the objects at the end of the frame, so old markers stay in the
    /// hierarchy until then.
    /// </summary>
    void ClearLevels() {
        if (currLevels == null || currLevels.Length == 0) {
            return;
        }

        int amount = currLevels.Length;

        for (int i = 0; i < amount; i++) {
            Destroy(currLevels[i]);
        }
    }

    /// <summary>
    /// A level of 3 makes three markers and a level of 0 makes none. A negative level makes the
    /// array allocation throw an OverflowException.
    /// </summary>
    void SetLevels() {
        ClearLevels();

        int amount = m_level;
        currLevels = new GameObject[amount];

        for (int i = 0; i < amount; i++) {
            Image currLevel = Instantiate(levelIcon, levelHolder.transform, false);
            // Each copy is switched on because SetIcon hides the template it is copied from.
            currLevel.gameObject.SetActive(true);
            currLevels[i] = currLevel.gameObject;
        }
    }

}
