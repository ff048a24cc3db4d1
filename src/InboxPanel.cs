/*
 * Shows the player's inbox as a recycling scroll list. Init hands RefreshList to the adapter
 * params before it builds the adapter, so each row created later can call back into the panel.
 * RefreshList copies the "inbox" messages from MessagesService into the params data array and then
 * resizes the adapter. The adapter sizes each row and binds it to the message at its index through
 * MessageItem.SetData. Show rebuilds the list and Hide empties it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Backend.Model;
using static Backend.Services;

public class InboxPanel : ScreenBase 
{
    public InboxScreen inboxScreen;

	public GameObject emptyInboxMessage;

	#region List

	[Header("List Options")]
	public Params adapterParams;

	ScrollRectAdapter _Adapter;

	[System.Serializable]
	public class Params : frame8.Logic.Misc.Visual.UI.ScrollRectItemsAdapter.BaseParams
	{
		public RectTransform rowPrefab;
		public MessageModel[] data;

		[HideInInspector]
		public System.Action refreshAction;
	}

	public class ItemViewsHolder : frame8.Logic.Misc.Visual.UI.ScrollRectItemsAdapter.BaseItemViewsHolder
	{
		public MessageItem rowComp;

		public void UpdateComponents ()
		{
			rowComp = root.GetComponent<MessageItem> ();
		}
	}

	public class ScrollRectAdapter : frame8.Logic.Misc.Visual.UI.ScrollRectItemsAdapter.ScrollRectItemsAdapter8<Params, ItemViewsHolder>
	{
		/// <summary>
		/// Per-item sizes, rebuilt in ChangeItemCountTo. The height and width lookups both read
		/// this array, so it holds heights for a vertical list and widths for a horizontal one.
		/// </summary>
		float[] sizes;

        protected override float GetItemHeight (int index) { return sizes[index]; }
		protected override float GetItemWidth (int index) { return sizes[index]; }

		public override void ChangeItemCountTo(int itemsCount)
		{
			// The array is reallocated only when the count changes; otherwise the old one is
			// overwritten in place.
			if (sizes == null || sizes.Length != itemsCount)
				sizes = new float[itemsCount];
            
            if (_Params.scrollRect.horizontal)
			{
				for (int i = 0; i < itemsCount; ++i)
					sizes[i] = _Params.rowPrefab.rect.width;
			}
			else
			{
				// Rows without rewards are 80 shorter: with a 300-high prefab, a message with
				// rewards gets 300 and one without gets 220. This indexes data, so data must
				// already hold at least itemsCount messages, which RefreshList ensures by
				// assigning it before resizing.
				for (int i = 0; i < itemsCount; ++i)
                    sizes[i] = _Params.data[i].rewards.Count > 0 ? _Params.rowPrefab.rect.height : _Params.rowPrefab.rect.height - 80;
            }

            base.ChangeItemCountTo(itemsCount);
        }

        protected override void UpdateViewsHolder (ItemViewsHolder newOrRecycled)
		{
            int itemIndex = newOrRecycled.itemIndex;
            newOrRecycled.rowComp.SetData (_Params.data[itemIndex]);
		}

		protected override ItemViewsHolder CreateViewsHolder (int itemIndex)
		{
			var instance = new ItemViewsHolder ();
			instance.Init (_Params.rowPrefab, itemIndex, true, true);
			instance.UpdateComponents ();

			// The panel's refresh callback is copied into the row here, at creation, so that a
			// claim made in MessageItem can rebuild the list.
			instance.rowComp.refreshFunction = _Params.refreshAction;
			return instance;
		}

		protected override bool IsRecyclable (ItemViewsHolder potentiallyRecyclable, int indexOfItemThatWillBecomeVisible, float heightOfItemThatWillBecomeVisible)
		{
			// Any holder may be reused for any item, whatever its size, because SetData rebinds
			// the whole row.
			return true;
		}

	}

	#endregion

	public override void Init()
	{
		base.Init();

		// IMPORTANT:
		// Set the callback before initializing the adapter!
		adapterParams.refreshAction = RefreshList;
		_Adapter = new ScrollRectAdapter ();
		_Adapter.Init (adapterParams);
	}

	public override void Show(bool instant = false)
	{
		base.Show(false);

		// Returns the view to the first item before the data is rebuilt.
		_Adapter.ScrollTo (0, 0, 0);

		RefreshList ();
	}

	void RefreshList()
	{
		List<MessageModel> sortedModelList = new List<MessageModel>();

		for (int i = 0; i < MessagesService.messages.Count; i++)
        {
			// Only messages of type "inbox" are listed, in the service's own order.
			if (MessagesService.messages[i].type == "inbox") 
            {
				sortedModelList.Add (MessagesService.messages[i]);
			}
		}

        adapterParams.data = sortedModelList.ToArray();
        _Adapter.ChangeItemCountTo(adapterParams.data.Length);

        // The empty-state message shows exactly when no message passed the filter, including when
        // the service list is empty.
        emptyInboxMessage.SetActive (sortedModelList.Count == 0);

        inboxScreen.RefreshButtonHaveNewContent();
    }

	public override void Hide(bool instant = false)
	{
		base.Hide(false);
		ClearMessages ();
	}

	void ClearMessages()
	{
		ClearList ();
	}

	public void ClearList()
	{
		// If Init() hasn't been called, _Adapter will be null, so check it first!
		if (_Adapter != null)
		{
			_Adapter.ScrollTo (0, 0, 0);
			// A count of zero leaves the sizes array empty and removes every row.
			_Adapter.ChangeItemCountTo(0);
		}
	}

	void OnDestroy()
	{
		// Dispose the adapter, otherwise references to this object remain,
		// which can lead to hard to spot memory leaks

		if (_Adapter != null)
			_Adapter.Dispose ();
    }
}
