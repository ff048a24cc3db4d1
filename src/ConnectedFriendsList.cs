/*
 * Feeds an array of friend names into a recycling scroll list whose first item is a header row and
 * whose other items are friend rows. The owner calls Init once, then UpdateData, which stores the
 * array in the params and resizes the adapter to one more item than there are names. The adapter
 * precomputes a size per item, builds header or row views by index, keeps the two kinds apart when
 * recycling, and writes a name into each row as it comes into view.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using frame8.Logic.Misc.Other.Extensions;
using frame8.Logic.Misc.Visual.UI.ScrollRectItemsAdapter;

public class ConnectedFriendsList : MonoBehaviour
{
	[System.Serializable]
	public class Params : BaseParams {
		
		public RectTransform rowPrefab;
        public RectTransform headerRowPrefab;
		[HideInInspector] public string[] data;
	}

	public class ItemViewsHolder : BaseItemViewsHolder
	{
        public ConnectedFacebookFriendRow rowComp;
        /// <summary>
        /// Set when the holder is built from the header prefab; rowComp stays unset for headers.
        /// </summary>
        public bool isHeader;

        public void UpdateComponents()
        {
            if( !isHeader)
            {
                rowComp = root.GetComponent<ConnectedFacebookFriendRow>();
            }
        }
	}

	public class ScrollRectAdapter : ScrollRectItemsAdapter8<Params, ItemViewsHolder>
	{
		protected override float GetItemHeight(int index) { return sizes[index]; }
		protected override float GetItemWidth(int index) { return sizes[index]; }

		float[] sizes;

		public override void ChangeItemCountTo(int itemsCount)
		{
			// The array is only reallocated when the count changes, but every entry is rewritten
			// below.
			if (sizes == null || sizes.Length != itemsCount)
				sizes = new float[itemsCount];
				
			float height;

			// In a horizontal scroll every item, header included, takes the row prefab's width.
			if( _Params.scrollRect.horizontal)
			{
				for (int i = 0; i < itemsCount; ++i)
					sizes[i] = _Params.rowPrefab.rect.width;
			}
			else
			{
				for (int i = 0; i < itemsCount; ++i) {
					height = 0;
					if (i == 0) {
						height = _Params.headerRowPrefab.rect.height;
					} else {
						height = _Params.rowPrefab.rect.height;
					}
					sizes [i] = height;
				}
			}

			base.ChangeItemCountTo(itemsCount);
		}

		protected override void UpdateViewsHolder(ItemViewsHolder newOrRecycled)
		{
            int index = newOrRecycled.itemIndex;

            // Index 0 is the header, which has no data; item i shows data[i - 1]. With three names
            // there are four items, and item 3 shows data[2] and is the last, so only it gets the
            // divider.
            if (index > 0)
            {
                bool isBottomRow = ( index == _Params.data.Length );
                
                newOrRecycled.rowComp.SetData(_Params.data[index - 1], isBottomRow);
            }
                       
        }
	
		protected override ItemViewsHolder CreateViewsHolder(int itemIndex)
		{
            ItemViewsHolder instance = new ItemViewsHolder();

            if (itemIndex == 0)
            {
                
                instance.Init(_Params.headerRowPrefab, itemIndex, true, true);
                instance.isHeader = true;
            }
            else
            {
                instance.Init(_Params.rowPrefab, itemIndex, true, true);
                instance.isHeader = false;
            }
            		
			instance.UpdateComponents();
			return instance;
		}

		/// <summary>
		/// Headers are only reused for index 0 and rows only for later indices, so a recycled
		/// holder always has the prefab and rowComp that the new index needs.
		/// </summary>
		protected override bool IsRecyclable(ItemViewsHolder potentiallyRecyclable, int indexOfItemThatWillBecomeVisible, float heightOfItemThatWillBecomeVisible)
		{
            if( indexOfItemThatWillBecomeVisible == 0 && potentiallyRecyclable.isHeader)
            {
                return true;
            }
            else if (indexOfItemThatWillBecomeVisible > 0 && !potentiallyRecyclable.isHeader)
            {
                return true;
            }

			return false;
		}
	}


	[Header("List Options")]
	public Params adapterParams;
	ScrollRectAdapter _Adapter;

	private int playerDivision = -1;// the player´s real division. Not modified by user´s input
	private int playerTier = -1;// the player´s real tier. Not modified by user´s input
	private int selectedDivision = -1; // the currently selected division.

	/// <summary>
	/// Must run before UpdateData or ClearList, which use the adapter it creates.
	/// </summary>
	public void Init()
	{
		_Adapter = new ScrollRectAdapter();
		_Adapter.Init(adapterParams);
	}

    public void UpdateData (string[] data)
	{
		adapterParams.data = data;

        UpdateList();

	}
    void UpdateList()
    {
        _Adapter.ChangeItemCountTo(adapterParams.data.Length + 1);
    }
    /// <summary>
    /// Sets the count to zero, so even the header row goes away.
    /// </summary>
    public void ClearList()
	{
		_Adapter.ChangeItemCountTo (0);
	}

	void OnDestroy()
	{
		if(_Adapter != null)
			_Adapter.Dispose();
	}




	public void OnNextDivision ()
	{
		selectedDivision--;
       UpdateList();
	}

	public void OnPreviousDivision ()
	{
		selectedDivision++;
        UpdateList();
	}
		


}
