/*
 * Fills the min/max ranges of an UpgradeModel from server GSData. UpdateValues creates the model
 * if it is null, then passes named entries from the customizationStats and skillStats sections to
 * MapUpgradeValue. That method overwrites min and max only where a float can be read, so missing
 * entries keep their previous values.
 */
using GameSparks.Core;
using Backend.Model;

namespace Backend.Model {
    static class UpgradeModelMapper {

        public static UpgradeModel UpdateValues (this UpgradeModel model, GSData data) {

            if (model == null) {
                model = new UpgradeModel ();
            }

            if (data != null) {


                if (data.ContainsKey ("customizationStats")) {

                    GSData customization = data.GetGSData ("customizationStats");
                    // The customization key chargeSpeed fills chargeBuildSpeed, while the
                    // chargeSpeed field is filled from the chargeSpeed entry of skillStats.
                    model.chargeBuildSpeed.MapUpgradeValue ("chargeSpeed", customization);
                    model.pickupMagnetRadius.MapUpgradeValue ("pickupMagnet", customization);
                    // bounceSpeed is mapped from both sections; when both hold it, skillStats runs
                    // later and its min and max overwrite the customization values.
                    model.bounceSpeed.MapUpgradeValue ("bounceSpeed", customization);
                    model.overchargeDuration.MapUpgradeValue ("overcharge", customization);
                }

                if (data.ContainsKey ("skillStats")) {

                    GSData skills = data.GetGSData ("skillStats");

                    model.baseSpeed.MapUpgradeValue ("baseSpeed", skills);

                    model.chargeSpeed.MapUpgradeValue ("chargeSpeed", skills);
                    model.chargeSpeedDrag.MapUpgradeValue ("chargeSpeedDrag", skills);

                    model.boostSpeed.MapUpgradeValue ("boostSpeed", skills);
                    model.boostSpeedDrag.MapUpgradeValue ("boostSpeedDrag", skills);

                    model.bounceSpeed.MapUpgradeValue ("bounceSpeed", skills);
                    model.bounceSpeedDrag.MapUpgradeValue ("bounceSpeedDrag", skills);

                    model.driftSpeed.MapUpgradeValue ("driftSpeed", skills);
                    model.driftSpeedDrag.MapUpgradeValue ("driftSpeedDrag", skills);

                    model.crashRecoveryDuration.MapUpgradeValue ("crashRecoveryDuration", skills);
                    model.laserRecoveryDuration.MapUpgradeValue ("laserRecoveryDuration", skills);
                }
            }

            return model;
        }
            
        public static UpgradeModel.UpgradeValue MapUpgradeValue (this UpgradeModel.UpgradeValue value, string key, GSData data) {
            
            if (data != null) {
                
                if (data.ContainsKey (key)) {
                    
                    GSData skillValue = data.GetGSData (key);
                    
                    float min;
                    // min and max are read separately: an entry holding only min 1.5 updates min
                    // and leaves max as it was.
                    if (MapperUtils.TryGetFloat (skillValue, "min", out min)) {
                        value.min = min;
                    }
                    float max;
                    if (MapperUtils.TryGetFloat (skillValue, "max", out max)) {
                        value.max = max;
                    }

                    // The logged range is the value after mapping, which may still include an
                    // unchanged bound.
                    if (Defines.VerboseLogging) {
                        UnityEngine.Debug.Log ("Mapping upgrade values for " + key + ", min: " + value.min + ", max: " + value.max);
                    }
                }
            }
            
            return value;
        }
    }
}
