/*
 * Copies a player's chosen cosmetic ids from server data into a CustomizationModel, creating the
 * model when it is null, in which case callers must keep the returned instance. Only keys that are
 * present overwrite fields, so a partial update keeps the other selections. The raw JSON is logged
 * on every call.
 */
using Backend.Model;
using GameSparks.Core;
using UnityEngine;

namespace Backend.Model
{
    static class CustomizationModelMapper
    {
        public static CustomizationModel UpdateCustomization(this CustomizationModel model, GSData data)
        {
            Debug.Log($"CustomizationModel.UpdateCustomization: {data?.JSON}");
            if(model == null)
                model = new CustomizationModel();
            if (data != null)
            {
                if (data.ContainsKey("emote"))
                {
                    model.emoteId = data.GetString("emote");
                }

                if (data.ContainsKey("suit"))
                {
                    model.suitId = data.GetString("suit");
                }

                if (data.ContainsKey("head"))
                {
                    model.headId = data.GetString("head");
                }

                if (data.ContainsKey("ball"))
                {
                    // The data calls the projectile ball.
                    model.projectileId = data.GetString("ball");
                }

                if (data.ContainsKey("trail"))
                {
                    model.trailId = data.GetString("trail");
                }
            }

            return model;
        }

    }
}
