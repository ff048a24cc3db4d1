/*
 * Popup screen listing the player's ghost race history in a recycled scroll list: item 0 is a
 * header and items 1 to N are history entries. Init creates the adapter once and routes the
 * header's requalify action to RequalifyPressed. Show copies ghost time, remaining qualifications,
 * requalify cost and history from TournamentService into the params, then sets the count to the
 * history length plus one. Hide empties the list again. Init must run before Show or Hide, because
 * both use the adapter it creates.
 */
using Backend;
using System;
using System.Collections.Generic;
using UnityEngine;
using frame8.Logic.Misc.Visual.UI.ScrollRectItemsAdapter;
using Backend.Model;
using static Backend.Services;

public class SOLRALIOMyGhoztsPopup : ScreenBase
{
	[Serializable]
	public class Params : BaseParams
	{
		public RectTransform headerRowPrefab;
		public RectTransform regularRowPrefab;

		[HideInInspector]
		public long playerGhoztTime;
		[HideInInspector]
		public int remaningQualifications;
		[HideInInspector]
		public int replaceCost;
		[HideInInspector]
		public Action requalifyCallback;

		[HideInInspector]
		public List<TournamentProgressionModel.TournamentRaceHistoryItem> history;
	}

	public class ItemViewsHolder : BaseItemViewsHolder
	{
		public SOLRALIOGhoztsHeaderRow headerRowComp;
		public SOLRALIOGhoztHistoryRow rowComp;

		public bool isHeader;

		public void UpdateComponents()
		{
			if (isHeader)
				headerRowComp = root.GetComponent<SOLRALIOGhoztsHeaderRow>();
			else
				rowComp = root.GetComponent<SOLRALIOGhoztHistoryRow>();
		}
	}

	public class ScrollRectAdapter : ScrollRectItemsAdapter8<Params, ItemViewsHolder>
	{
		private float[] sizes;

		public ScrollRectAdapter() { }

		protected override float GetItemHeight(int index)
		{
			return sizes[index];
		}

		protected override float GetItemWidth(int index)
		{
			return sizes[index];
		}

		/// <summary>
		/// Item 0 always gets the header prefab height and every other item the regular row height,
		/// matching the index rule in CreateViewsHolder.
		/// </summary>
		public override void ChangeItemCountTo(int itemsCount)
		{
			if (this.sizes == null || this.sizes.Length != itemsCount)
			{
				this.sizes = new float[itemsCount];
			}

			if (_Params.scrollRect.horizontal)
			{
				// Horizontal vs Vertical Layout Group

				for (int i = 0; i < itemsCount; ++i)
					this.sizes[i] = _Params.regularRowPrefab.rect.width;
			}
			else
			{
				for (int i = 0; i < itemsCount; ++i)
				{
					float height = 0;
					if (i == 0)
					{
						var rect = _Params.headerRowPrefab.rect;
						height = rect.height;
					}
					else
					{
						height = _Params.regularRowPrefab.rect.height;
					}

					this.sizes[i] = height;
				}
			}
			base.ChangeItemCountTo(itemsCount);
		}

		protected override void UpdateViewsHolder(ItemViewsHolder newOrRecycled)
		{
			int itemIndex = newOrRecycled.itemIndex;
			
			if (newOrRecycled.isHeader)
			{
				newOrRecycled.headerRowComp.SetData(_Params.playerGhoztTime, _Params.remaningQualifications, _Params.replaceCost, _Params.requalifyCallback);
			}
			else
			{
				// Subtracting one skips the header, so item 3 binds history[2]. The header is
				// rebound from the params on each update, so it reflects the latest Show.
				newOrRecycled.rowComp.SetData(_Params.history[itemIndex-1]);
			}
		}

		protected override ItemViewsHolder CreateViewsHolder(int itemIndex)
		{
			var instance = new ItemViewsHolder();

			if (itemIndex == 0)
			{
				instance.Init(_Params.headerRowPrefab, itemIndex, true);
				instance.isHeader = true;
			}
			else
			{
				instance.Init(_Params.regularRowPrefab, itemIndex, true);
			}

			instance.UpdateComponents();

			return instance;
		}

		/// <summary>
		/// Keeps headers and history rows apart: a header holder is reused only for index 0, and a
		/// row holder only for other indices.
		/// </summary>
		protected override bool IsRecyclable(ItemViewsHolder potentiallyRecyclable, int indexOfItemThatWillBecomeVisible, float heightOfItemThatWillBecomeVisible)
		{
			if(indexOfItemThatWillBecomeVisible == 0)
			{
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

	[Header("My Ghozts Popup")]
	public GameObject holder;
	public Params adapterParams;

	[HideInInspector]
	public Action requalifyCallback;

	ScrollRectAdapter _Adapter;

	private int playerGhoztTime;

	public override void Init()
	{
		base.Init();

		_Adapter = new ScrollRectAdapter();
		adapterParams.requalifyCallback = RequalifyPressed;
		_Adapter.Init(adapterParams);

		showing = false;
	}

	public override void Show(bool instant = false)
	{
		base.Show(instant);

		adapterParams.playerGhoztTime = TournamentService.progression.ghostTime;
		adapterParams.remaningQualifications = TournamentService.progression.qualificationsLeft;
		adapterParams.replaceCost = TournamentService.divisions.requalifyCost;
		adapterParams.history = TournamentService.progression.history;

		_Adapter.ChangeItemCountTo(adapterParams.history.Count + 1);

		holder.SetActive(true);
	}

	/// <summary>
	/// Forwards the header's request to the outer requalifyCallback when one is set, then marks the
	/// popup as no longer showing.
	/// </summary>
	void RequalifyPressed()
	{
		if (requalifyCallback != null)
		{
			requalifyCallback();
		}

		Debug.Log("Requalify : " + (requalifyCallback != null));
		this.showing = false;
	}

	public override void OnClose()
	{
		this.showing = false;
	}

	public override void Hide(bool instant = false)
	{
		base.Hide(instant);

		holder.SetActive(false);

		// Scrolling to the top and clearing the count leave the list empty until the next Show
		// refills it.
		_Adapter.ScrollTo(0, 0, 0);
		_Adapter.ChangeItemCountTo(0);
	}

	/// <summary>
	/// Dispose runs only once Init has created the adapter.
	/// </summary>
	public override void CleanUp()
	{
		base.CleanUp();
		if (_Adapter != null)
		{
			_Adapter.Dispose();
		}
	}
}
