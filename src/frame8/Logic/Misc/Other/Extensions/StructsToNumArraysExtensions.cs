/*
 * Flattens Unity vectors, Color, Rect and Bounds into new float arrays in a fixed component order.
 * Bounds give six values, built from two three-element Vector3 arrays.
 */
using System;
using UnityEngine;

namespace frame8.Logic.Misc.Other.Extensions
{
    public static class StructsToNumArraysExtensions
    {
		public static float[] GetValues(this Vector2 val)
		{
			return new float[] { val.x, val.y };
		}

		public static float[] GetValues(this Vector3 val)
		{
			return new float[] { val.x, val.y, val.z };
		}

		public static float[] GetValues(this Vector4 val)
		{
			return new float[] { val.x, val.y, val.z, val.w };
		}

		public static float[] GetValues(this Color val)
		{
			return new float[] { val.r, val.g, val.b, val.a};
		}

		public static float[] GetValues(this Rect val)
		{
			return new float[] { val.x, val.y, val.width, val.height };
		}

		public static float[] GetMinMaxValues(this Bounds val)
		{
			float[] arr = val.min.GetValues();
			// Resizing to six pads indices 3 to 5 with zeros, and the max values then overwrite
			// them, giving min x, y, z followed by max x, y, z.
			Array.Resize(ref arr, 6);
			Array.ConstrainedCopy(val.max.GetValues(), 0, arr, 3, 3);
			return arr;
		}

		public static float[] GetCenterAndSizeValues(this Bounds val)
		{
			// Same layout as above: center x, y, z, then size x, y, z.
			float[] arr = val.center.GetValues();
			Array.Resize(ref arr, 6);
			Array.ConstrainedCopy(val.size.GetValues(), 0, arr, 3, 3);
			return arr;
		}
    }
}
