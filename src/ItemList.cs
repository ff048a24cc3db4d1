/*
 * Drives a recycled scrolling list of customization item cards and slides the list on and off
 * screen. Init must run first: it builds the adapter from the inspector params, routes card
 * selection back through CardSelected, and parks the panel off to the right. RefreshList filters
 * the store inventory by the currently selected type and category, sorts it, and hands the array
 * to the adapter, which binds each visible card in UpdateViewsHolder. Selecting a card notifies
 * the outer callback and then moves the adapter's remembered selected index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Backend.Model.Inventory;
using DG.Tweening;
using frame8.Logic.Misc.Visual.UI.ScrollRectItemsAdapter;
using UnityEngine;
using UnityEngine.Purchasing;

public class ItemList : MonoBehaviour
{
    [Serializable]
    public class Params : BaseParams
    {
        public RectTransform rowPrefab;
        public InventoryItem[] data;

        /// <summary>
        /// Init sets this to CardSelected, and CreateViewsHolder copies it onto each new card, so
        /// it must be assigned before the adapter creates any views.
        /// </summary>
        [HideInInspector] public System.Action<int, string> selectAction;
    }

    public class ItemViewsHolder : BaseItemViewsHolder
    {
        public CustomizationItemCard rowComp;
        public void UpdateComponents(){
            rowComp = root.GetComponent<CustomizationItemCard>();
        }
    }

    public class ScrollRectAdapter : ScrollRectItemsAdapter8<Params, ItemViewsHolder>
    {
        /// <summary>
        /// Holds one size per item, all equal to the row prefab's width or height, and is refilled
        /// whenever the item count changes.
        /// </summary>
        float[] sizes;
        int selectedIdx = -1;
        /// <summary>
        /// Both axes read the same array, which holds widths for a horizontal scroll rect and
        /// heights otherwise.
        /// </summary>
        protected override float GetItemHeight(int index) {
            return sizes[index];
        }

        protected override float GetItemWidth(int index) {
            return sizes[index];
        }

        public override void ChangeItemCountTo(int itemsCount)
        {
            // The array is reallocated only when the count differs, and the loops below overwrite
            // every entry either way.
            if(sizes == null || sizes.Length != itemsCount)
                sizes = new float[itemsCount];

            if(_Params.scrollRect.horizontal)
            {
                for(int i = 0; i < itemsCount; i++)
                {
                    sizes[i] = _Params.rowPrefab.rect.width;
                }
            }
            else
            {
                for(int i = 0; i < itemsCount; i++)
                {
                    sizes[i] = _Params.rowPrefab.rect.height;
                }
            }
            base.ChangeItemCountTo(itemsCount);
        }

        protected override void UpdateViewsHolder(ItemViewsHolder newOrRecycled){
            int index = newOrRecycled.itemIndex;

            // Binding an equipped item records its index as the selected one, so the last equipped
            // item bound is the one remembered.
            if(_Params.data[index].equiped)
                selectedIdx = index;

            newOrRecycled.rowComp.SetData(index, _Params.data[index]);
        }

        protected override ItemViewsHolder CreateViewsHolder(int itemIndex) {
            var instance = new ItemViewsHolder();

            // rowComp is null until UpdateComponents runs, so the selection callback can only be
            // attached after that call.
            instance.Init(_Params.rowPrefab, itemIndex, true, true);
            instance.UpdateComponents();
            instance.rowComp.selectionCallback = _Params.selectAction;
            
            return instance;
        }

        /// <summary>
        /// Deselects the previous card only if it is currently visible, then stores the new index;
        /// the new card itself is not selected here.
        /// </summary>
        public void UpdateSelectedCard(int index){
            if (selectedIdx != -1) {
                var lastSelectedCard = GetItemViewsHolderIfVisible(selectedIdx);
                if(lastSelectedCard != null)
                    lastSelectedCard.rowComp.SetSelected(false);
            }
            selectedIdx = index;
        }

        /// <summary>
        /// Any views holder may be reused for any item, since every row comes from the same prefab
        /// with the same size.
        /// </summary>
        protected override bool IsRecyclable(ItemViewsHolder potentiallyRecyclable, int indexOfItemThatWillBecomeVisible, float heightOfItemThatWillBecomeVisible){
            return true;
        }
    }

    [Header("List Options")]
    public Params adapterParams;
    public CanvasGroup cnvsGrp;
    [HideInInspector]
    public bool showing = false;

    ScrollRectAdapter _Adapter;
    Action itemSelectedCallback;

    RectTransform rt;
    Vector2 startPos, hidePos;

    public void Init(Action selectionCallback){
        cnvsGrp.alpha = 0;
        itemSelectedCallback = selectionCallback;
        adapterParams.selectAction = CardSelected;
        _Adapter = new ScrollRectAdapter();
        _Adapter.Init(adapterParams);

        rt = GetComponent<RectTransform>();
        startPos = rt.anchoredPosition;
        hidePos = startPos;
        // The panel is shifted right by 60% of its width; e.g. a width of 500 moves x by 300.
        hidePos.x += rt.sizeDelta.x * 0.6f;//Off screen plz
        rt.anchoredPosition = hidePos;
    }

    /// <summary>
    /// Instant mode uses a duration of 0. Show does not stop running tweens, whereas Hide kills
    /// them first so that an earlier Show does not work against its slide and fade.
    /// </summary>
    public void Show (bool instant = false) {
        rt.DOAnchorPos (startPos, instant ? 0 : 0.4f);
        cnvsGrp.DOFade (1, instant ? 0 : 0.4f);
        showing = true;
    }
    public void Hide (bool instant = false) {
        rt.DOKill ();
        cnvsGrp.DOKill ();
        rt.DOAnchorPos (hidePos, instant ? 0 : 0.4f);
        cnvsGrp.DOFade (0, instant ? 0 : 0.4f);
        showing = false;
    }

    public void RefreshList (bool ScrollToTop = true) {
		if (ScrollToTop)
			_Adapter.Parameters.content.anchoredPosition = Vector2.zero;

        var selectedType = Models.Customization.SelectedType.itemType;
        var selectedCategory = Models.Customization.SelectedCategory.selectedCategory;
        var items = Backend.Services.StoreService.inventory;
        // selectedCategory is dereferenced inside the filter, so it must be set whenever any item
        // of the selected type exists.
        var itemsToShow = items.FindAll(oFind => (oFind.type == selectedType)).FindAll(oFind => oFind.category == selectedCategory.shortCode);

        // OrderBy puts unowned items first, then sorts by descending rarity and sort value;
        // Reverse flips this to owned first with ascending rarity and sort. Example: A owned
        // Common, B owned Legendary and C unowned Epic sort to C, B, A and reverse to A, B, C.
        // Items tied on every key end up in the opposite of their inventory order.
        itemsToShow = itemsToShow.OrderBy(item => item.ownedByUser).ThenByDescending((item => item.rarity)).ThenByDescending((item => item.sort)).ToList();
        itemsToShow.Reverse();

        adapterParams.data = itemsToShow.ToArray();
		if (ScrollToTop) {
			// Changing the count refills the sizes for the new data length, whereas without
			// ScrollToTop the adapter is only refreshed and the content position is left as it
			// was.
			_Adapter.ChangeItemCountTo (adapterParams.data.Length);
			_Adapter.ScrollTo (0, 1, 0);
		}
		else
			_Adapter.Refresh ();
    }

    public void ScrollToItem(InventoryItem item){
        var itemIdx = -1;
        var len = adapterParams.data.Length;
        for (var i = 0; i < len; i++)
        {
            // Matches on shortCode, so the first entry with that code wins, and an item missing
            // from the current list leaves the scroll unchanged.
            if(adapterParams.data[i].shortCode == item.shortCode){
                itemIdx = i;
                break;
            }                
        }
        if(itemIdx >= 0)
            _Adapter.ScrollTo(itemIdx, 0.5f, 0f);
    }
	
    void OnDestroy (){
        // _Adapter is null if Init never ran.
        if (_Adapter != null)
            _Adapter.Dispose ();
    }

    /// <summary>
    /// Called by a card with its index and shortCode; the outer callback runs before the selected
    /// index moves.
    /// </summary>
    void CardSelected (int idx, string shortCode) {
        Debug.Log ("Card Selected " + shortCode);
        if (itemSelectedCallback != null)
        	itemSelectedCallback.Invoke ();
        _Adapter.UpdateSelectedCard(idx);
    }
}
