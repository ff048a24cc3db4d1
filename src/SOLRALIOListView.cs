/*
 * Shows a tournament league board as a recycled scroll list with three kinds of row: tier headers,
 * player rows and empty placeholder rows. UpdateData reads the players, tiers and list length from
 * TournamentService and has Params.UpdateData build a flat row array. It then hands that array to
 * ScrollRectAdapter, which sizes, creates and binds each row by its rowType. Tapping a player row
 * calls OnRacePlayer through raceCallback; that either starts a race against the player or, with
 * no league tickets left, offers an ad or the store. OnRefreshAmount drives a pull-to-refresh icon
 * that UpdateData resets.
 */
using Backend;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using frame8.Logic.Misc.Visual.UI.ScrollRectItemsAdapter;
using Backend.Model;
using static Backend.Services;
using GameSparks.Api.Responses;
using frame8.Logic.Misc.Visual.UI;
using DG.Tweening;

public class SOLRALIOListView : MonoBehaviour
{
	[Serializable]
	public class Params : BaseParams
	{
		public RectTransform headerRowPrefab;
		public RectTransform regularRowPrefab;
		public RectTransform emptyRowPrefab;

		[HideInInspector]
		public RowBaseData[] data;
		[HideInInspector]
		public Action<string, string> raceCallback;

		/// <summary>
		/// Builds data in three passes: one Regular row per player in the given order, then Empty
		/// rows that pad the list to totalListLength, then a Header row inserted at each tier's
		/// start rank. When there are at least as many players as totalListLength, no Empty rows
		/// are added.
		/// </summary>
		public void UpdateData(TournamentProgressionModel.TournamentBoardPlayer[] players, TournamentDivisionModel.DivisionTierItem[] tiers, int totalListLength)
		{
			List<RowBaseData> rows = new List<RowBaseData>();

			int playerAmount = players.Length;
			for (int i = 0; i < playerAmount; i++)
			{
				rows.Add(new RowRegularData(players[i]));
			}

			string timerKey = string.Empty;

			TimerModel lTimer = TimerService.GetTimer("leagueInstance");
			if (lTimer != null)
			{
				timerKey = "leagueInstance";
			}

			// Only the first Empty row carries the timer key, and only when a timer named
			// leagueInstance exists; every other Empty row keeps an empty timerId.
			int emptyAmount = totalListLength - playerAmount;
			for (int i = 0; i < emptyAmount; i++)
			{
				if (i == 0 && !string.IsNullOrEmpty(timerKey))
				{
					rows.Add(new RowEmptyData(timerKey));
				}
				else
				{
					rows.Add(new RowEmptyData());
				}
			}

			Debug.Log(emptyAmount);
			int tierAmount = tiers.Length;
			for (int i = 0; i < tierAmount; i++)
			{
				// Adding i skips the headers already inserted, so each header lands just before
				// the player at its start rank, provided tiers come in ascending startRank order.
				// Example: tiers starting at ranks 1 and 4 insert at index 0, then at 4, which
				// holds rank 4's row after the first shift. List.Insert throws
				// ArgumentOutOfRangeException if the index exceeds the row count.
				rows.Insert(tiers[i].startRank - 1 + i, new RowHeaderData(tiers[i]));
			}

			data = rows.ToArray();
		}

		/// <summary>
		/// Base for every row entry; rowType decides which prefab, size and view component the
		/// entry gets. Header and regular entries built with their parameterless constructors keep
		/// rowType None.
		/// </summary>
		public class RowBaseData
		{
			public SOLRALIORowType rowType;

			public enum SOLRALIORowType
			{
				None,
				Header,
				Regular,
				Empty
			}
		}

		public class RowHeaderData : RowBaseData
		{
			public TournamentDivisionModel.DivisionTierItem tier;

			public RowHeaderData() { }

			public RowHeaderData(TournamentDivisionModel.DivisionTierItem tier)
			{
				rowType = SOLRALIORowType.Header;
				this.tier = tier;
			}
		}

		public class RowRegularData : RowBaseData
		{
			public TournamentProgressionModel.TournamentBoardPlayer player;

			public RowRegularData() { }

			public RowRegularData(TournamentProgressionModel.TournamentBoardPlayer player)
			{
				rowType = SOLRALIORowType.Regular;
				this.player = player;
			}
		}

		public class RowEmptyData : RowBaseData
		{
			public string timerId = string.Empty;

			public RowEmptyData()
			{
				rowType = SOLRALIORowType.Empty;
			}

			public RowEmptyData(string timerId)
			{
				rowType = SOLRALIORowType.Empty;
				this.timerId = timerId;
			}
		}
	}

	/// <summary>
	/// Holds the view for one row. RowType must be set before UpdateComponents, which fetches from
	/// root only the component for that type and leaves the other two fields null.
	/// </summary>
	public class ItemViewsHolder : BaseItemViewsHolder
	{
		public SOLRALIOHeaderRow headerRowComp;
		public SOLRALIORow rowComp;
		public SOLRALIOEmptyRow emptyRowComp;

		public SOLRALIOListView.Params.RowBaseData.SOLRALIORowType RowType;

		public void UpdateComponents()
		{
			switch (RowType)
			{
				case Params.RowBaseData.SOLRALIORowType.Header:
					headerRowComp = root.GetComponent<SOLRALIOHeaderRow>();
					break;
				case Params.RowBaseData.SOLRALIORowType.Regular:
					rowComp = root.GetComponent<SOLRALIORow>();
					break;
				case Params.RowBaseData.SOLRALIORowType.Empty:
					emptyRowComp = root.GetComponent<SOLRALIOEmptyRow>();
					break;
			}
		}
	}

	public class ScrollRectAdapter : ScrollRectItemsAdapter8<Params, ItemViewsHolder>
	{
		/// <summary>
		/// Per-item extents, indexed like _Params.data: widths when the scroll rect is horizontal,
		/// heights otherwise.
		/// </summary>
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
		/// Fills sizes before calling the base, so the size getters already return the new values.
		/// In vertical mode _Params.data must hold at least itemsCount entries, and a row of type
		/// None gets height 0.
		/// </summary>
		public override void ChangeItemCountTo(int itemsCount)
		{
			// The array is reallocated only when the count changes, so a refresh at the same
			// length reuses it.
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
					if (_Params.data[i].rowType == Params.RowBaseData.SOLRALIORowType.Header)
					{
						var rect = _Params.headerRowPrefab.rect;
						height = rect.height;
					}
					else if (_Params.data[i].rowType == Params.RowBaseData.SOLRALIORowType.Regular)
					{
						var rect = _Params.regularRowPrefab.rect;
						height = rect.height;
					}
					else if (_Params.data[i].rowType == Params.RowBaseData.SOLRALIORowType.Empty)
					{
						height = _Params.emptyRowPrefab.rect.height;
					}
					this.sizes[i] = height;
				}
			}
			base.ChangeItemCountTo(itemsCount);
		}

		/// <summary>
		/// The cast always matches the entry, because IsRecyclable lets a holder bind only to an
		/// index whose rowType equals its own. raceCallback is reassigned on every bind, so
		/// recycled player rows use the current callback.
		/// </summary>
		protected override void UpdateViewsHolder(ItemViewsHolder newOrRecycled)
		{
			int itemIndex = newOrRecycled.itemIndex;
			if (newOrRecycled.RowType == Params.RowBaseData.SOLRALIORowType.Header)
			{
				newOrRecycled.headerRowComp.SetData(((SOLRALIOListView.Params.RowHeaderData)_Params.data[itemIndex]).tier);
			}
			else if (newOrRecycled.RowType == Params.RowBaseData.SOLRALIORowType.Regular)
			{
				newOrRecycled.rowComp.clickCallback = _Params.raceCallback;
				newOrRecycled.rowComp.SetData(((SOLRALIOListView.Params.RowRegularData)_Params.data[itemIndex]).player);
			}
			else if (newOrRecycled.RowType == Params.RowBaseData.SOLRALIORowType.Empty)
			{
				newOrRecycled.emptyRowComp.SetData(((Params.RowEmptyData)_Params.data[itemIndex]).timerId);
			}
		}

		protected override ItemViewsHolder CreateViewsHolder(int itemIndex)
		{
			var instance = new ItemViewsHolder();

			if (_Params.data[itemIndex].rowType == Params.RowBaseData.SOLRALIORowType.Header)
			{
				instance.Init(_Params.headerRowPrefab, itemIndex, true, true);
			}
			else if (_Params.data[itemIndex].rowType == Params.RowBaseData.SOLRALIORowType.Regular)
			{
				instance.Init(_Params.regularRowPrefab, itemIndex, true, true);
			}
			else if (_Params.data[itemIndex].rowType == Params.RowBaseData.SOLRALIORowType.Empty)
			{
				instance.Init(_Params.emptyRowPrefab, itemIndex, true, true);
			}

			// Stored so that UpdateComponents picks the right component and IsRecyclable can
			// compare types later.
			instance.RowType = _Params.data[itemIndex].rowType;

			instance.UpdateComponents();

			return instance;
		}

		protected override bool IsRecyclable(ItemViewsHolder potentiallyRecyclable, int indexOfItemThatWillBecomeVisible, float heightOfItemThatWillBecomeVisible)
		{
			return _Params.data[indexOfItemThatWillBecomeVisible].rowType == potentiallyRecyclable.RowType;
		}
	}

	public Params adapterParams;

	public TournamentScreen tournamentScreen;
	public Image refreshIcon;

	ScrollRectAdapter _Adapter;

	/// <summary>
	/// Rebuilds the whole list from the current tournament state. The adapter is created once and
	/// kept, but Init runs on every call: after raceCallback and data are set, and before the item
	/// count (which reads data) is changed.
	/// </summary>
	public void UpdateData()
	{
		if (_Adapter == null)
		{
			_Adapter = new ScrollRectAdapter();
		}

		// Hides the refresh icon and puts it back at its rest position, undoing OnRefreshAmount.
		refreshIcon.color = ColorUtil.ClearWhite;
		refreshIcon.rectTransform.anchoredPosition = Vector2.zero;

		Debug.Log("Update list");

		TournamentProgressionModel progressionModel = TournamentService.progression;

		adapterParams.raceCallback = OnRacePlayer;
		adapterParams.UpdateData(progressionModel.boardPlayers, TournamentService.divisions.GetDivision(-1).tiers, TournamentService.divisions.GetDivision(-1).maxMemberCount);

		_Adapter.Init(adapterParams);

		_Adapter.ChangeItemCountTo(adapterParams.data.Length);
	}

	public void ClearList()
	{
		if (_Adapter != null)
		{
			// Scrolls to the top before dropping to zero items; the adapter is kept for the next
			// UpdateData.
			_Adapter.ScrollTo(0, 0, 0);
			_Adapter.ChangeItemCountTo(0);
		}
	}

	void OnDestroy()
	{
		if (_Adapter != null)
		{
			_Adapter.Dispose();
		}
	}

	/// <summary>
	/// With zero league tickets, a popup offers a rewarded ad and the store instead of a race; both
	/// flags are set true here, so both buttons are added. Otherwise the opponent and ghost ids are
	/// stored on TournamentService, the player's own ghost id is cleared, qualifying is turned off
	/// and the level is loaded.
	/// </summary>
	void OnRacePlayer(string opponentId, string ghostId)
	{
		if (UserService.User.GetLeagueTickets() == 0)
		{
			bool hasAds = true;
			bool allowStoreAccess = true;

			List<PopupManager.PopupButtonData> buttonDatas = new List<PopupManager.PopupButtonData>();

			if (hasAds)
			{
				var buttonData = new PopupManager.PopupButtonData("ID_POPUP_OUT_OF_TICKETS_PLAY_BUTTON", OnShowTicketAd);
				buttonData.iconId = "adIcon";
				buttonDatas.Add(buttonData);
			}

			if (allowStoreAccess)
			{
				buttonDatas.Add(new PopupManager.PopupButtonData("ID_POPUP_OUT_OF_TICKETS_GETTICKETS_BUTTON", OnShowTicketStore));
			}

			PopupManager.PopupOptions options = new PopupManager.PopupOptions();
			options.showCloseButton = true;

			PopupManager.Show("ID_POPUP_OUT_OF_LEAGUETICKETS_HEADER_V2", "ID_POPUP_OUT_OF_LEAGUETICKETS_MESSAGE_V2", buttonDatas.ToArray(), PopupManager.PopupTypes.Default, options);
		}
		else
		{
			Debug.Log("Race against : " + opponentId);

			TournamentService.CurrentOpponentId = opponentId;
			TournamentService.CurrentOpponentGhostId = ghostId;
			TournamentService.CurrentPlayerGhostId = string.Empty;
			TournamentService.IsQualifying = false;
			tournamentScreen.LoadLevel();
		}
	}

	void OnShowTicketStore()
	{
		UIEvents.InvokeGoToStoreEvent(Backend.Service.StoreService.BoughtItem.LiveTickets);
	}

	void OnShowTicketAd()
	{
		AdManager.ShowVideo("oneLeagueTicketVideo", HandleShowAdResult);
	}

	/// <summary>
	/// Only a finished ad sends the ticket event; the purchase confirmation popup, which names the
	/// single league ticket item through localization keys, is shown from the send callback.
	/// Skipped and failed ads only log.
	/// </summary>
	void HandleShowAdResult(AdManager.AdResult result)
	{
		switch (result)
		{
			case AdManager.AdResult.Finished:
				{
					Dictionary<string, object> eventData = new Dictionary<string, object>();
					eventData.Add("TICKET_TYPE", "league");

					ServiceHelper.SendEventData("GET_TICKET_FOR_AD", eventData, (bool success, LogEventResponse response) =>
					{
						string ticketName = "TICKETS_LEAGUE_1";

						PopupManager.Show("ID_POPUP_PURCHASE_CONFIRM_HEADER",
								Localization.GetLocalizedString("ID_POPUP_PURCHASE_CONFIRM_DESCRIPTION", Localization.GetLocalizedString("ID_ITEM_" + ticketName + "_NAME")));
					});
					break;
				}
			case AdManager.AdResult.Skipped:
				Debug.Log("The ad was skipped before reaching the end.");
				break;
			case AdManager.AdResult.Failed:
				Debug.LogError("The ad failed to be shown.");
				break;
		}
	}

	/// <summary>
	/// Maps pull progress onto the refresh icon, clamping only the upper bound. Example: 0.5 sets
	/// the colour from ColorUtil.GetWhite(0.5), a half fill and a drop of 50 units; 1.7 is clamped
	/// to 1, giving a full icon 100 units down.
	/// </summary>
	public void OnRefreshAmount(float amount)
	{		
		amount = Mathf.Min(amount, 1);		

		refreshIcon.color = ColorUtil.GetWhite(amount);		
		refreshIcon.fillAmount = amount;
		refreshIcon.rectTransform.anchoredPosition = new Vector2(0, -100 * amount);
	}
}
