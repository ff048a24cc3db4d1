using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using frame8.Logic.Misc.Visual.UI.ScrollRectItemsAdapter;

/// <summary>
/// Shows a recycling list whose rows at indices 0 and 5 use the header prefab and all other rows
/// use the regular prefab.
/// </summary>
public class AdaptiveListView : MonoBehaviour
{
	// Here we specify our item prefabs, and initialize our adapter with them
	[System.Serializable]
	public class Params : BaseParams // all public fields of a class deriving from BaseParams, and which are Serializable by Unity, will be initialized in the Inspector as they're initialized here
	{
		public RectTransform headerRowPrefab;
		public RectTransform regularRowPrefab;

		/// <summary>
		/// Item count passed to the adapter on Start. The fixed header indices 0 and 5 only appear
		/// when this is at least 6.
		/// </summary>
		public int rowCount;
	}


	// For simplicity's sake, we don't initialize the prefabs manually, instead
	// exposing them in the Unity Editor via adapterParams. This way the initialization 
	// becomes Editor based, works with Drag-n-Drop, and we also spare some lines of code

	public Params adapterParams;


	private ScrollRectAdapter _Adapter;


	void Start()
	{
		_Adapter = new ScrollRectAdapter();

		// Sets the adapter's params, then sets the item count
		_Adapter.Init(adapterParams);
		// Init must run before ChangeItemCountTo, because the size calculation reads _Params
		// (scrollRect and the prefabs).
		_Adapter.ChangeItemCountTo(adapterParams.rowCount);
	}

	void OnDestroy()
	{
		if (_Adapter != null)
			_Adapter.Dispose(); // Needed to clean up resources
	}


	// The ItemViewsHolder class represent the most granular row/item of the list. 
	// Since this is the most basic layout, it has no much base functionality, so we create and derive our own from BaseItemViewsHolder.
	// Here we also get references to UI elements so we don't have GetComponent every time we update the views.
	public class ItemViewsHolder : BaseItemViewsHolder
	{
		public Row rowComp;
		/// <summary>
		/// Set only at creation time. IsRecyclable compares it with the incoming index so header
		/// and regular roots never swap.
		/// </summary>
		public bool isHeader;

		// This is called (by one of its base classes) when the root layout was allocated by the adapter (which
		// in this case it's the first time for this row/item). It is this function's responsibility to find any sub-view or
		// UiComponent (in this case the Row class) in the item's layout, so we can cache it with CollectViews(), for faster use later in UpdateViewsHolder() overriden method.
		public override void CollectViews()
		{
			base.CollectViews();

			// populate our views (root was already initialized in the base implementation of this function)
			rowComp = root.GetComponent<Row>();
		}
	}


	// Most RecyclerView-type adapters who's item prefab size is known (or is calculable by some mean) will look a lot like the following one.
	// This type of adapter is suited for some simple or more advanced cases. It allows you to hold your data-item models however you want, in a List,
	// and provides some of the commonly used functionality of such an adapter.
	//
	// Besides implementing the MANDATORY functions, there are some other things (needed or not) you may want to understand:
	//	1. The rows layout can have any anchor/pivot, but I advise you to first try 0.5, because that's the most "intuitive" and tested one.
	//	2. To minimize any garbage collection, keep in mind how/what you're declaring as local variables in Update() & Co
	//	3. GetItemSize() could be called very 'time' very often, specially when you're calculating how many items can fit in the viewport;Make sure it's math calculations only.
	//	4. If you modify the count of your items, you will have to call ChangeItemCountTo(newCount) or ResetItems(newCount) or any sort of refresh() in this class, as this class is the logic behind 
	//	a ScrollRect "RecyclerView"
	public class ScrollRectAdapter : ScrollRectItemsAdapter8<Params, ItemViewsHolder>
	{
		// items height will be calculated in this example
		private float[] sizes;


		protected override float GetItemHeight(int index)
		{
			return sizes[index];
		}

		// Do not ever return at runtime different values for the same item; This method is O(1) complexity, don't do calculations inside.
		protected override float GetItemWidth(int index)
		{
			// The same sizes array serves both orientations. In horizontal mode it holds the
			// regular prefab's width for every item, headers included.
			return sizes[index];
		}

		// This is where the item size/count is computed/updated. If you're be changing the number of items often, consider moving these calculations to other
		// functions that will be called only once after each change. Here we're changing the size of the items, also
		// updating the count;This function should not be called repeatedly, do the calculations once, store them in an array or list, then return the results
		// the initialization. Returning different values during the life of the list will trigger weird/unwanted effects that you have to take care of by yourself,
		// and still won't cover all cases. Find a stable state for your sizes!
		public override void ChangeItemCountTo(int itemsCount)
		{
			// The array is reused when the count is unchanged, and every slot is overwritten
			// below, so old sizes cannot leak through.
			if (this.sizes == null || this.sizes.Length != itemsCount)
				this.sizes = new float[itemsCount];

			if (this._Params.scrollRect.horizontal)
			{
				for (int i = 0; i < itemsCount; i++)
					this.sizes[i] = this._Params.regularRowPrefab.rect.width;
			}
			else
			{
				for (int i = 0; i < itemsCount; i++)
				{
					float height = this._Params.regularRowPrefab.rect.height;
					// These header indices must match CreateViewsHolder and IsRecyclable,
					// otherwise a row's reserved size will not match its prefab.
					if (i == 0 || i == 5)
						height = this._Params.headerRowPrefab.rect.height;
					
					this.sizes[i] = height;
				}
			}
				
			
			base.ChangeItemCountTo(itemsCount); // This must be called at the end, after the sizes were calculated, otherwise exceptions will occur, as we are overriding a property there
		}


		//////////////////// Overrides of abstract methods //////////////////////

		// Takes 'newOrRecycled' and fill its layout's fields (label texts, image sprites, etc) with the
		// the item's properties at 'itemIndex'. 
		// This also gets called for 'refreshing', which is returning to current row
		// after it has temporarily exited the viewport
		protected override void UpdateViewsHolder(ItemViewsHolder newOrRecycled)
		{
			// Sets the label text and also renames the GameObject, which makes recycled rows easy
			// to identify in the hierarchy.
			newOrRecycled.rowComp.SetData("Row : " + newOrRecycled.itemIndex);
		}

		// Create a new views holder for the itemIndex-th item. 
		// In this example, 2 type of views are available, so we'll create different root gameobjects depending on the type.
		protected override ItemViewsHolder CreateViewsHolder(int itemIndex)
		{
			var instance = new ItemViewsHolder();

			// This header test is repeated in ChangeItemCountTo and IsRecyclable, and all three
			// must stay in step.
			if (itemIndex == 0 || itemIndex == 5) // header
			{
				instance.Init(_Params.headerRowPrefab, itemIndex);
				instance.isHeader = true;
			}
			else // regular row
			{
				instance.Init(_Params.regularRowPrefab, itemIndex);
			}

			return instance;
		}


		// This is called each time the adapter is checking what item it should show next (GetItemAtIndex), and sees if it can recycle the views of
		// another row/item that just left the viewport, instead of allocating a new root for the new item.
		// The adapter only allows it to be recycled if at a glance, given info about the two items, they seem interchangeable;For example, the root 
		// types or the prefab should be the same. If the two items just aren't designed to be interchanged, return false;
		// Note: This function is for determining item-specific prefab root compatibility. This is NOT the place to update anything in the root!
		// This function determines whether recycling is possible PRIOR to attempting to recycle, so no property updates will even be attempted.
		protected override bool IsRecyclable(ItemViewsHolder potentiallyRecyclable, int indexOfItemThatWillBecomeVisible, float heightOfItemThatWillBecomeVisible)
		{
			// At a glance, we do not want header views to be recycled as normal views.
			// Even if in this simple case, we could do the check afterwards, in UpdateViewsHolder, for more complex cases, we need
			// to say the adapter that a ViewsHolder can't be recycled, so not waste time updating. Always try to return early from this method!
			if (indexOfItemThatWillBecomeVisible == 0 || indexOfItemThatWillBecomeVisible == 5)
			{
				// Recycling is allowed only when the holder's kind (header or regular) matches the
				// kind required at the target index.
				if (potentiallyRecyclable.isHeader)
					return true;
			}
			else
			{
				if (!potentiallyRecyclable.isHeader)
					return true;
			}
			return false;
		}
	}
}
