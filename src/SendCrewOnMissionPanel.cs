/*
 * Builds the scrolling list of missions a crew member can be sent on, with one row per mission
 * model. SetData destroys the previous rows and picks the member's missions or extraMissions by
 * page. It then instantiates a row prefab for each mission, sums the rows' minimum heights to size
 * the list, decides whether scrolling is needed, and sets the header and description keys for the
 * member type. Every row gets OnSendCrewOnMission as its callback, so a send started from one row
 * toggles the buy buttons of all rows. The nested row-data classes and CreateDebugData build
 * hardcoded rows in a separate shape from the models the list shows.
 */
using Backend.Model;
using static Backend.Services;
using UnityEngine;
using UnityEngine.UI;

public class SendCrewOnMissionPanel : ScreenBase
{
	public LocalizedText header;
    public GameObject rowPrefab;
	public ScrollRect scroller;
	public RectTransform list;
	public LocalizedText descriptionLabel;
	public GameObject scrollIndicator;

    [HideInInspector]
    public int pageId = 1;

	private CrewMemberMissionModel[] currRowData;
    private SendCrewOnMissionRow[] currRows;

    /// <summary>
    /// Height of the scroll viewport, read on the first SetData and kept afterwards. A value of -1
    /// means it has not been measured yet.
    /// </summary>
    private float listHolderSize = -1;

    public void SetData(string memberID, int pageId = 1)
    {
        // Old rows must be destroyed before currRows is replaced, because afterwards nothing here
        // refers to their objects.
        ClearList();
        this.pageId = pageId;
        if (pageId > 0)
        {
            currRowData = CrewService.GetCrewMember(memberID).missions;
        }
        else
        {
            currRowData = CrewService.GetCrewMember(memberID).extraMissions;
        }

        int len = currRowData.Length;
        // Parallel to currRowData, so GetRow(i) returns the row built from mission i.
        currRows = new SendCrewOnMissionRow[len];

        float listHeight = 0;

        for (int i = 0; i < len; i++)
        {
            GameObject gob = Instantiate(rowPrefab, list, false);
            SendCrewOnMissionRow script = gob.GetComponent<SendCrewOnMissionRow>();
            script.SetData(memberID, currRowData[i]);
            script.sendOnMissionCallback = OnSendCrewOnMission;
            // Heights add up. For example, three rows with minHeight 120 give a list 360 high.
            listHeight += script.minHeight;
            currRows[i] = script;
        }

        if (listHolderSize == -1)
        {
            listHolderSize = scroller.GetComponent<RectTransform>().rect.height;
        }

		// A width delta of 0 leaves the width to the anchors, so only the height follows the rows.
		list.sizeDelta = new Vector2(0, listHeight);
        // Scrolling and the indicator turn on only when the rows are taller than the viewport.
        // With a viewport 300 high, rows totalling 360 scroll and rows totalling exactly 300 do
        // not.
        scroller.vertical = listHeight > listHolderSize;
		scrollIndicator.SetActive(listHeight > listHolderSize);

		UpdateHeader(Backend.Service.CrewService.GetMemberFromID(memberID), pageId);
    }

    /// <summary>
    /// Maps member type and page to localization keys. Trainer uses the GPU keys on page 0 and the
    /// UPU keys on any other page, while Loot and Boost ignore the page. Any other type leaves both
    /// keys empty.
    /// </summary>
    private void UpdateHeader(CrewMemberType crewMemberType, int pageId)
    {
        string headerKey = string.Empty;
        string descriptionKey = string.Empty;
        switch(crewMemberType)
        {
            case CrewMemberType.Trainer:
                if (pageId == 0)
                {
                    headerKey = "ID_CREW_GPU_HEADER";
                    descriptionKey = "ID_CREW_GPU_DESCRIPTION";
                }
                else
                {
                    headerKey = "ID_CREW_UPU_HEADER";
                    descriptionKey = "ID_CREW_UPU_DESCRIPTION";
                }
                break;
            case CrewMemberType.Loot:
                headerKey = "ID_CREW_GET_LOOT_CRATES";
                descriptionKey = "ID_CREW_LOOT_SOM_DESCRIPTION";
                break;
			case CrewMemberType.Boost:
				headerKey = "ID_CREW_GET_SCORE_BOOSTERS";
				descriptionKey = "ID_CREW_BOOST_SOM_DESCRIPTION";
				break;
		}

        header.key = headerKey;
        descriptionLabel.key = descriptionKey;
    }

    /// <summary>
    /// Receives true when a row starts a send and false when the backend answers. Every visible buy
    /// button therefore stays locked while a request is pending.
    /// </summary>
    private void OnSendCrewOnMission(bool sending)
    {
        int len = currRows.Length;
        for (int i = 0; i < len; i++)
        {
            currRows[i].SetBuyButtonDisabled(sending);
        }
    }

    private void ClearList()
    {
        // There is nothing to destroy on the first call, while currRows is still null.
        if (currRows == null || currRows.Length == 0) return;

        // Scrolls back to the top so the next set of rows starts in view.
        list.anchoredPosition = Vector2.zero;
        int len = currRows.Length;
        for (int i = 0; i < len; i++)
        {
            Destroy(currRows[i].gameObject);
        }
    }

    public SendCrewOnMissionRow GetRow(int index)
    {
        // Returns null when no rows exist or the index is past the end.
        if (currRows == null || currRows.Length == 0 || index >= currRows.Length) return null;

        return currRows[index];
    }

    /// <summary>
    /// Returns fixed sample rows: three loot rows when memberID is "loot", otherwise four trainer
    /// rows. Arguments follow the constructor order; for example, the galactic loot row has time
    /// 28800, cost 1600, level limit 20 and rarity chance 3.
    /// </summary>
    private SendCrewOnMissionRowDataBase[] CreateDebugData(string memberID)
    {
        if (memberID == "loot")
        {
            SendLootOnMissionRowData[] rowDataLoot = new SendLootOnMissionRowData[3];
            rowDataLoot[0] = new SendLootOnMissionRowData("ID_CREW_LOOT_SOM_PLANET_MISSION", "ID_CREW_LOOT_SOM_RARITY1_DESC", "planetaryMission", 7200, 500, -1, 1, true);
            rowDataLoot[1] = new SendLootOnMissionRowData("ID_CREW_LOOT_SOM_STELLAR_MISSION", "ID_CREW_LOOT_SOM_RARITY2_DESC", "stellarMission", 14400, 900, -1, 2, false, true);
            rowDataLoot[2] = new SendLootOnMissionRowData("ID_CREW_LOOT_SOM_GALACTIC_MISSION", "ID_CREW_LOOT_SOM_RARITY3_DESC", "galacticMission", 28800, 1600, 20, 3, false, false);
            return rowDataLoot;
        }
        else
        {
            SendTrainerOnMissionRowData[] rowDataTrainer = new SendTrainerOnMissionRowData[4];
            rowDataTrainer[0] = new SendTrainerOnMissionRowData("ID_CREW_TRAINER_SOM_KICK_FORCE", "ID_CREW_TRAINER_SOM_LEVEL", "temp", 7200, 500, -1, 3, true);
            rowDataTrainer[1] = new SendTrainerOnMissionRowData("ID_CREW_TRAINER_SOM_RECOVERY", "ID_CREW_TRAINER_SOM_LEVEL", "temp", 45000, 500, 9, 8, false, true);
            rowDataTrainer[2] = new SendTrainerOnMissionRowData("ID_CREW_TRAINER_SOM_AIM_ASSIST", "ID_CREW_TRAINER_SOM_LEVEL", "temp", 45000, 500, 18, 0, false, false);
            rowDataTrainer[3] = new SendTrainerOnMissionRowData("ID_CREW_TRAINER_SOM_AIM_ASSIST", "ID_CREW_TRAINER_SOM_LEVEL", "temp", 55000, 500, 27, 0, false, false);
            return rowDataTrainer;
        }
    }

    /// <summary>
    /// Shared fields for one hardcoded mission row. The subclass constructors overwrite every
    /// field, and enabled defaults to true when omitted.
    /// </summary>
    public class SendCrewOnMissionRowDataBase
    {
        public SendCrewOnMissionRow.SendOnMissionRowType m_type;
        public string m_headerSID;
        public string m_descriptionSID;
        public int m_timeToComplete;
        public int m_cost;
        public string m_imageID;
        public bool m_isNewContent;

        public int m_levelLimit = -1;
        public bool m_enabled = true;
    }

    public class SendTrainerOnMissionRowData : SendCrewOnMissionRowDataBase
    {
        public int m_currSkillLevel;

        /// <summary>
        /// Fixes the row type to Trainer and stores the current skill level alongside the shared
        /// fields.
        /// </summary>
        public SendTrainerOnMissionRowData(string headerSID, string descriptionSID, string imageID, int timeToComplete, int cost, int levelLimit, int currSkillLevel, bool isNewContent, bool enabled = true)
        {
            m_type = SendCrewOnMissionRow.SendOnMissionRowType.Trainer;
            m_headerSID = headerSID;
            m_descriptionSID = descriptionSID;
            m_imageID = imageID;
            m_timeToComplete = timeToComplete;
            m_cost = cost;
            m_levelLimit = levelLimit;
            m_currSkillLevel = currSkillLevel;
            m_isNewContent = isNewContent;
            m_enabled = enabled;
        }
    }

    public class SendLootOnMissionRowData : SendCrewOnMissionRowDataBase
    {
        public int m_rarityChance = 1;

        /// <summary>
        /// Fixes the row type to Loot. The constructor's rarityChance replaces the field default of
        /// 1.
        /// </summary>
        public SendLootOnMissionRowData(string headerSID, string descriptionSID, string imageID, int timeToComplete, int cost, int levelLimit, int rarityChance, bool isNewContent, bool enabled = true)
        {
            m_type = SendCrewOnMissionRow.SendOnMissionRowType.Loot;
            m_headerSID = headerSID;
            m_descriptionSID = descriptionSID;
            m_imageID = imageID;
            m_timeToComplete = timeToComplete;
            m_cost = cost;
            m_levelLimit = levelLimit;
            m_rarityChance = rarityChance;
            m_isNewContent = isNewContent;
            m_enabled = enabled;
        }
    }
}
