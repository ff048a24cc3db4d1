/*
 * Replaces a user's inventory with the server data, re-parsed from its JSON into a dictionary
 * whose numeric entries InventoryHelper converts; null data leaves the inventory unchanged.
 */
using Backend.Helper;
using Backend.Model;
using GameSparks.Core;

namespace Backend.Model
{
    static class InventoryModelMapper
    {
        public static UserModel UpdateInventory(this UserModel user, GSData data)
        {
            if (data != null)
            {
                JSONObject json = new JSONObject(data.JSON, -2, false, false);
                user.SetInventory(InventoryHelper.ConvertToNumberValues(json.ToDictionary()));
            }

            return user;
        }
    }
}
