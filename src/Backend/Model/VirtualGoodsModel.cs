/*
 * Serializable record of a virtual good's catalogue fields, held in public fields. Neither
 * constructor fills anything; both only log a message.
 */
using GameSparks.Core;

namespace Backend.Model 
{
	[System.Serializable]
	public class VirtualGoodsModel
	{
		public string id;
		public string description;
		public string name;
		public string shortCode;
		public string bundledShortCodes;
		public bool disabled;
		public int maxQuantity;
		public string tags;
		public string type;
		public string[] segmentData;
		public string[] propertySet;
		public string W8StoreProductId;
		public string WP8StoreProductId;
		public string amazonStoreProductId;
		public string googlePlayProductId;
		public string iosAppStoreProductId;
		public string psnStoreProductId;
		public string steamStoreProductId;
		public int currency1Cost;
		public int currency2Cost;
		public int currency3Cost;
		public int currency4Cost;
		public int currency5Cost;
		public int currency6Cost;	

		public VirtualGoodsModel()
		{
			UnityEngine.Debug.Log("VirtualGoodsModel");
		}

		public VirtualGoodsModel(GSData input)
		{
			UnityEngine.Debug.Log("VirtualGoodsModel GSData");
		}		

		/// <summary>
		/// Splits the comma-separated tags and drops empty pieces, so "a,,b," gives ["a", "b"]. A
		/// null tags field throws.
		/// </summary>
		public string[] getTags() 
		{
			string[] split = new string[]{ "," };
			return this.tags.Split(split, System.StringSplitOptions.RemoveEmptyEntries);
		}
	}


}
