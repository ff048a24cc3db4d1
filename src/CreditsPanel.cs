/*
 * Shows a scrolling credits list whose rows are built from row data in the backend settings. Init
 * creates the recycling list adapter; Show sets the header key, converts the settings rows into
 * CreditsData when none are cached yet and sizes the list to them; Hide scrolls back to the first
 * item and empties the list. The adapter reads the same Params instance, so credits must be filled
 * before its ChangeItemCountTo runs, and each row's type picks both the prefab it instantiates and
 * the height it gets.
 */
using frame8.Logic.Misc.Visual.UI.ScrollRectItemsAdapter;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CreditsPanel : ScreenBase
{
	#region Inspector
	[Header("Credits")]
	public LocalizedText	screenHeader;

	[Header("List")]
	public Params			adapterParams;
	#endregion

	// Internal use
	private ScrollRectAdapter   	_Adapter;

	public override void Init()
	{
		base.Init();
		_Adapter = new ScrollRectAdapter();
		_Adapter.Init(adapterParams);
		// Starts the panel flagged as not showing; SettingsScreen later sets this flag from the
		// selected tab.
		showing = false;
	}

	public override void Show(bool instant = false)
	{
		base.Show(instant);
		
		screenHeader.key = "ID_CREDITS_HEADER";

		// Parsing happens only while the array is missing or empty, so later Show calls reuse the
		// rows built the first time.
		if(adapterParams.credits == null || adapterParams.credits.Length == 0)
		{
			ParseCreditsData();
		}

		// Recomputes every row height from the current credits before the adapter lays out that
		// many items.
		_Adapter.ChangeItemCountTo(adapterParams.credits.Length);
	}

	public override void Hide(bool instant = false)
	{
		base.Hide(instant);

        // Scrolls back to item 0 before clearing, so the next Show starts at the top of the list.
        _Adapter.ScrollTo(0, 0, 0);
		// The count drops to zero while hidden; Show restores it from the credits array.
		_Adapter.ChangeItemCountTo(0);
	}

	public override void CleanUp ()
	{
		base.CleanUp();

		// Covers CleanUp running before Init, when no adapter exists yet.
		if(_Adapter != null)
		{
			_Adapter.Dispose();
		}
	}

	private void ParseCreditsData()
	{

		// Each settings row is a key/value object; the first key found, in the order tested below,
		// decides the row type, so a row holding both header and name becomes a header row.
		List<GameSparks.Core.GSData> creditRows = Backend.Services.SettingsService.Settings.credits;

		int rowCount = creditRows.Count;
		// One CreditsData per source row at the same index, so the adapter's item index maps
		// straight to the settings row.
		adapterParams.credits = new CreditsData[rowCount];

		for(int i = 0; i < rowCount; i++)
		{
			// A row with none of the tested keys keeps the default type None, which gives it a
			// height of 0 in the adapter.
			CreditsData newItem = new CreditsData();
			
			GameSparks.Core.GSData jDataRow = creditRows[i];

			if(jDataRow.ContainsKey("lorviroCompanyRow"))
			{
				newItem.type = CreditsRowTypes.LorviroCompanyRow;
			}
			else if(jDataRow.ContainsKey("header"))
			{
				newItem.type = CreditsRowTypes.HeaderRow;
				newItem.text = jDataRow.GetString("header");
			}
			else if(jDataRow.ContainsKey("title"))
			{
				newItem.type = CreditsRowTypes.TitleRow;
				newItem.text = jDataRow.GetString("title");
			}
			else if(jDataRow.ContainsKey("name"))
			{
				newItem.type = CreditsRowTypes.NameRow;
				newItem.text = jDataRow.GetString("name");
			}
			else if(jDataRow.ContainsKey("divider"))
			{
				newItem.type = CreditsRowTypes.DividerRow;
			}
			else if(jDataRow.ContainsKey("copyright"))
			{
				newItem.type = CreditsRowTypes.CopyrightRow;
			}
			else if(jDataRow.ContainsKey("space"))
			{
				newItem.type = CreditsRowTypes.SpacerRow;
				// Only spacer rows carry their own height; .Value requires the space entry to hold
				// a number.
				newItem.overidenSize = jDataRow.GetFloat("space").Value;
			}

			adapterParams.credits[i] = newItem;
		}
	}

	// This is our item's visual wrapper
	public class ItemViewsHolder : BaseItemViewsHolder
	{
		/// <summary>
		/// Recorded at creation so IsRecyclable reuses this view only for a row of the same type.
		/// </summary>
		public CreditsRowTypes type;

		public CreditsTextRow textRowComp;

		/// <summary>
		/// Set in CreateViewsHolder for header, title and name rows; decides whether the text
		/// component is fetched and filled.
		/// </summary>
		public bool isTextRow;

		public void UpdateComponents()
		{
			// Must run after Init and after isTextRow is set, which is the order CreateViewsHolder
			// uses.
			if(isTextRow)
			{
				textRowComp = root.GetComponent<CreditsTextRow>();
			}
		}
	}

	public enum CreditsRowTypes
	{
		None,
		LorviroCompanyRow,
		HeaderRow,
		TitleRow,
		NameRow,
		DividerRow,
		CopyrightRow,
		SpacerRow
	}

	[System.Serializable]
	public class Params : BaseParams
	{
		#region Inspector
		public RectTransform lorviroCompanyRowPrefab;
		public RectTransform headerRowPrefab;
		public RectTransform titleRowPrefab;
		public RectTransform nameRowPrefab;
		public RectTransform dividerRowPrefab;
		public RectTransform copyrightRowPrefab;
		public RectTransform spacerRowPrefab;

		/// <summary>
		/// Filled at runtime by ParseCreditsData rather than in the Inspector, and indexed by the
		/// adapter's item index.
		/// </summary>
		[HideInInspector]
		public CreditsData[]	credits;
		#endregion
		
	}

	public class ScrollRectAdapter : ScrollRectItemsAdapter8<Params, ItemViewsHolder>
	{
		/// <summary>
		/// Per-item extent cached by ChangeItemCountTo; GetItemHeight and GetItemWidth both return
		/// this value.
		/// </summary>
		float[] sizes;

		#region ScrollRectItemsAdapter8 implementation
		protected override float GetItemHeight(int index) { return sizes[index]; }
		protected override float GetItemWidth(int index) { return sizes[index]; }

		public override void ChangeItemCountTo(int itemsCount)
		{
			// A new array is made only when the count changes; otherwise the values are
			// overwritten in place.
			if(sizes == null || sizes.Length != itemsCount)
			{
				sizes = new float[itemsCount];
			}

			// Requires credits to hold at least itemsCount entries; for Hide's count of 0 the loop
			// does nothing.
			for(int i = 0; i < itemsCount; i++)
			{
				float size = 0;
				// Fixed rows take their prefab's rect height, so a name prefab 40 units tall gives
				// each name row 40; spacer rows use the parsed space value, and None stays 0.
				switch(_Params.credits[i].type)
				{
					case CreditsRowTypes.None:
						break;
					case CreditsRowTypes.LorviroCompanyRow:
						Rect lorviroCompanyRowRect = _Params.lorviroCompanyRowPrefab.rect;
						size = lorviroCompanyRowRect.height;
						break;
					case CreditsRowTypes.HeaderRow:
						Rect headerRowRect = _Params.headerRowPrefab.rect;
						size = headerRowRect.height;
						break;
					case CreditsRowTypes.TitleRow:
						Rect titleRect = _Params.titleRowPrefab.rect;
						size = titleRect.height;
						break;
					case CreditsRowTypes.NameRow:
						Rect nameRect = _Params.nameRowPrefab.rect;
						size = nameRect.height;
						break;
					case CreditsRowTypes.DividerRow:
						Rect dividerRect = _Params.dividerRowPrefab.rect;
						size = dividerRect.height;
						break;
					case CreditsRowTypes.CopyrightRow:
						size = _Params.copyrightRowPrefab.rect.height;
						break;
					case CreditsRowTypes.SpacerRow:
						size = _Params.credits[i].overidenSize;
						break;
				}

				sizes[i] = size;
			}

			// The base call comes last so the adapter sees the refreshed sizes when it rebuilds.
			base.ChangeItemCountTo(itemsCount);
		}

		protected override void UpdateViewsHolder(ItemViewsHolder newOrRecycled)
		{
			int itemIndex = newOrRecycled.itemIndex;

					
			// Only text rows carry a CreditsTextRow; the other row types are static prefabs that
			// need no per-item data.
			if (newOrRecycled.isTextRow)
			{
				newOrRecycled.textRowComp.SetText(_Params.credits[itemIndex].text);
			}
			
		}

		protected override ItemViewsHolder CreateViewsHolder(int itemIndex)
		{
			var instance = new ItemViewsHolder();
			
			// Header, title and name rows are also marked as text rows, so UpdateComponents
			// fetches their CreditsTextRow.
			switch(_Params.credits[itemIndex].type)
			{
				case CreditsRowTypes.None:
					break;
				case CreditsRowTypes.LorviroCompanyRow:
					instance.Init(_Params.lorviroCompanyRowPrefab, itemIndex, true, true);
					break;
				case CreditsRowTypes.HeaderRow:
					instance.Init(_Params.headerRowPrefab, itemIndex, true, true);
					instance.isTextRow = true;
					break;
				case CreditsRowTypes.TitleRow:
					instance.Init(_Params.titleRowPrefab, itemIndex, true, true);
					instance.isTextRow = true;
					break;
				case CreditsRowTypes.NameRow:
					instance.Init(_Params.nameRowPrefab, itemIndex, true, true);
					instance.isTextRow = true;
					break;
				case CreditsRowTypes.DividerRow:
					instance.Init(_Params.dividerRowPrefab, itemIndex, true, true);
					break;
				case CreditsRowTypes.CopyrightRow:
					instance.Init(_Params.copyrightRowPrefab, itemIndex, true, true);
					break;
				case CreditsRowTypes.SpacerRow:
					instance.Init(_Params.spacerRowPrefab, itemIndex, true, true);
					break;
			}
					
			// Stored for every type, including None, so IsRecyclable can compare it.
			instance.type = _Params.credits[itemIndex].type;
			instance.UpdateComponents();

			return instance;
		}

		protected override bool IsRecyclable(ItemViewsHolder potentiallyRecyclable, int indexOfItemThatWillBecomeVisible, float heightOfItemThatWillBecomeVisible)
		{
			// A view is reused only for a row of the same type, because each type has its own
			// prefab.
			if(potentiallyRecyclable.type == _Params.credits[indexOfItemThatWillBecomeVisible].type)
			{
				return true;
			}

			return false;
		}
		#endregion
	}

	public class CreditsData
	{
		public CreditsRowTypes	type; 
		public string			text;
		/// <summary>
		/// -1 means no override; only spacer rows replace it with their parsed height.
		/// </summary>
		public float			overidenSize = -1;
	}

}
