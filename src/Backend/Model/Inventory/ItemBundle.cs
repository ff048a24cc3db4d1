using System.Collections.Generic;

namespace Backend.Model.Inventory
{
    /// <summary>
    /// Adds nothing beyond InventoryItem's default construction. The bundle field is never assigned
    /// here.
    /// </summary>
    internal class ItemBundle : InventoryItem
	{
		private Dictionary<string, InventoryItem> bundle;

		public ItemBundle():base(){
		}

    }


}
