/*
 * Shows the inbox entries whose type is "messages" in a recycling scroll list. Init creates the
 * adapter and gives it RefreshList as the rows' refresh callback, so Init must run before Show or
 * Hide. Show scrolls to the top and rebuilds the list. RefreshList copies the filtered entries
 * into adapterParams.data before resizing the adapter, because row sizes and row contents are both
 * read from that array. Hide empties the list.
 */
using System.Collections.Generic;
using UnityEngine;
using static Backend.Services;
using Backend.Model;
using frame8.Logic.Misc.Visual.UI.ScrollRectItemsAdapter;

public class MessagesPanel : ScreenBase
{
    public InboxScreen inboxScreen;

	public GameObject noMessagesMessage;

	[Header("List Options")]
	public Params adapterParams;

	[System.Serializable]
	public class Params : BaseParams
	{
		public RectTransform rowPrefab;

		/// <summary>
		/// Rows read this by index, so it must hold at least as many entries as the item count
		/// passed to ChangeItemCountTo.
		/// </summary>
		public MessageModel[] data;

		[HideInInspector]
		public System.Action refreshAction;
	}

	public class ItemViewsHolder : BaseItemViewsHolder
	{
		public MessageItem rowComp;

		public ItemViewsHolder()
		{

		}

		public void UpdateComponents()
		{
			rowComp = root.GetComponent<MessageItem>();
		}
	}

	public class ScrollRectAdapter : ScrollRectItemsAdapter8<Params, ItemViewsHolder>
	{
		/// <summary>
		/// One size per item, along the scroll axis. Both size getters read this array.
		/// </summary>
		float[] sizes;

		public ScrollRectAdapter() { }

		protected override float GetItemHeight(int index) { return sizes[index]; }
		protected override float GetItemWidth(int index) { return sizes[index]; }

		public override void ChangeItemCountTo(int itemsCount)
		{
			// The array is reused when the count is unchanged. A count of 0 gives an empty array,
			// so the loops below never touch data.
			if (sizes == null || sizes.Length != itemsCount)
				sizes = new float[itemsCount];


			if (_Params.scrollRect.horizontal == true)
			{
				for (var i = 0; i < itemsCount; ++i)
				{
					sizes[i] = _Params.rowPrefab.rect.width;
				}
			}
			else
			{
				for (var i = 0; i < itemsCount; ++i)
				{
                    // Rows with no rewards are 80 units shorter. With a prefab height of 200, a
                    // message without rewards gets 120.
                    sizes[i] = _Params.data[i].rewards.Count > 0 ? _Params.rowPrefab.rect.height : _Params.rowPrefab.rect.height - 80;
                }
			}

			base.ChangeItemCountTo(itemsCount);
		}

		protected override void UpdateViewsHolder(ItemViewsHolder newOrRecycled)
		{
			int itemIdx = newOrRecycled.itemIndex;

			newOrRecycled.rowComp.SetData(_Params.data[itemIdx]);
		}

		protected override ItemViewsHolder CreateViewsHolder(int itemIndex)
		{
			var instance = new ItemViewsHolder();
			instance.Init(_Params.rowPrefab, itemIndex, true, true);
			// rowComp is only set by this call, so it must come before the refresh callback is
			// assigned.
			instance.UpdateComponents();

            instance.rowComp.refreshFunction = _Params.refreshAction;

			return instance;
		}

		/// <summary>
		/// Every row comes from the same prefab, so any holder can be reused for any index.
		/// </summary>
		protected override bool IsRecyclable(ItemViewsHolder potentiallyRecyclable, int indexOfItemThatWillBecomeVisible, float heightOfItemThatWillBecomeVisible)
		{
			return true;
		}
	}

	ScrollRectAdapter _Adapter;

    public override void Init()
    {
        base.Init();

        // Must be set before the adapter creates rows, because CreateViewsHolder copies it into
        // each row.
        adapterParams.refreshAction = RefreshList;

        _Adapter = new ScrollRectAdapter();
		_Adapter.Init(adapterParams);
    }

    public override void Show(bool instant = false)
    {
        base.Show(false);

        _Adapter.ScrollTo(0, 0f, 0f);

        RefreshList();
    }

    private void RefreshList()
    {
        List<MessageModel> messages = new List<MessageModel>();
        for (int i = 0; i < MessagesService.messages.Count; i++)
        {
            if (MessagesService.messages[i].type == "messages")
                messages.Add(MessagesService.messages[i]);
        }

        adapterParams.data = messages.ToArray();
        // The filtered array must be assigned first, because ChangeItemCountTo reads it to size
        // each row.
        _Adapter.ChangeItemCountTo(adapterParams.data.Length);

        noMessagesMessage.SetActive(messages.Count == 0);
        inboxScreen.RefreshButtonHaveNewContent();
    }

    public override void Hide(bool instant = false)
    {
        base.Hide(false);
        ClearMessages();
    }

    private void ClearMessages()
    {
        ClearList();
    }

    public void ClearList()
	{
		if (_Adapter != null)
        {
            _Adapter.ScrollTo(0, 0f, 0f);
            _Adapter.ChangeItemCountTo(0);
        }
	}

	void OnDestroy()
	{
		if (_Adapter != null)
			_Adapter.Dispose();
	}
}
