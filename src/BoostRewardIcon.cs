/*
 * Displays one boost reward as a rarity icon plus a row of level pips. Each SetData overload
 * converts its type argument and stores the level. SetIcon then enables the single matching icon,
 * and SetLevels replaces the pips with fresh copies of the hidden levelIcon template under
 * levelHolder.
 */
using UnityEngine;
using UnityEngine.UI;
using Backend.Model;

public class BoostRewardIcon : MonoBehaviour
{
    public enum BoostRewardType
    {
        None = 0,
        Common = 1,
        Rare = 2,
        Legendary = 3,
        Epic = 4
    }

    /// <summary>
    /// Type set in the inspector; Start applies it when it is not None.
    /// </summary>
    public BoostRewardType m_type;

    [HeaderAttribute("GameObjects")]
    public Image commonIcon;
    public Image rareIcon;
    public Image epicIcon;
    public Image legendaryIcon;
    public Image levelIcon;
    public GameObject levelHolder;

    /// <summary>
    /// Pip copies from the last SetLevels call, destroyed before new ones are made.
    /// </summary>
    private GameObject[] currLevels;

    public int m_level = 1;

    private void Start()
    {
        if (m_type != BoostRewardType.None)
        {
            SetData(m_type, m_level);
        }
    }

    public void SetData(int type, int level)
    {
        m_type = GetLootRewardTypeByInt(type);
        m_level = level;
        SetIcon();
        SetLevels();
    }

    public void SetData(string type, int level)
    {
        this.m_type = GetLootRewardTypeByString(type);
        this.m_level = level;
        SetIcon();
        SetLevels();
    }

    public void SetData(BoostRewardType type, int level)
    {
        this.m_type = type;
        this.m_level = level;
        SetIcon();
        SetLevels();
    }

    /// <summary>
    /// Matching is case sensitive, and any unknown string falls back to Common.
    /// </summary>
    private BoostRewardType GetLootRewardTypeByString(string rewardType)
    {
        switch (rewardType)
        {
            case "common":
                return BoostRewardType.Common;
            case "rare":
                return BoostRewardType.Rare;
            case "legendary":
                return BoostRewardType.Legendary;
            case "epic":
                return BoostRewardType.Epic;

            default:
                return BoostRewardType.Common;
        }
    }

    /// <summary>
    /// Maps by position rather than by enum value: 2 gives Epic, whose value is 4, and 3 gives
    /// Legendary, whose value is 3. Values outside 0 to 3 give Common.
    /// </summary>
    private BoostRewardType GetLootRewardTypeByInt(int rewardType)
    {
        switch (rewardType)
        {
            case 0:
                return BoostRewardType.Common;
            case 1:
                return BoostRewardType.Rare;
            case 2:
                return BoostRewardType.Epic;
            case 3:
                return BoostRewardType.Legendary;
            default:
                return BoostRewardType.Common;
        }
    }

    private void SetIcon()
    {
        // Disable gameobjects before choosing which one to turn on
        commonIcon.gameObject.SetActive(false);
        rareIcon.gameObject.SetActive(false);
        legendaryIcon.gameObject.SetActive(false);
        epicIcon.gameObject.SetActive(false);
        // levelIcon is the template for the pips, so it stays hidden and its copies are activated
        // one by one in SetLevels. A type of None leaves every icon off.
        levelIcon.gameObject.SetActive(false);
        switch (m_type)
        {
            case BoostRewardType.Common:
                commonIcon.gameObject.SetActive(true);
                break;
            case BoostRewardType.Rare:
                rareIcon.gameObject.SetActive(true);
                break;
            case BoostRewardType.Legendary:
                legendaryIcon.gameObject.SetActive(true);
                break;
            case BoostRewardType.Epic:
                epicIcon.gameObject.SetActive(true);
                break;
            default:
                break;
        }
    }

    private void ClearLevels()
    {
        if (currLevels == null || currLevels.Length == 0)
        {
            return;
        }

        int count = currLevels.Length;
        for (int i = 0; i < count; i++)
        {
            Destroy(currLevels[i]);
        }
    }

    private void SetLevels()
    {
        // Clear levels before setting it again
        ClearLevels();

        // Get level
        int count = m_level;
        // One pip per level: level 3 makes three copies and level 0 an empty row, while a negative
        // level makes the array creation throw.
        currLevels = new GameObject[count];
        for (int i = 0; i < count; i++)
        {
            Image levelImage = Instantiate(levelIcon, levelHolder.transform, false);
            levelImage.gameObject.SetActive(true);

            currLevels[i] = levelImage.gameObject;
        }
    }
}
