/*
 * Keeps the static list of inventory categories, fetched from StoreService either on demand
 * through Init or when the services report ready, and raises OnChangeData on every assignment.
 */
using System.Collections.Generic;
using Backend.Model;
using Backend.Service;
using UnityEngine;

namespace Models.Customization
{
    [System.Serializable]
    public class ItemCategoriesData {
        public delegate void ChangeData (List<InventoryCategory> _data);
        public static event ChangeData OnChangeData;
        static List<InventoryCategory> _data;
        public static List<InventoryCategory> data {
            get {
                return _data;
            }
            set {
                Debug.Log("<color=#ff00ff>Set new items</color>");
                _data = value;
                if (OnChangeData != null)
                    OnChangeData (_data);
            }
        }

        /// <summary>
        /// Fetches only when no list is loaded yet; later refreshes come from the services-ready
        /// handler.
        /// </summary>
        public static void Init() {
            if (data == null)
                GetServiceData();
        }

        /// <summary>
        /// Each call adds another handler, so every OnEnable must be paired with an OnDisable to
        /// avoid duplicate fetches on each ready event.
        /// </summary>
        public virtual void OnEnable()
        {
            Backend.Services.servicesReadyEvent += OnServicesReadyEvent;
        }

        public virtual void OnDisable()
        {
            Backend.Services.servicesReadyEvent -= OnServicesReadyEvent;
        }

        void OnServicesReadyEvent(bool available)
        {
            // A false availability is ignored and the current list is kept.
            if (!available)
                return;
            GetServiceData();
        }

        static void GetServiceData () {
            data = StoreService.GetCategoryData ();
        }

        /// <summary>
        /// Returns the first category with this shortCode, or null if none matches; data must
        /// already be loaded, because Find is called on it directly.
        /// </summary>
        public static InventoryCategory GetItemByID (string typeID) {
            return data.Find (oFind => oFind.shortCode == typeID);
        }
    }
}
