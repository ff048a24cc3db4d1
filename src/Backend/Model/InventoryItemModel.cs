/*
 * Holds one catalogue entry as private fields set once by the constructor, with no way to change
 * them afterwards. Only HasProperty exposes any of them.
 */
using System.Collections.Generic;

namespace Backend.Model
{
	/// <summary>
	/// Category and InventoryType describe entries by kind. The constructor does not take a type,
	/// so type keeps its default, VirtualGood.
	/// </summary>
	class InventoryItemModel
	{
	
		public enum Category
		{
			Suite,
			Ball,
			Gesture,
			Loot,
			Currency1,
			Currency2,
			Currency3,
			Currency4
		}

		public enum InventoryType {
			VirtualGood,
			CurrencyPack
		}

		private string id;
		
		private string shortCode;

		private string description;
		
		private long currency1;
		
		private long currency2;
		
		private long currency3;
		
		private long currency4;
		
		private long currency5;
		
		private long currency6;
		
		private string IOSProductId;
		
		private string googleProductId;

		private string[] tags;
		
		private Dictionary<string, JSONObject> propertySet;
	
		private Dictionary<string, int> bundledGoods;
	
		private bool disabled;

		private InventoryType type;

		public InventoryItemModel(string id, string shortCode, string description, long currency1, long currency2, 
		                          long currency3, long currency4, long currency5, long currency6, 
		                          string IOSProductId, string googleProductId, string[] tags, 
		                          Dictionary<string, JSONObject> propertySet, Dictionary<string, int> bundledGoods, bool disabled) {
			this.id = id;
			this.shortCode = shortCode;
			this.description = description;
			this.currency1 = currency1;
			this.currency2 = currency2;
			this.currency3 = currency3;
			this.currency4 = currency4;
			this.currency5 = currency5;
			this.currency6 = currency6;
			this.IOSProductId = IOSProductId;
			this.googleProductId = googleProductId;
			this.tags = tags;
			this.propertySet = propertySet;
			this.bundledGoods = bundledGoods;
			this.disabled = disabled;
		}

		/// <summary>
		/// Checks only whether the key exists, not its value. It needs the propertySet passed to
		/// the constructor to be non-null.
		/// </summary>
		public bool HasProperty(string key) {
		return this.propertySet.ContainsKey(key);
		}

	}

	
}
