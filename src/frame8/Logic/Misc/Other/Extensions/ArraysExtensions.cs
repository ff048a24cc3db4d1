/*
 * Checks a float array element by element against two bound arrays, and rotates an array
 * circularly into a new array or one the caller supplies.
 */
using System;
using UnityEngine;

namespace frame8.Logic.Misc.Other.Extensions
{
    public static class ArraysExtensions
    {
		public static bool IsBetween(this float[] arr, float[] minInclusive, float[] maxInclusive)
		{
			// Both bound arrays must be at least as long as arr, and an empty arr returns true.
			for (int i=0; i<arr.Length; i++)
			{
				if (arr[i] < minInclusive[i] || arr[i] > maxInclusive[i])
				{
					return false;
				}
			}
			return true;
		}

		public static T[] GetRotatedArray<T>(this T[] arr, int rotateAmount)
		{
			T[] newArr = new T[arr.Length];
			GetRotatedArray(arr, newArr, rotateAmount);
			return newArr;
		}

		public static void GetRotatedArray<T>(this T[] arr, T[] result, int rotateAmount)
		{
			int count = arr.Length;

			if (rotateAmount == 0)
			{
				Array.Copy(arr, result, count);
				return; // tiny optimization
			}

			if (rotateAmount < 0)
				rotateAmount += count;

			if (Math.Abs(rotateAmount) >= count)
				throw new InvalidOperationException();

			// Elements shift toward higher indices: [a,b,c,d] rotated by 1 gives [d,a,b,c], and by
			// -1 (turned into 3 above) gives [b,c,d,a].
			Array.Copy(arr, 0, result, rotateAmount, count - rotateAmount);
			Array.Copy(arr, count - rotateAmount, result, 0, rotateAmount);
		}
    }
}
