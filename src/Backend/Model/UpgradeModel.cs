/*
 * Holds the vehicle's upgradable tuning values, each an UpgradeValue that maps an upgrade level to
 * a number between a minimum and a maximum. The Set methods take a level and pass it on to one or
 * more related values, and readers get each value's current number through Value. Every value
 * starts at its minimum until a level is set.
 */
using UnityEngine;
using System;

namespace Backend.Model
{
    [Serializable]
    public class UpgradeModel
    {        
        /// <summary>
        /// Arguments are min, max and the level that reaches max; pairs such as (2.2, 2.2) give the
        /// same value at every level.
        /// </summary>
        internal UpgradeValue baseSpeed = new UpgradeValue(6, 10, 20);

        internal UpgradeValue chargeBuildSpeed  = new UpgradeValue(2.2f, 2.2f, 10);
        internal UpgradeValue chargeSpeed       = new UpgradeValue(6, 25, 20);
        internal UpgradeValue chargeSpeedDrag   = new UpgradeValue(.8f, .8f, 10);

        internal UpgradeValue boostSpeed        = new UpgradeValue(10, 10, 10);
        internal UpgradeValue boostSpeedDrag    = new UpgradeValue(.8f, .8f, 10);

        internal UpgradeValue bounceSpeed       = new UpgradeValue(2.5f, 2.5f, 10);
        internal UpgradeValue bounceSpeedDrag   = new UpgradeValue(.8f, .8f, 10);

        internal UpgradeValue driftSpeed        = new UpgradeValue(7, 10, 10);
        internal UpgradeValue driftSpeedDrag    = new UpgradeValue(3, 4, 10);

        internal UpgradeValue pickupMagnetRadius = new UpgradeValue(1, 4, 10);

        internal UpgradeValue overchargeDuration = new UpgradeValue(1, 3, 10);

        internal UpgradeValue crashRecoveryDuration = new UpgradeValue(0.8f, 0.8f, 10);
        internal UpgradeValue laserRecoveryDuration = new UpgradeValue(1.5f, 1.5f, 10);

        public UpgradeModel() 
        { 
            
        }

        /// <summary>
        /// A speed upgrade moves five values together at one level: base, charge, charge drag,
        /// drift and drift drag.
        /// </summary>
        public void SetSpeedLevel(int level)
        {
            Debug.Log("UpgradeModel.SetSpeedLevel: "+level);

            baseSpeed.SetLevel(level);
            chargeSpeed.SetLevel(level);
            chargeSpeedDrag.SetLevel(level);
            driftSpeed.SetLevel(level);
            driftSpeedDrag.SetLevel(level);
        }
        /// <summary>
        /// Sets the same five values, but the level fraction is shaped by the curve before it is
        /// scaled between min and max.
        /// </summary>
        public void SetSpeedLevel(int level, AnimationCurve curve)
        {
            Debug.Log("UpgradeModel.SetSpeedLevel: "+level+" using curve override");

            baseSpeed.SetLevel(level, curve);
            chargeSpeed.SetLevel(level, curve);
            chargeSpeedDrag.SetLevel(level, curve);
            driftSpeed.SetLevel(level, curve);
            driftSpeedDrag.SetLevel(level, curve);
        }

        public void SetPickupMagnetRadius(int level)
        {
            Debug.Log("UpgradeModel.SetPickupMagnetRadius: "+level);
            pickupMagnetRadius.SetLevel(level);
        }

        public void SetChargeBuildSpeed(int level)
        {
            Debug.Log("UpgradeModel.SetChargeBuildSpeed: "+level);
            chargeBuildSpeed.SetLevel(level);
        }

        public void SetBounceSpeed(int level)
        {
            Debug.Log("UpgradeModel.SetBounceSpeed: "+level);
            bounceSpeed.SetLevel(level);
            bounceSpeedDrag.SetLevel(level);
        }

        public void SetBoostSpeed(int level)
        {
            Debug.Log("UpgradeModel.SetBoostSpeed: "+level);
            boostSpeed.SetLevel(level);
            boostSpeedDrag.SetLevel(level);
        }

        public void SetOverchargeDuration(int level)
        {
            Debug.Log("UpgradeModel.SetOverchargeDuration: "+level);
            overchargeDuration.SetLevel(level);
        }

        public void SetCrashRecoveryDuration(int level)
        {
            Debug.Log("UpgradeModel.SetCrashRecoveryDuration: "+level);
            crashRecoveryDuration.SetLevel(level);
        }

        public void SetLaserRecoveryDuration(int level)
        {
            Debug.Log("UpgradeModel.SetLaserRecoveryDuration: "+level);
            laserRecoveryDuration.SetLevel(level);
        }

        /// <summary>
        /// A float that grows linearly from min at level 0 to max at maxLevel, optionally reshaped
        /// by a curve; current keeps the result of the last SetLevel call.
        /// </summary>
        public class UpgradeValue
        {
            public float min;
            public float max;

            private float current;
            private int maxLevel = 10;

            public UpgradeValue(float min, float max, int maxLevel = 10)
            {
                this.min = min;
                this.max = max;
                this.maxLevel = maxLevel;

                current = min;
            }

            public void SetLevel(int level)
            {
                current = GetValueAt(level);
            }

            public void SetLevel(int level, AnimationCurve curve)
            {
                current = GetValueAt(level, curve);
            }

            public float GetValueAt(int level)
            {
                return GetValueAt(level, maxLevel);
            }

            /// <summary>
            /// The level is clamped to 0..maxLevel and then interpolated: baseSpeed (6, 10, 20) at
            /// level 5 gives 6 + 4 * 5 / 20 = 7, and level 25 clamps to 20, giving 10. The maxLevel
            /// parameter hides the field, so callers can scale against another ceiling.
            /// </summary>
            public float GetValueAt(int level, int maxLevel)
            {
                level = Mathf.Clamp(level, 0, maxLevel);
                return Mathf.Clamp(min + ((max - min) * (float)level / (float)maxLevel), min, max);
            }

            /// <summary>
            /// The curve receives the fraction level / maxLevel, and the scaled result is clamped
            /// back to min..max, so curve outputs below 0 or above 1 are capped; for baseSpeed at
            /// level 10, a curve giving 0.25 there yields 6 + 4 * 0.25 = 7.
            /// </summary>
            public float GetValueAt(int level, AnimationCurve curve)
            {
                level = Mathf.Clamp(level, 0, maxLevel);
                return Mathf.Clamp(min + ((max - min) * curve.Evaluate((float)level / (float)maxLevel)), min, max);
            }

            /// <summary>
            /// Returns the result of the last SetLevel call, or min when no level has been set.
            /// </summary>
            public float Value
            {
                get
                {
                    return current;
                }
            }
        }
    }
}
