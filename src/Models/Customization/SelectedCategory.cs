/*
 * Stores the currently selected inventory category in a static field and raises OnChangeData on
 * every assignment, including repeats of the same value or null; ItemList reads it when filtering.
 */
using Backend.Model;

namespace Models.Customization
{
    [System.Serializable]
    public class SelectedCategory {
        public delegate void ChangeData (InventoryCategory _data);
        public static event ChangeData OnChangeData;
        static InventoryCategory _selectedCategory;
        public static InventoryCategory selectedCategory {
            get {
                return _selectedCategory;
            }
            set {
                _selectedCategory = value;
                if (OnChangeData != null)
                    OnChangeData (_selectedCategory);
            }
        }
    }
}
