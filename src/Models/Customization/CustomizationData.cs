/*
 * Holds a shared static list of inventory items along with a shortCode-to-index dictionary, which
 * is rebuilt on every assignment before OnChangeData is raised. Lookup by ID searches the store
 * inventory, not this list.
 */
using System.Collections.Generic;
using Backend.Model.Inventory;
using UnityEngine;

namespace Models.Customization {
    [System.Serializable]
    public class CustomizationData {
        public delegate void ChangeData (List<InventoryItem> _data);
        public static event ChangeData OnChangeData;
        static List<InventoryItem> _data;
        public static List<InventoryItem> data {
            get {
                return _data;
            }
            set {
                _data = value;
                UpdateDataMap();
                if (OnChangeData != null)
                    OnChangeData (_data);
            }
        }

        // list to dict map precached so we don't have to reiterate every time
        private static Dictionary<string, int> customizationDataMap;

        /// <summary>
        /// The dictionary exists before any assignment, so the first setter call can Clear it.
        /// </summary>
        static CustomizationData(){
            customizationDataMap = new Dictionary<string, int>();
        }

        /// <summary>
        /// Dictionary.Add throws on a duplicate shortCode and a null list throws at Count, so in
        /// either case the setter stops before raising the event and leaves the map partly filled.
        /// </summary>
        private static void UpdateDataMap () {
            customizationDataMap.Clear ();
            var count = _data.Count;
            for (int i = 0; i < count; i++) {
                var item = _data[i];
                customizationDataMap.Add (item.shortCode, i);
            }
        }

        /// <summary>
        /// A linear scan that returns the first item with a matching shortCode, or logs a line and
        /// returns null.
        /// </summary>
        public static InventoryItem GetItemByID (string itemID) {
            foreach (var inventoryItem in Backend.Services.StoreService.inventory) {
                if (inventoryItem.shortCode == itemID) {
                    return inventoryItem;
                }
            }
            Debug.Log ("couldnt find " + itemID);
            return null;
        }
    }
}
