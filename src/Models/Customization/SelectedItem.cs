/*
 * Keeps a static selected inventory item and raises OnChangeData with it on every assignment,
 * whether or not the value changed; the field starts as null.
 */
using Backend.Model.Inventory;

namespace Models.Customization
{
    [System.Serializable]
    public class SelectedItem {
        public delegate void ChangeData (InventoryItem _data);
        public static event ChangeData OnChangeData;
        static InventoryItem _selectedItem;
        public static InventoryItem selectedItem {
            get {
                return _selectedItem;
            }
            set {
                _selectedItem = value;
                if (OnChangeData != null)
                    OnChangeData (_selectedItem);
            }
        }
    }
}
