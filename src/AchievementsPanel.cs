/*
 * Shows the player's achievements in a recycling scroll list, showing for each achievement line
 * only the next level that is still unclaimed. When shown, the panel rebuilds the list from the
 * achievements service and listens for its loaded event so it can rebuild again. It unsubscribes
 * when hidden or destroyed. The nested adapter gives every row the row prefab's size and fills
 * each recycled row from the params data array, so that array must be set before the item count
 * changes.
 */
using System.Collections.Generic;
using frame8.Logic.Misc.Other.Extensions;
using UnityEngine;

public class AchievementsPanel : ScreenBase
{
    [Header("List Options")]
    public Params adapterParams;

    /// <summary>
    /// Created in Init, so Init must run before Show, which calls into it without a null check.
    /// </summary>
    ScrollRectAdapter _Adapter;
    /// <summary>
    /// Maps each shortCodeBase to the highest claimed level seen for it, or 0 when none is claimed;
    /// it is rebuilt on every refresh.
    /// </summary>
    Dictionary<string, int> achievementProgress = new Dictionary<string, int>();

    public override void Init()
    {
        base.Init();

        _Adapter = new ScrollRectAdapter();
        _Adapter.Init(adapterParams);
    }

    public override void Show(bool instant = false)
    {
        // Resets the scroll position to the top each time the panel opens.
        _Adapter.ScrollTo(0, 0, 0);
        RefreshList();
        // Removing before adding keeps a single subscription when Show is called several times
        // without a Hide in between.
        Backend.Service.AchievementsService.achievementsLoadedEvent -= RefreshList;
        Backend.Service.AchievementsService.achievementsLoadedEvent += RefreshList;
        base.Show(false);
    }

    void RefreshList()
    {
        achievementProgress.Clear();
        var achievements = Backend.Services.AchievementsService.achievements; 
        var tranformedAchievements = new List<Backend.Model.Achievement>();
        foreach(var achievement in achievements)
        {
            string shortCodeBase = achievement.shortCodeBase;
            if(!achievementProgress.ContainsKey(shortCodeBase))
            {
                achievementProgress[shortCodeBase] = 0;
            }

            // First pass: record the highest claimed level per line, so the second pass knows how
            // far the player has got.
            if (achievement.claimed && achievement.level > achievementProgress[shortCodeBase])
            {
                achievementProgress[shortCodeBase] = achievement.level;
            }
        }
            
        foreach(var achievement in achievements)
        {
            if(achievement.claimed)
                continue;

            // Keeps only the next unclaimed level of each line. With levels 1, 2 and 3 and level 1
            // claimed, the stored value is 1: level 2 passes because 2-1 is not above 1, and level
            // 3 is skipped because 2 is above 1.
            if(achievementProgress.ContainsKey(achievement.shortCodeBase) && (achievement.level - 1) > 
                achievementProgress[achievement.shortCodeBase])
                continue;

            tranformedAchievements.Add(achievement);
        }

        // The data must be in place before the count changes, because row updates index into this
        // array.
        adapterParams.data = tranformedAchievements.ToArray();
        _Adapter.ChangeItemCountTo(adapterParams.data.Length);
    }

    public override void Hide(bool instant = false)
    {
        Backend.Service.AchievementsService.achievementsLoadedEvent -= RefreshList;
        base.Hide(false);
        // Empties the list, so a later Show rebuilds it from fresh service data.
        ClearMessages();
    }

    void ClearMessages()
    {
        ClearList();
    }

    public void ClearList()
    {
        if (_Adapter != null)
        {
            _Adapter.ScrollTo(0, 0, 0);
            _Adapter.ChangeItemCountTo(0);
        }
    }

    void OnDestroy()
    {
        // Unsubscribing here stops the service event from calling RefreshList on a destroyed
        // panel.
        Backend.Service.AchievementsService.achievementsLoadedEvent -= RefreshList;
        if (_Adapter != null)
            _Adapter.Dispose();
    }

    [System.Serializable]
    public class Params :
    frame8.Logic.Misc.Visual.UI.ScrollRectItemsAdapter.BaseParams
    {
        public RectTransform rowPrefab;
        public Backend.Model.Achievement[] data;
    }

    public class ItemViewsHolder :
        frame8.Logic.Misc.Visual.UI.ScrollRectItemsAdapter.BaseItemViewsHolder
    {
        public AchievementItem rowComp;

        public void UpdateComponents()
        {
            rowComp = root.GetComponent<AchievementItem>();
        }
    }

    public class ScrollRectAdapter :
        frame8.Logic.Misc.Visual.UI.ScrollRectItemsAdapter.ScrollRectItemsAdapter8<Params, ItemViewsHolder>
    {
        /// <summary>
        /// Holds one size per item; on a horizontal list it stores widths and on a vertical one
        /// heights, so both getters read the same array.
        /// </summary>
        float[] sizes;

        protected override float GetItemHeight(int index)
        {
            return sizes[index];
        }

        protected override float GetItemWidth(int index)
        {
            return sizes[index];
        }

        public override void ChangeItemCountTo(int itemsCount)
        {
            // The array is reallocated only when the count changes; otherwise it is overwritten in
            // place.
            if (sizes == null || sizes.Length != itemsCount)
                sizes = new float[itemsCount];

            if (_Params.scrollRect.horizontal)
            {
                for (int i = 0; i < itemsCount; i++)
                {
                    sizes[i] = _Params.rowPrefab.rect.width;
                }
            }
            else
            {
                for (int i = 0; i < itemsCount; i++)
                {
                    sizes[i] = _Params.rowPrefab.rect.height;
                }
            }

            // The sizes are filled before the base class gets the new count, so a size lookup for
            // any new index finds an entry.
            base.ChangeItemCountTo(itemsCount);
        }

        protected override void UpdateViewsHolder(ItemViewsHolder newOrRecycled)
        {
            // Populate the cells
            int itemIndex = newOrRecycled.itemIndex;
            newOrRecycled.rowComp.SetData(_Params.data[itemIndex]);
        }

        protected override ItemViewsHolder CreateViewsHolder(int itemIndex)
        {
            var instance = new ItemViewsHolder();
            // UpdateComponents must come after Init, since it reads the root that Init sets up.
            instance.Init(_Params.rowPrefab, itemIndex, true, true);
            instance.UpdateComponents();
            return instance;
        }

        protected override bool IsRecyclable(ItemViewsHolder potentiallyRecyclable, int indexOfItemThatWillBecomeVisible, float heightOfItemThatWillBecomeVisible)
        {
            // Any holder can be reused, because every row has the same prefab size.
            return true;
        }
    }
}
