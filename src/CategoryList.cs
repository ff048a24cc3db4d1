/*
 * Drives a slide-in, recycled scroll list of inventory categories for the currently selected item
 * type. Init builds the list adapter from the inspector parameters, records the on-screen
 * position, and parks the panel one width to the left at zero alpha. Show and Hide tween between
 * those two positions and alphas. RefreshList filters the shared category data by SelectedType,
 * sorts it and writes it into adapterParams.data, which the adapter reads when it binds each
 * visible row. Init must run before any other public method, because it creates the adapter and
 * caches the RectTransform.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Backend.Model;
using Backend.Model.Inventory;
using DG.Tweening;
using frame8.Logic.Misc.Visual.UI;
using frame8.Logic.Misc.Visual.UI.ScrollRectItemsAdapter;
using Models.Customization;

public class CategoryList : MonoBehaviour
{
    [Header("List Options")]
    public Params adapterParams;

    public CanvasGroup cnvsGrp;
    [HideInInspector]
    public bool showing;

    private ScrollRectAdapter _Adapter;
    private Action categorySelectedCallback;
    private RectTransform rt;
    private Vector2 startPos;
    private Vector2 hidePos;

    /// <summary>
    /// Adapter settings, plus the row prefab and the category array the rows bind to; RefreshList
    /// replaces data as a whole.
    /// </summary>
    [Serializable]
    public class Params : BaseParams
    {
        public RectTransform rowPrefab;
        public InventoryCategory[] data;

        /// <summary>
        /// Init sets this to CardSelected, and CreateViewsHolder hands it to every row it creates,
        /// so each card's selection reaches this list.
        /// </summary>
        [HideInInspector]
        public Action<string> selectAction;
    }

    public class ScrollRectAdapter : ScrollRectItemsAdapter8<Params, ItemViewsHolder>
    {
        /// <summary>
        /// Holds one size per item along the scroll axis and is rebuilt in ChangeItemCountTo.
        /// GetItemHeight and GetItemWidth both read it, so every row gets the prefab's size.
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
            {
                sizes = new float[itemsCount];
            }

            // Horizontal lists size rows by the prefab width and vertical ones by its height; for
            // example, a 120x80 prefab gives 80 per row in a vertical list.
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

            base.ChangeItemCountTo(itemsCount);
        }

        protected override void UpdateViewsHolder(ItemViewsHolder newOrRecycled)
        {
            int itemIndex = newOrRecycled.itemIndex;
            // New and recycled holders are rebound by index into the current data array, which
            // must hold at least as many entries as the adapter's item count.
            newOrRecycled.rowComp.SetData(_Params.data[itemIndex]);
        }

        protected override ItemViewsHolder CreateViewsHolder(int itemIndex)
        {
            ItemViewsHolder instance = new ItemViewsHolder();
            instance.Init(_Params.rowPrefab, itemIndex, true, true);
            instance.UpdateComponents();
            instance.rowComp.selectionCallback = _Params.selectAction;
            return instance;
        }

        /// <summary>
        /// Any holder may be reused for any item, since all rows share one prefab and one size.
        /// </summary>
        protected override bool IsRecyclable(ItemViewsHolder potentiallyRecyclable, int indexOfItemThatWillBecomeVisible, float heightOfItemThatWillBecomeVisible)
        {
            return true;
        }
    }

    public class ItemViewsHolder : BaseItemViewsHolder
    {
        public CustomizationCategoryCard rowComp;
        public void UpdateComponents()
        {
            rowComp = root.GetComponent<CustomizationCategoryCard>();
        }
    }

    public void Init(Action selectionCallback)
    {
        cnvsGrp.alpha = 0;
        categorySelectedCallback = selectionCallback;
        adapterParams.selectAction = CardSelected;

        _Adapter = new ScrollRectAdapter();
        _Adapter.Init(adapterParams);
        rt = GetComponent<RectTransform>();
        // The hidden position is the start position moved left by the width. Example: anchored x
        // 40 and width 300 give a hidden x of -260, so the panel sits fully off to the left.
        startPos = rt.anchoredPosition;
        hidePos = startPos;
        hidePos.x -= rt.sizeDelta.x;
        rt.anchoredPosition = hidePos;
    }

    public void Show(bool instant = false)
    {
        // Instant mode still goes through a tween, one of zero length, instead of setting the
        // values directly.
        rt.DOAnchorPos(startPos, instant ? 0 : 0.4f);
        cnvsGrp.DOFade(1, instant ? 0 : 0.4f);
        showing = true;
    }

    public void Hide(bool instant = false)
    {
        // Running tweens are killed first, so a Show still in progress cannot keep moving the
        // panel back in.
        rt.DOKill();
        cnvsGrp.DOKill();
        rt.DOAnchorPos(hidePos, instant ? 0 : 0.4f);
        cnvsGrp.DOFade(0, instant ? 0 : 0.4f);
        showing = false;
    }

    public void RefreshList(bool ScrollToTop = true)
    {
        if (ScrollToTop)
        {
            _Adapter.Parameters.content.anchoredPosition = Vector2.zero;
        }
        var selectedType = SelectedType.itemType;
        List<InventoryCategory> categories = ItemCategoriesData.data.FindAll(
            oFind => oFind.itemType == selectedType && oFind.enabled == true
        );
        Debug.Log("categories.count " + categories.Count + " " + ItemCategoriesData.data.Count);

		// Sorting by unlocked (false first), then by rarity and sort descending, and then
		// reversing puts unlocked categories first, each group in ascending rarity and then
		// ascending sort. Example: A (locked, rarity 2), B (unlocked, rarity 1) and C (unlocked,
		// rarity 2) sort to A, C, B and reverse to B, C, A.
		categories = categories.OrderBy(item => item.unlocked).ThenByDescending(item => item.rarity).ThenByDescending(item => item.sort).ToList();
		categories.Reverse();
        adapterParams.data = categories.ToArray();
        // A full refresh resizes the adapter to the new count and jumps to the first item.
        // Otherwise Refresh runs without ChangeItemCountTo, so the sizes array keeps its previous
        // length.
        if (ScrollToTop)
        {
            _Adapter.ChangeItemCountTo(adapterParams.data.Length);
            _Adapter.ScrollTo(0);
        }
        else
        {
            _Adapter.Refresh();
        }
    }

    public void UpdateHighlights()
    {
        _Adapter.Refresh();
    }

    void OnDestroy()
    {
        if (_Adapter != null)
            _Adapter.Dispose();
    }

    /// <summary>
    /// The short code is only logged; the callback passed to Init takes no arguments.
    /// </summary>
    void CardSelected(string shortCode)
    {
        Debug.Log("Card Selected " + shortCode);
        if (categorySelectedCallback != null)
        {
            categorySelectedCallback();
        }
    }
}
