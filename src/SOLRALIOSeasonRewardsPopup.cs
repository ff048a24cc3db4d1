/*
 * Shows a scrolling list of reward tiers for one tournament division, with buttons to step between
 * divisions. Show reads the player's division and tier from the tournament service. UpdateList
 * then loads the selected division into adapterParams and resizes the list, and the nested adapter
 * fills each visible row through SOLRALIOSeasonRewardRow.SetData. Params is shared state: the
 * popup writes divisionData, isPlayerDivision and playerTier, and the adapter reads them when it
 * sizes and fills rows. Init must run before Show, since Show uses the adapter.
 */
using Backend;
using Backend.Model;
using Backend.Service;
using frame8.Logic.Misc.Visual.UI;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;

public class SOLRALIOSeasonRewardsPopup : ScreenBase
{
	[Serializable]
	public class Params : frame8.Logic.Misc.Visual.UI.ScrollRectItemsAdapter.BaseParams
	{
		/// <summary>
		/// Row template; its rect gives the base width or height of every item.
		/// </summary>
		public RectTransform rowPrefab;

		/// <summary>
		/// Stays null until the first UpdateList, which is how Show tells the first opening from
		/// later ones.
		/// </summary>
		[HideInInspector]
		public TournamentDivisionModel.DivisionItem divisionData;

		[HideInInspector]
		public bool isPlayerDivision;

		/// <summary>
		/// Index of the player's tier within their own division. It is only highlighted when
		/// isPlayerDivision is true.
		/// </summary>
		[HideInInspector]
		public int playerTier;
	}

	public class ItemViewsHolder : frame8.Logic.Misc.Visual.UI.ScrollRectItemsAdapter.BaseItemViewsHolder
	{
		public SOLRALIOSeasonRewardRow rowComp;

		/// <summary>
		/// Must run after Init, because root is only set there.
		/// </summary>
		public void UpdateComponents()
		{
			this.rowComp = this.root.GetComponent<SOLRALIOSeasonRewardRow>();
		}
	}

	public class ScrollRectAdapter : frame8.Logic.Misc.Visual.UI.ScrollRectItemsAdapter.ScrollRectItemsAdapter8<SOLRALIOSeasonRewardsPopup.Params, SOLRALIOSeasonRewardsPopup.ItemViewsHolder>
	{
		/// <summary>
		/// One extent per item, resized to the item count. It serves height and width queries
		/// alike, since only the scroll direction decides which one is used.
		/// </summary>
		private float[] sizes;

		protected override float GetItemHeight(int index)
		{
			return this.sizes[index];
		}

		protected override float GetItemWidth(int index)
		{
			return this.sizes[index];
		}

		public override void ChangeItemCountTo(int itemsCount)
		{
			if (this.sizes == null || this.sizes.Length != itemsCount)
			{
				this.sizes = new float[itemsCount];
			}
			if (this._Params.scrollRect.horizontal)
			{
				for (int i = 0; i < itemsCount; i++)
				{
					this.sizes[i] = this._Params.rowPrefab.rect.width;
				}
			}
			else
			{
				// Vertical sizes add 2 to the first row and take 40 from rows with no promotion,
				// whose promotion label is hidden. With a prefab height of 120, row 0 with a
				// promotion is 122, and a later row without one is 80. This reads tiers[j], so
				// divisionData must hold at least itemsCount tiers.
				for (int j = 0; j < itemsCount; j++)
				{
					int firstRowPadding = (j == 0) ? 2 : 0;
					int promotionOffset = (this._Params.divisionData.tiers[j].promotion != 0) ? 0 : -40;
					this.sizes[j] = this._Params.rowPrefab.rect.height + (float)firstRowPadding + (float)promotionOffset;
				}
			}
			// sizes is filled before the base call, so any size query the base makes sees values
			// for the new count.
			base.ChangeItemCountTo(itemsCount);
		}

		protected override void UpdateViewsHolder(SOLRALIOSeasonRewardsPopup.ItemViewsHolder newOrRecycled)
		{
			int itemIndex = newOrRecycled.itemIndex;
			// Only the last tier shows the divider. The highlight needs both the player's division
			// and the player's tier.
			bool isBottomRow = itemIndex == this._Params.divisionData.tiers.Length - 1;
			bool isPlayerRow = this._Params.isPlayerDivision && itemIndex == this._Params.playerTier;
			newOrRecycled.rowComp.SetData(this._Params.divisionData.tiers[itemIndex], isPlayerRow, isBottomRow);
		}

		protected override SOLRALIOSeasonRewardsPopup.ItemViewsHolder CreateViewsHolder(int itemIndex)
		{
			SOLRALIOSeasonRewardsPopup.ItemViewsHolder itemViewsHolder = new SOLRALIOSeasonRewardsPopup.ItemViewsHolder();
			itemViewsHolder.Init(this._Params.rowPrefab, itemIndex, true, true);
			itemViewsHolder.UpdateComponents();
			return itemViewsHolder;
		}

		protected override bool IsRecyclable(SOLRALIOSeasonRewardsPopup.ItemViewsHolder potentiallyRecyclable, int indexOfItemThatWillBecomeVisible, float heightOfItemThatWillBecomeVisible)
		{
			// Any holder can be reused for any index, because UpdateViewsHolder refills it from
			// its new tier.
			return true;
		}
	}

	[Header("Season Rewards Popup")]
	public GameObject holder;

	public Image divisionSelectorBadge;

	public UIButtonBase prevDivBtn;

	public UIButtonBase nextDivBtn;

	[Header("List Options")]
	public SOLRALIOSeasonRewardsPopup.Params adapterParams;

	private SOLRALIOSeasonRewardsPopup.ScrollRectAdapter _Adapter;

	/// <summary>
	/// -1 marks these values as unset until Show fills them.
	/// </summary>
	private int playerDivision = -1;

	private int playerTier = -1;

	private int selectedDivision = -1;

	public override void Init()
	{
		base.Init();
		this._Adapter = new SOLRALIOSeasonRewardsPopup.ScrollRectAdapter();
		this._Adapter.Init(this.adapterParams);
		this.showing = false;
	}

	public override void Show(bool instant = false)
	{
		base.Show(instant);
		// The first show starts on the player's division. Later shows keep the division the user
		// last browsed to.
		if (this.adapterParams.divisionData == null)
		{
			this.selectedDivision = Services.TournamentService.progression.division;
		}
		this.playerDivision = Services.TournamentService.progression.division;
		int ranking = Services.TournamentService.progression.ranking;
		// The ranking is raised by one for the tier lookup, so ranking 0 is looked up as rank 1.
		this.playerTier = Services.TournamentService.divisions.divisions[this.playerDivision].GetTierIdxFromRank(ranking + 1);
		Debug.Log("player rank : " + ranking + " :: playerTier : " + this.playerTier);
		// This is set before UpdateList so that rows built there can already highlight the
		// player's tier.
		this.adapterParams.playerTier = this.playerTier;
		this.UpdateList();
		this.holder.SetActive(true);
	}

	public override void OnClose()
	{
		this.showing = false;
	}

	public override void Hide(bool instant = false)
	{
		base.Hide(instant);
		this.holder.SetActive(false);
	}

	public override void CleanUp()
	{
		base.CleanUp();
		if (this._Adapter != null)
		{
			this._Adapter.Dispose();
		}
	}

	/// <summary>
	/// Next lowers the division index and Previous raises it. UpdateList disables Next at 0 and
	/// Previous at the last division, which stops stepping past either end.
	/// </summary>
	public void OnNextDivision()
	{
		this.selectedDivision--;
		this.UpdateList();
	}

	public void OnPreviousDivision()
	{
		this.selectedDivision++;
		this.UpdateList();
	}

	private void UpdateList()
	{
		// The badge sprite name comes from the division index; division 2 gives
		// LeagueDivision_2_small.
		this.divisionSelectorBadge.sprite = IconData.GetSprite(IconData.UiIconCollections.Icons, string.Concat(new object[]
		{
			"LeagueDivision_",
			this.selectedDivision,
			"_small"
		}));
		// The division must be loaded before ChangeItemCountTo, because the adapter's sizing reads
		// its tiers.
		this.adapterParams.divisionData = Services.TournamentService.divisions.GetDivision(this.selectedDivision);
		this.adapterParams.isPlayerDivision = (this.playerDivision == this.selectedDivision);
		Debug.Log("playerDivision : " + this.playerDivision + " :: selectedDivision : " + this.selectedDivision);
		this._Adapter.ChangeItemCountTo(this.adapterParams.divisionData.tiers.Length);
		this.prevDivBtn.disabled = (this.selectedDivision == Services.TournamentService.divisions.divisions.Length - 1);
		this.nextDivBtn.disabled = (this.selectedDivision == 0);
	}
}
