/*
 * Shows leaderboard rows through a recycling scroll adapter. UpdateData stores the array in
 * adapterParams, which the adapter reads by index, and then resizes the list. The adapter gives
 * every item the row prefab's size along the scroll axis and binds each visible holder to its
 * LeaderboardRow. Init must run first, because _Adapter is created there.
 */
using frame8.Logic.Misc.Visual.UI;
using frame8.Logic.Misc.Visual.UI.ScrollRectItemsAdapter;
using System;
using UnityEngine;
using Backend.Service;

public class LeaderboardListView : MonoBehaviour
{
    [Header("List Options")]
    public Params adapterParams;

    private ScrollRectAdapter _Adapter;
    private int playerDivision = -1;
    private int playerTier = -1;
    private int selectedDivision = -1;

    public void Init()
    {
        _Adapter = new ScrollRectAdapter();
        _Adapter.Init(adapterParams);
    }

    /// <summary>
    /// The array is not copied into the adapter; UpdateViewsHolder reads adapterParams.data
    /// directly, so the array must stay valid while rows are shown.
    /// </summary>
    public void UpdateData(LeaderboardService.LeaderboardItem[] data)
    {
        adapterParams.data = data;
        UpdateList();
    }

    /// <summary>
    /// Scrolls to the top and empties the list; adapterParams.data keeps the last array.
    /// </summary>
    public void ClearList()
    {
        _Adapter.ScrollTo(0, 0, 0);
        _Adapter.ChangeItemCountTo(0);
    }

    /// <summary>
    /// Disposes the adapter only if Init created it.
    /// </summary>
    void OnDestroy()
    {
        if (_Adapter != null)
        {
            _Adapter.Dispose();
        }
    }

    /// <summary>
    /// Each division step moves selectedDivision by one and rebuilds the list from the current
    /// data.
    /// </summary>
    public void OnNextDivision()
    {
        selectedDivision--;
        UpdateList();
    }

    public void OnPreviousDivision()
    {
        selectedDivision++;
        UpdateList();
    }

    /// <summary>
    /// Scrolls to the top before changing the count, so the rebuilt list starts at row 0.
    /// adapterParams.data must not be null here.
    /// </summary>
    void UpdateList()
    {
        _Adapter.ScrollTo(0, 0, 0);
        _Adapter.ChangeItemCountTo(adapterParams.data.Length);
    }

    //* These Params items are set inside the inspector
    [Serializable]
    public class Params : BaseParams
    {
        public RectTransform rowPrefab;
        [HideInInspector]
        public LeaderboardService.LeaderboardItem[] data;
    }

    //* Views holder class containing references to UI components present in all item prefabs
    public class ItemViewsHolder : BaseItemViewsHolder
    {
        public LeaderboardRow rowComp;

        // Retrieving components (on first run)
        public void UpdateComponents()
        {
            rowComp = root.GetComponent<LeaderboardRow>();
        }
    }

    //* The Views Changing Logic, according to the data
    public class ScrollRectAdapter : ScrollRectItemsAdapter8<Params, ItemViewsHolder>
    {
        /// <summary>
        /// Holds each item's extent along the scroll axis. The same array answers both the height
        /// and the width queries.
        /// </summary>
        private float[] sizes;

        protected override float GetItemHeight(int index)
        {
            return sizes[index];
        }
        protected override float GetItemWidth(int index)
        {
            return sizes[index];
        }

        /// <summary>
        /// The array is reallocated only when the count changes. It is filled with the prefab's
        /// width for a horizontal scroll and its height otherwise, before the base call lays out
        /// the items. For example, 50 items in a vertical list with a prefab 80 high give 50
        /// entries of 80.
        /// </summary>
        public override void ChangeItemCountTo(int itemsCount)
        {
            if (sizes == null || sizes.Length != itemsCount)
                sizes = new float[itemsCount];
            if (_Params.scrollRect.horizontal)
            {
                for (int i = 0; i < itemsCount; ++i)
                {
                    sizes[i] = _Params.rowPrefab.rect.width;
                }
            }
            else
            {
                for (int i = 0; i < itemsCount; ++i)
                {
                    sizes[i] = _Params.rowPrefab.rect.height;
                }
            }
            base.ChangeItemCountTo(itemsCount);
        }

        /// <summary>
        /// The item index maps straight into data. The final row is flagged so LeaderboardRow can
        /// turn on its bottom row.
        /// </summary>
        protected override void UpdateViewsHolder(ItemViewsHolder newOrRecycled)
        {
            int correctedId = newOrRecycled.itemIndex;
            var isLastRow = (correctedId == _Params.data.Length - 1);
            newOrRecycled.rowComp.SetData(_Params.data[correctedId], isLastRow);
        }

        /// <summary>
        /// Sets up a holder from the row prefab for this index, then caches its LeaderboardRow for
        /// later binding.
        /// </summary>
        protected override ItemViewsHolder CreateViewsHolder(int itemIndex)
        {
            var instance = new ItemViewsHolder();
            instance.Init(_Params.rowPrefab, itemIndex);
            instance.UpdateComponents();

            return instance;
        }

        /// <summary>
        /// Any holder can be reused for any index, since every row comes from the same prefab at
        /// the same size.
        /// </summary>
        protected override bool IsRecyclable(ItemViewsHolder potentiallyRecyclable, int indexOfItemThatWillBecomeVisible, float heightOfItemThatWillBecomeVisible)
        {
            return true;
        }
    }
}
