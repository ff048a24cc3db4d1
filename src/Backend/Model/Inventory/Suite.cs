using UnityEngine;
using Backend.Model.Inventory;

namespace Backend.Model.Inventory
{
    /// <summary>
    /// Adds nothing beyond InventoryItem's default construction.
    /// </summary>
    public class Suite : InventoryItem
    {

        public Suite():base(){
		}    

    }


}
