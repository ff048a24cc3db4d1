using UnityEngine;

public class MimosaEditorUtils : MonoBehaviour
{
	public delegate void UpdateUVWindow();

	public static event UpdateUVWindow updateUVWindow;

	public static bool HaveBounds(Transform segment)
	{
		Renderer component = segment.GetComponent<Renderer>();
		if (component != null)
		{
			return true;
		}
		BoxCollider component2 = segment.GetComponent<BoxCollider>();
		if (component2 != null)
		{
			return true;
		}
		return false;
	}

	public static Bounds GetBounds(Transform[] selections)
	{
		Bounds result = default(Bounds);
		int num = selections.Length;
		Bounds result2;
		for (int i = 0; i < num; i++)
		{
			result2 = GetBounds(selections[i]);
			// Default bounds sit at the origin, so the first bounds with non-zero x or y size
			// replace it instead of being merged, which would stretch the result to include the
			// origin.
			if (!isBoundsValid(result) && isBoundsValid(result2))
			{
				result = result2;
			}
			// Zero-size bounds are skipped, as an empty child's default bounds sit at the origin.
			else if (result2.size != Vector3.zero)
			{
				result.Encapsulate(result2);
			}
		}
		return result;
	}

	/// <summary>
	/// Only x and y are checked: a bounds with size only in z counts as invalid.
	/// </summary>
	private static bool isBoundsValid(Bounds bounds)
	{
		Vector3 size = bounds.size;
		if (size.x != 0f)
		{
			return true;
		}
		if (bounds.size.y != 0f)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// A Renderer takes precedence over a BoxCollider; with neither, children are merged
	/// recursively, and a leaf with neither returns zero bounds at the origin.
	/// </summary>
	public static Bounds GetBounds(Transform selection)
	{
		Renderer component = selection.GetComponent<Renderer>();
		Bounds result = default(Bounds);
		bool flag = false;
		if (component != null)
		{
			result = component.bounds;
			flag = true;
		}
		else
		{
			BoxCollider component2 = selection.GetComponent<BoxCollider>();
			if (component2 != null)
			{
				result = component2.bounds;
				flag = true;
			}
		}
		if (!flag && selection.childCount > 0)
		{
			return GetBounds(GetChildren(selection));
		}
		return result;
	}

	public static Rect GetRect(Vector3[] positions)
	{
		Rect result = default(Rect);
		Vector2 zero = Vector2.zero;
		Vector2 zero2 = Vector2.zero;
		int num = positions.Length;
		for (int i = 0; i < num; i++)
		{
			Vector3 vector = positions[i];
			// The i == 0 test seeds min and max from the first element, so the Vector2.zero start
			// never takes part; an empty array gives a zero Rect.
			if (vector.x < zero.x || i == 0)
			{
				zero.x = vector.x;
			}
			if (vector.y < zero.y || i == 0)
			{
				zero.y = vector.y;
			}
			if (vector.x > zero2.x || i == 0)
			{
				zero2.x = vector.x;
			}
			if (vector.y > zero2.y || i == 0)
			{
				zero2.y = vector.y;
			}
		}
		result.x = zero.x;
		result.y = zero.y;
		result.width = zero2.x - zero.x;
		result.height = zero2.y - zero.y;
		return result;
	}

	public static Rect GetRect(Transform segment)
	{
		Rect result = default(Rect);
		Bounds bounds = GetBounds(segment);
		result.x = bounds.min.x;
		result.y = bounds.min.y;
		result.width = bounds.size.x;
		result.height = bounds.size.y;
		return result;
	}

	public static Rect GetRect(RectTransform[] objects)
	{
		Rect result = default(Rect);
		Vector2 zero = Vector2.zero;
		Vector2 zero2 = Vector2.zero;
		int num = objects.Length;
		Vector2 vector3;
		for (int i = 0; i < num; i++)
		{
			// The rect is in local space, so its offset is added to localPosition; rotation and
			// scale are ignored.
			Rect rect = objects[i].rect;
			vector3 = objects[i].transform.localPosition;
			Debug.Log(rect);
			if (vector3.x + rect.min.x < zero.x || i == 0)
			{
				zero.x = vector3.x + rect.min.x;
			}
			if (vector3.y + rect.min.y < zero.y || i == 0)
			{
				zero.y = vector3.y + rect.min.y;
			}
			if (vector3.x + rect.max.x > zero2.x || i == 0)
			{
				zero2.x = vector3.x + rect.max.x;
			}
			if (vector3.y + rect.max.y > zero2.y || i == 0)
			{
				zero2.y = vector3.y + rect.max.y;
			}
		}
		result.x = zero.x;
		result.y = zero.y;
		result.width = zero2.x - zero.x;
		result.height = zero2.y - zero.y;
		Debug.Log("Bounds: " + result);
		return result;
	}

	public static Rect GetRect(Transform[] segments)
	{
		Rect result = default(Rect);
		Vector2 zero = Vector2.zero;
		Vector2 zero2 = Vector2.zero;
		int num = segments.Length;
		for (int i = 0; i < num; i++)
		{
			Transform transform = segments[i];
			// SegmentPieceBase supplies its own bounds in place of the Renderer or collider
			// search.
			SegmentPieceBase component = transform.GetComponent<SegmentPieceBase>();
			Bounds bounds;
			if (component == null)
			{
				bounds = GetBounds(transform);
			}
			else
			{
				bounds = component.GetBounds();
			}
			if (bounds.min.x < zero.x || i == 0)
			{
				zero.x = bounds.min.x;
			}
			if (bounds.min.y < zero.y || i == 0)
			{
				zero.y = bounds.min.y;
			}
			if (bounds.max.x > zero2.x || i == 0)
			{
				zero2.x = bounds.max.x;
			}
			if (bounds.max.y > zero2.y || i == 0)
			{
				zero2.y = bounds.max.y;
			}
		}
		result.x = zero.x;
		result.y = zero.y;
		result.width = zero2.x - zero.x;
		result.height = zero2.y - zero.y;
		return result;
	}

	public static Transform[] GetChildren(Transform parent)
	{
		Transform[] array = new Transform[parent.childCount];
		int num = 0;
		foreach (Transform item in parent)
		{
			array[num] = item;
			num++;
		}
		return array;
	}

	/// <summary>
	/// Returns the parent of the first selection that has one; root objects are skipped, and null
	/// means all are roots.
	/// </summary>
	public static Transform GetParent(Transform[] selections)
	{
		int num = selections.Length;
		for (int i = 0; i < num; i++)
		{
			if (!(selections[i].parent == null))
			{
				return selections[i].parent;
			}
		}
		return null;
	}

	public static Vector3 RoundToIncrement(Vector3 targetValue, float increment)
	{
		Vector3 result = targetValue;
		result.x = RoundToIncrement(targetValue.x, increment);
		result.y = RoundToIncrement(targetValue.y, increment);
		result.z = RoundToIncrement(targetValue.z, increment);
		return result;
	}

	public static Vector2 RoundToIncrement(Vector2 targetValue, float increment)
	{
		// Built as a Vector3 and converted back, dropping z.
		Vector3 result = targetValue;
		result.x = RoundToIncrement(targetValue.x, increment);
		result.y = RoundToIncrement(targetValue.y, increment);
		return result;
	}

	public static float RoundToIncrement(float targetValue, float increment)
	{
		// Adding 0.5 before Floor rounds halves upward: 2.5 with increment 1 gives 3, and -2.5
		// gives -2. An increment of 0 with a target of 0 gives NaN, so the input is returned
		// instead.
		float num = Mathf.Floor(targetValue / increment + 0.5f) * increment;
		if (float.IsNaN(num))
		{
			num = targetValue;
			Debug.LogWarning("Rounded value is NaN");
		}
		return num;
	}

	public static Vector3 MultiplyVectors(Vector3 vector1, Vector3 vector2)
	{
		Vector3 result = vector1;
		result.x = result.x * vector2.x;
		result.y = result.y * vector2.y;
		result.z = result.z * vector2.z;
		return result;
	}
}
