/*
 * Popup listing division bonuses in a recycling scroll view built on ScrollRectItemsAdapter8. Init
 * creates the adapter with the inspector params. Show sets the item count to 6, which refills the
 * size cache before the base adapter lays out rows. Each row is then filled through
 * UpdateViewsHolder, with its item index used as the division number. Hide deactivates the holder,
 * and CleanUp disposes the adapter.
 */
using System;
using DG.Tweening;
using DG.Tweening.Core;
using frame8.Logic.Misc.Visual.UI;
using frame8.Logic.Misc.Visual.UI.ScrollRectItemsAdapter;
using UnityEngine;
using UnityEngine.UI;

public class SOLRALIODivBonusesPopup : ScreenBase
{
    [Serializable]
    public class Params : BaseParams
    {
        public RectTransform rowPrefab;
    }

    public class ItemViewsHolder : BaseItemViewsHolder
    {
        public SOLRALIODivBonusRow rowComp;
        public bool isHeader;

        public void UpdateComponents()
        {
            rowComp = root.GetComponent<SOLRALIODivBonusRow>();
        }
    }

    public class ScrollRectAdapter : ScrollRectItemsAdapter8<Params, ItemViewsHolder>
    {
        /// <summary>
        /// One size per item, returned for both height and width, so each value must suit the
        /// scroll direction.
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
            // The array is reallocated only when the item count changes; otherwise it is refilled
            // in place.
            if (sizes == null || sizes.Length != itemsCount)
            {
                sizes = new float[itemsCount];
            }

            // A horizontal list uses the prefab's width for every item, and a vertical list uses a
            // fixed 341 for every item.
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
                    sizes[i] = 341f;
                }
            }

            base.ChangeItemCountTo(itemsCount);
        }

        protected override void UpdateViewsHolder(ItemViewsHolder newOrRecycled)
        {
            int index = newOrRecycled.itemIndex;

            // The item index becomes the division, so items 0 to 5 show divisions 0 to 5.
            newOrRecycled.rowComp.SetData(index);
        }

        protected override ItemViewsHolder CreateViewsHolder(int itemIndex)
        {
            ItemViewsHolder viewsHolder = new ItemViewsHolder();
            viewsHolder.isHeader = itemIndex == 0;
            viewsHolder.Init(_Params.rowPrefab, itemIndex, true, true);
            viewsHolder.UpdateComponents();
            return viewsHolder;
        }

        /// <summary>
        /// Every row comes from the same prefab, so any holder can be reused for any index.
        /// </summary>
        protected override bool IsRecyclable(ItemViewsHolder potentiallyRecyclable, int indexOfItemThatWillBecomeVisible, float heightOfItemThatWillBecomeVisible)
        {
            return true;
        }
    }   

    [Header("Divison Bonuses Popup")]
    public GameObject holder;
    public Params adapterParams;

    ScrollRectAdapter _Adapter;
    int playerGhoztTime = 0;

    public override void Init()
    {
        base.Init();
        _Adapter = new ScrollRectAdapter();
        _Adapter.Init(adapterParams);

        showing = false;
    }

    public override void Show(bool instant = false)
    {
        base.Show(instant);

        // Six items cover divisions 0 through 5, and each Show rebuilds the list.
        _Adapter.ChangeItemCountTo(6);
        holder.SetActive(true);
    }

    public override void OnClose()
    {
        showing = false;
    }

    public override void Hide(bool instant = false)
    {
        base.Hide(instant);
        holder.SetActive(false);
    }

    public override void CleanUp()
    {
        base.CleanUp();
        if (_Adapter != null)
            _Adapter.Dispose();
    }

}
