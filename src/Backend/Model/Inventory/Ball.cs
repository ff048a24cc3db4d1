/*
 * Inventory item subtype that adds nothing to the base class.
 */
using UnityEngine;

namespace Backend.Model.Inventory {

    internal class Ball : InventoryItem {

        public Ball():base(){
		}
    }
}
