// DOTween replacement: unclamped interpolation and distances for the value types tweens animate.
using System;
using UnityEngine;

namespace DG.Tweening.Core
{
    /// <summary>Value at eased progress e (unclamped, so eases may overshoot) and the length of a change.</summary>
    internal static class Interpolation
    {
        public static float Float(float a, float b, float e)
        {
            return a + (b - a) * e;
        }

        public static float FloatDistance(float a, float b)
        {
            return Math.Abs(b - a);
        }

        public static int Int(int a, int b, float e)
        {
            return (int)Math.Round(a + ((double)b - a) * e, MidpointRounding.AwayFromZero);
        }

        public static float IntDistance(int a, int b)
        {
            return Math.Abs((float)b - a);
        }

        public static long Long(long a, long b, float e)
        {
            return (long)Math.Round(a + ((double)b - a) * e, MidpointRounding.AwayFromZero);
        }

        public static float LongDistance(long a, long b)
        {
            return Math.Abs((float)b - a);
        }

        public static Vector2 Vector2(Vector2 a, Vector2 b, float e)
        {
            return new Vector2(a.x + (b.x - a.x) * e, a.y + (b.y - a.y) * e);
        }

        public static float Vector2Distance(Vector2 a, Vector2 b)
        {
            float dx = b.x - a.x;
            float dy = b.y - a.y;
            return (float)Math.Sqrt(dx * dx + dy * dy);
        }

        public static Vector3 Vector3(Vector3 a, Vector3 b, float e)
        {
            return new Vector3(a.x + (b.x - a.x) * e, a.y + (b.y - a.y) * e, a.z + (b.z - a.z) * e);
        }

        public static float Vector3Distance(Vector3 a, Vector3 b)
        {
            float dx = b.x - a.x;
            float dy = b.y - a.y;
            float dz = b.z - a.z;
            return (float)Math.Sqrt(dx * dx + dy * dy + dz * dz);
        }

        public static Color Color(Color a, Color b, float e)
        {
            return new Color(a.r + (b.r - a.r) * e, a.g + (b.g - a.g) * e, a.b + (b.b - a.b) * e, a.a + (b.a - a.a) * e);
        }

        /// <summary>Rotation along the shorter arc; e outside 0..1 continues along the same arc.</summary>
        public static Quaternion Rotation(Quaternion a, Quaternion b, float e)
        {
            double dot = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
            if (dot < 0.0)
            {
                b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
                dot = -dot;
            }
            double wa;
            double wb;
            if (dot > 0.9995)
            {
                wa = 1.0 - e;
                wb = e;
            }
            else
            {
                double angle = Math.Acos(Math.Min(dot, 1.0));
                double sin = Math.Sin(angle);
                wa = Math.Sin((1.0 - e) * angle) / sin;
                wb = Math.Sin(e * angle) / sin;
            }
            double x = a.x * wa + b.x * wb;
            double y = a.y * wa + b.y * wb;
            double z = a.z * wa + b.z * wb;
            double w = a.w * wa + b.w * wb;
            double length = Math.Sqrt(x * x + y * y + z * z + w * w);
            if (length < 1e-9)
            {
                return b;
            }
            return new Quaternion((float)(x / length), (float)(y / length), (float)(z / length), (float)(w / length));
        }

        /// <summary>Angle in degrees between two rotations.</summary>
        public static float RotationDistance(Quaternion a, Quaternion b)
        {
            double dot = Math.Abs(a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w);
            return (float)(2.0 * Math.Acos(Math.Min(dot, 1.0)) * 180.0 / Math.PI);
        }

        /// <summary>Rounds each component, for tweens with snapping on.</summary>
        public static Vector3 Snap(Vector3 v)
        {
            return new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z));
        }
    }
}
