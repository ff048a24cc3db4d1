/*
 * Maps a skill level to tuning values for movement, charging, drifting, pickup and recovery. Two
 * methods read hand-written tables for levels 0 to 20, four interpolate through GetLinearValue
 * over levels 0 to 10, and the rest return a constant whatever the level. No state is held, so the
 * methods can be called in any order.
 */
using UnityEngine;

namespace Backend.Model
{
    [System.Serializable]
    public class SkillModel
    {
        public SkillModel()
        {

        }

        public static float BaseSpeedAtLevel(int level)
        {
            // Clamping first turns negative levels into 0 and levels above 20 into 20, so the
            // default branch is never reached.
            level = Mathf.Clamp(level, 0, 20);

            // The speed climbs by 0.1 up to level 3, by 0.2 at level 4, then by 0.25 per level to
            // 8 at level 10. Levels 10 to 20 repeat the same steps from 8 and reach 10.
            switch (level)
            {
                case 0:
                    return 6f;
                case 1:
                    return 6.1f;
                case 2:
                    return 6.2f;
                case 3:
                    return 6.3f;
                case 4:
                    return 6.5f;

                case 5:
                    return 6.75f;
                case 6:
                    return 7f;
                case 7:
                    return 7.25f;
                case 8:
                    return 7.5f;
                case 9:
                    return 7.75f;

                case 10:
                    return 8f;
                case 11:
                    return 8.1f;
                case 12:
                    return 8.2f;
                case 13:
                    return 8.3f;
                case 14:
                    return 8.5f;

                case 15:
                    return 8.75f;
                case 16:
                    return 9f;
                case 17:
                    return 9.25f;
                case 18:
                    return 9.5f;
                case 19:
                    return 9.75f;

                case 20:
                    return 10f;
                default:
                    return 6f;
            }
        }

        public static float ChargeSpeedAtLevel(int level)
        {
            level = Mathf.Clamp(level, 0, 20);
            // The speed rises 1.4 per level from 6 to 20 at level 10, then 0.5 per level to 25 at
            // level 20. For example, level 3 gives 6 + 3 × 1.4 = 10.2.
            switch (level)
            {
                case 0:
                    return 6f;
                case 1:
                    return 7.4f;
                case 2:
                    return 8.8f;
                case 3:
                    return 10.2f;
                case 4:
                    return 11.6f;

                case 5:
                    return 13f;
                case 6:
                    return 14.4f;
                case 7:
                    return 15.8f;
                case 8:
                    return 17.2f;
                case 9:
                    return 18.6f;

                case 10:
                    return 20f;
                case 11:
                    return 20.5f;
                case 12:
                    return 21f;
                case 13:
                    return 21.5f;
                case 14:
                    return 22f;

                case 15:
                    return 22.5f;
                case 16:
                    return 23f;
                case 17:
                    return 23.5f;
                case 18:
                    return 24f;
                case 19:
                    return 24.5f;

                case 20:
                    return 25;

                default:
                    return 6f;
            }
        }

        /// <summary>
        /// The level is ignored, as it is in ChargeThreshold, AimAssistDistance, PowerKick,
        /// ProjectileDrag and OverchargeTime.
        /// </summary>
        public static float ChargeBuildAtLevel(int level)
        {
            return 2.2f;
        }

        public static float ChargeThresholdAtLevel(int level)
        {
            return 0f;
        }

        /// <summary>
        /// Clamped at 10 and interpolated over 10 levels, so it stops at the nominal
        /// maximum. For example, level 20 gives 10.
        /// </summary>
        public static float MaxDriftSpeedAtLevel(int level)
        {
            level = Mathf.Clamp(level, 0, 10);
            return GetLinearValue(7f, 10f, level, 10);
        }

        /// <summary>
        /// Same range as above: level 20 gives the nominal maximum of 4.
        /// </summary>
        public static float DriftDragAtLevel(int level)
        {
            level = Mathf.Clamp(level, 0, 10);
            return GetLinearValue(3f, 4f, level, 10);
        }

        public static float AimAssistDistanceAtLevel(int level)
        {
            return 0f;
        }

        public static float PickupMagnetRadiusAtLevel(int level)
        {
            // Level 3 gives 0.5 + 3.5 × 0.3 = 1.55, and level 10 or above gives 4.
            level = Mathf.Clamp(level, 0, 10);
            return GetLinearValue(.5f, 4f, level, 10);
        }

        public static float PowerKickAtLevel(int level)
        {
            return 0f;
        }

        public static float RecoveryTimeAtLevel(int level)
        {
            // Here min is larger than max, so the time falls as the level rises: level 4 gives 2 +
            // (0.5 − 2) × 0.4 = 1.4, and level 10 gives 0.5.
            level = Mathf.Clamp(level, 0, 10);
            return GetLinearValue(2f, .5f, level, 10);
        }

        public static float ProjectileDragAtLevel(int level)
        {
            return 0.8f;
        }

        public static float OverchargeTimeAtLevel(int level)
        {
            return 1;
        }

        /// <summary>
        /// Moves from min at level 0 to max at maxLevel in equal steps. Every caller passes 10 and
        /// clamps the level to 0..10 first, so the result stays between min and max.
        /// </summary>
        private static float GetLinearValue(float min, float max, int level, int maxLevel = 10)
        {
            return min + (max - min) * ((float)level / (float)maxLevel);
        }
    }
}
