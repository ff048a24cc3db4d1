/*
 * Keeps the selected item type in a static field and raises OnChangeData on every assignment;
 * until it is first set, it holds the enum's zero value. ItemDescriptionPanel and ItemList both
 * read it, and the panel also listens for its changes.
 */
using Backend.Model.Inventory;

namespace Models.Customization
{
    [System.Serializable]
    public class SelectedType
    {
        public delegate void ChangeData (InventoryItem.ItemTypes _data);
        public static event ChangeData OnChangeData;
        static InventoryItem.ItemTypes _itemType;
        public static InventoryItem.ItemTypes itemType {
            get {
                return _itemType;
            }
            set {
                _itemType = value;
                if (OnChangeData != null)
                    OnChangeData (_itemType);
            }
        }
    }
}
