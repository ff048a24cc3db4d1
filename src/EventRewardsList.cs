using Backend.Model;
using static Backend.Model.EventsMetaDataModel;
using static Backend.Services;
using System.Collections.Generic;
using System.Security.Policy;
using UnityEngine;
using UnityEngine.UI;
using frame8.Logic.Misc.Visual.UI;
using frame8.Logic.Misc.Visual.UI.ScrollRectItemsAdapter;

/// <summary>
/// Contact point for our adapter. Instantiation; initialization with item count; item updates all happen (indirectly) through this class
/// </summary>
public class EventRewardsList : MonoBehaviour
{
    // Two types of cells: a header row and a regular reward row. These are prefabs that will be instantiated as needed
    [System.Serializable]
    public class Params : BaseParams
    {
        public RectTransform headerRowPrefab;
        public RectTransform regularRowPrefab;

        public RowData[] rowData;

        public bool isProggressionList = true;
    }

    public Params adapterParams;

    // Spawner object, if you will. Not to be confused with the View Holders which will only hold the rows' views 
    // (buttons, images, texts, etc.), not game objects, which the actual IOS recycling system uses
    private ScrollRectAdapter _Adapter;

    /// <summary>
    /// Must run before UpdateData or Hide, which use the adapter created here.
    /// </summary>
    public void Init()
    {
        _Adapter = new ScrollRectAdapter();
        _Adapter.Init(adapterParams);
    }

    public void Hide()
    {
        // Scrolling back to the start before emptying the list leaves the next UpdateData starting
        // from the top.
        _Adapter.ScrollTo(0, 0, 0);
        _Adapter.ChangeItemCountTo(0);
    }

    private void OnDestroy()
    {
        if (_Adapter != null) _Adapter.Dispose();
    }

    public void UpdateData(bool isProgression)
    {
        // Stored on the shared params so the header row can tell which tab it is rendering.
        adapterParams.isProggressionList = isProgression;

        int count = 0;

        var metadata = EventsService.MetaData.GetEventById(EventsService.CurrentEventId);
        var progression = EventsService.Progression.GetProgressData(EventsService.CurrentEventId);

        if (isProgression)
        {
            // Progression
            var rewardsList = metadata.progressionRewards.tiers;

            count = rewardsList.Count;
            adapterParams.rowData = new RowData[count];

            for (int i = 0; i < count; i++)
            {
                RowData newRowData = new RowData();
                newRowData.headerText = Localization.GetLocalizedString("ID_EVENTS_STAGE_PARAM", i + 1);

                int target = rewardsList[ i ].target;

                string objective = Localization.GetLocalizedString("ID_EVENTS_GOAL_" + metadata.progressionRewards.key);
                newRowData.descriptionText = Localization.GetLocalizedString("ID_EVENTS_PROGRESSION_" + metadata.progressionRewards.descKey + "_DESC", target, objective);
                newRowData.rewards = rewardsList[ i ].rewards;

                // A stage counts as complete when its index is below progression.currentStage and
                // current when equal, so with currentStage 2, stages 0 and 1 are complete and
                // stage 2 is highlighted.
                newRowData.isComplete = i < progression.currentStage;
                newRowData.isSelected = i == progression.currentStage;

                adapterParams.rowData[ i ] = newRowData;
            }
        }
        else
        {
            // Leaderboard
            var rewardsList = metadata.leaderboardRewards.leaderBoardRewards;
            count = rewardsList.Count;
            adapterParams.rowData = new RowData[count];

            for (int i = 0; i < count; i++)
            {
                LeaderboardReward reward = rewardsList[ i ];
                RowData newRowData = new RowData();

                // Set headers
                if (reward.startRank == reward.endRank)
                {
                    newRowData.headerText = Localization.GetLocalizedString("ID_EVENTS_REWARDS_LEADERBOARD_POSITION", reward.startRank);
                    newRowData.isSelected = progression.rank >= reward.startRank && progression.rank <= reward.endRank;
                }
                else if (reward.endRank < 0)
                {
                    newRowData.headerText = Localization.GetLocalizedString("ID_EVENTS_REWARDS_LEADERBOARD_POSITION_END", reward.startRank);
                    newRowData.isSelected = progression.rank >= reward.startRank;
                }
                else
                {
                    newRowData.headerText = Localization.GetLocalizedString("ID_EVENTS_REWARDS_LEADERBOARD_POSITION_RANGE", reward.startRank, reward.endRank);
                    newRowData.isSelected = progression.rank >= reward.startRank && progression.rank <= reward.endRank;
                }

                // Set description
                string objective = Localization.GetLocalizedString("ID_EVENTS_GOAL_" + metadata.leaderboardRewards.key);
                string desc = Localization.GetLocalizedString("ID_EVENTS_LEADERBOARD_" + metadata.leaderboardRewards.descKey + "_DESC", objective);

                newRowData.descriptionText = desc;
                newRowData.rewards = reward.rewards;

                adapterParams.rowData[ i ] = newRowData;
            }
        }

        _Adapter.ScrollTo(0, 0, 0);
        // Adapter item 0 is always the header, so row data index i lives at item i + 1; an empty
        // reward list still yields one item, the header.
        _Adapter.ChangeItemCountTo(count + 1); // One extra item for the header row
    }

    /// <summary>
    /// This is a simple wrapper around all the row's view elements 
    /// </summary>
    public class ItemViewsHolder : BaseItemViewsHolder
    {
        // Set when this holder is the header row
        public EventRewardHeaderRow headerRowComp;

        // Set when this holder is a regular row
        public EventRewardRow rowComp;

        // Will be checked based on position of item
        public bool isHeader = false;

        // In order to avoid unnecessary calls to GetComponent<>() at runtime, these will be initialized as soon as the prefab
        // corresponding to this instance is created.
        public void UpdateComponents()
        {
            if (isHeader)
            {
                headerRowComp = root.GetComponent<EventRewardHeaderRow>();
            }
            else
            {
                rowComp = root.GetComponent<EventRewardRow>();
            }
        }
    }

    // Will be passed through params
    public class RowData
    {
        public string headerText;
        public string descriptionText;
        public List<RewardModel> rewards;

        public bool isComplete = false;
        public bool isSelected = false;
    }

    /// <summary>
    /// Adapter that recycles the header row and the reward rows
    /// </summary>
    public class ScrollRectAdapter : ScrollRectItemsAdapter8<Params, ItemViewsHolder>
    {
        // Current row heights (or widths when scrolling horizontally)
        private float[] sizes;


        /// <summary>This will be called by the system each time a certain cell will become visible (as a result of resizing, repositioning, scrolling etc.)</summary>
        /// <param name="index">Index of the cell instance which will always be >= 0 and less than <see cref="ItemsCount"/></param>
        protected override float GetItemHeight(int index)
        {
            // You return the item's height here
            return sizes[ index ];
        }

        /// <summary>This will be called by the system each time a certain cell will become visible (as a result of resizing, repositioning, scrolling etc.)</summary>
        /// <param name="index">Index of the cell instance which will always be >= 0 and less than <see cref="ItemsCount"/></param>
        protected override float GetItemWidth(int index)
        {
            // You return the item's width here
            return sizes[ index ];
        }

        /// <summary>
        /// Call this to reset the adapter's items list, specifying a new list item count
        /// </summary>
        public override void ChangeItemCountTo(int itemsCount)
        {
            if (sizes == null || sizes.Length != itemsCount)
            {
                // The sizes array is reallocated only when the count changes, and every entry is
                // rewritten below, so stale sizes from a previous list never survive.
                sizes = new float[ itemsCount ];
            }

            // Set height/width of items
            if (_Params.scrollRect.horizontal == true)
            {
                // Horizontal layout gives every item, the header included, the regular row width.
                for (int i = 0; i < itemsCount; ++i)
                {
                    sizes[ i ] = _Params.regularRowPrefab.rect.width;
                }
            }
            else
            {
                for (int i = 0; i < itemsCount; ++i)
                {
                    float height = 0;

                    // In vertical layout only item 0 takes the header prefab height, matching the
                    // prefab chosen in CreateViewsHolder.
                    if (i == 0)
                    {
                        var rect = _Params.headerRowPrefab.rect;
                        height = rect.height;
                    }
                    else
                    {
                        height = _Params.regularRowPrefab.rect.height;
                    }

                    sizes[ i ] = height;
                }
            }

            base.ChangeItemCountTo(itemsCount);
        }

        /// <summary>This is called initially for each visible item and later on only for those coming into sight and requiring an update</summary>
        protected override void UpdateViewsHolder(ItemViewsHolder newOrRecycled)
        {
            int itemIndex = newOrRecycled.itemIndex;

            if (newOrRecycled.isHeader)
            {
                newOrRecycled.headerRowComp.SetData(_Params.isProggressionList);
            }
            else
            {
                // Item indices are shifted by one because item 0 is the header, so item 1 shows
                // rowData[0].
                newOrRecycled.rowComp.SetData(_Params.rowData[ itemIndex - 1 ]);
            }
        }

        /// <summary>
        /// Picks the prefab to instantiate by analyzing the itemIndex: the first item is the header, the rest are regular rows.
        /// Item view holders are created on the fly
        /// </summary>
        protected override ItemViewsHolder CreateViewsHolder(int itemIndex)
        {
            var instance = new ItemViewsHolder();

            if (itemIndex == 0)
            {
                // The prefab is picked from itemIndex here, and IsRecyclable keeps header and
                // regular holders from being swapped, so isHeader stays true to the instantiated
                // prefab.
                instance.Init(_Params.headerRowPrefab, itemIndex, isInitiallyDisabled: true, unrecyclable: true);
                instance.isHeader = true;
            }
            else
            {
                instance.Init(_Params.regularRowPrefab, itemIndex, isInitiallyDisabled: true, unrecyclable: true);
            }
            
            // This must run after isHeader is set, otherwise a header holder would look up the row
            // component instead of the header component.
            instance.UpdateComponents();

            return instance;
        }

        /// <summary>
        /// Only necessary because different prefabs are used for the header and the regular rows
        /// </summary>
        protected override bool IsRecyclable(ItemViewsHolder potentiallyRecyclable, int indexOfItemThatWillBecomeVisible, float heightOfItemThatWillBecomeVisible)
        {
            // The header can only be reused as the header, and regular rows only as regular rows
            if (indexOfItemThatWillBecomeVisible == 0)
            {
                // A holder is reusable only for an item of its own kind; returning false makes the
                // adapter create a new holder.
                if (potentiallyRecyclable.isHeader)
                {
                    return true;
                }
            }
            else
            {
                if (!potentiallyRecyclable.isHeader)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
