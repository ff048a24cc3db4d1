/*
 * Fills every component of Unity vector, Bounds and Rect values with positive or negative
 * infinity. Each method takes its struct by value, changes that copy and returns it, so the
 * receiver is left as it was and callers must use the returned value.
 */
using UnityEngine;

namespace frame8.Logic.Misc.Other.Extensions
{
    public static class StructsInfinityValuesExtensions
    {

        public static Vector2 SetToInfinity(this Vector2 val)
		{
			val.x = val.y = float.PositiveInfinity;
			return val;
		}

		public static Vector2 SetToNegativeInfinity(this Vector2 val)
		{
			val.x = val.y = float.NegativeInfinity;
			return val;
		}

		public static Vector3 SetToInfinity(this Vector3 val)
		{
			val.x = val.y = val.z = float.PositiveInfinity;
			return val;
		}

		public static Vector3 SetToNegativeInfinity(this Vector3 val)
		{
			val.x = val.y = val.z = float.NegativeInfinity;
			return val;
		}

		public static Vector4 SetToInfinity(this Vector4 val)
		{
			val.x = val.y = val.z = val.w = float.PositiveInfinity;
			return val;
		}

		public static Vector4 SetToNegativeInfinity(this Vector4 val)
		{
			val.x = val.y = val.z = val.w = float.NegativeInfinity;
			return val;
		}

		public static Bounds SetToInfinity(this Bounds val)
		{
			// This reuses the Vector3 overload, so size and center both end up infinite, and the
			// extents, which are half the size, become infinite as well.
			Vector3 INFINITY = default(Vector3).SetToInfinity();
			val.size = INFINITY;
			val.center = INFINITY;
			return val;
		}

		public static Bounds SetToNegativeInfinity(this Bounds val)
		{
			Vector3 NEGATIVE_INFINITY = default(Vector3).SetToNegativeInfinity();
			val.size = NEGATIVE_INFINITY;
			val.center = NEGATIVE_INFINITY;
			return val;
		}

		public static Rect SetToInfinity(this Rect val)
		{
			// Position and size are set alike, so x, y, width and height all hold the same
			// infinite value.
			val.height = val.width = val.y = val.x = float.PositiveInfinity;
			return val;
		}

		public static Rect SetToNegativeInfinity(this Rect val)
		{
			val.height = val.width = val.y = val.x = float.NegativeInfinity;
			return val;
		}
    }
}
