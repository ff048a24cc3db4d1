/*
 * Static helpers for editor tools that measure scene objects and snap values. Bounds come from a
 * Renderer first, else a BoxCollider, else the union of the children's bounds. The Rect overloads
 * flatten such bounds, positions or RectTransform rects into an x/y rectangle by tracking minimum
 * and maximum corners. The rounding helpers snap each component to the nearest multiple of an
 * increment.
 */
using UnityEngine;

public class MimosaEditorUtils : MonoBehaviour
{
	public delegate void UpdateUVWindow();

	public static event UpdateUVWindow updateUVWindow;

	/// <summary>
	/// Checks only the object itself, not its children, so it can return false where GetBounds
	/// still finds bounds through the children.
	/// </summary>
	public static bool HaveBounds(Transform segment)
	{
		Renderer segmentRenderer = segment.GetComponent<Renderer>();
		if (segmentRenderer != null)
		{
			return true;
		}
		BoxCollider boxCollider = segment.GetComponent<BoxCollider>();
		if (boxCollider != null)
		{
			return true;
		}
		return false;
	}

	public static Bounds GetBounds(Transform[] selections)
	{
		// Starts as a zero-size box at the origin, and the first selection with nonzero x or y
		// size replaces it rather than merging with it, so the origin is not pulled into the
		// result.
		Bounds result = default(Bounds);
		int count = selections.Length;
		Bounds selectionBounds;
		for (int i = 0; i < count; i++)
		{
			selectionBounds = GetBounds(selections[i]);
			if (!isBoundsValid(result) && isBoundsValid(selectionBounds))
			{
				result = selectionBounds;
			}
			// Zero-size bounds are skipped, as an empty child's default bounds sit at the origin.
			else if (selectionBounds.size != Vector3.zero)
			{
				result.Encapsulate(selectionBounds);
			}
		}
		return result;
	}

	/// <summary>
	/// Bounds count as valid when the x or y size is nonzero, and the z size is not checked.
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

	public static Bounds GetBounds(Transform selection)
	{
		Renderer selectionRenderer = selection.GetComponent<Renderer>();
		Bounds result = default(Bounds);
		bool found = false;
		if (selectionRenderer != null)
		{
			result = selectionRenderer.bounds;
			found = true;
		}
		else
		{
			BoxCollider boxCollider = selection.GetComponent<BoxCollider>();
			if (boxCollider != null)
			{
				result = boxCollider.bounds;
				found = true;
			}
		}
		// An object with neither component and no children returns the default zero-size bounds at
		// the origin.
		if (!found && selection.childCount > 0)
		{
			return GetBounds(GetChildren(selection));
		}
		return result;
	}

	public static Rect GetRect(Vector3[] positions)
	{
		Rect result = default(Rect);
		Vector2 min = Vector2.zero;
		Vector2 max = Vector2.zero;
		int count = positions.Length;
		for (int i = 0; i < count; i++)
		{
			Vector3 position = positions[i];
			// The i == 0 tests seed min and max from the first point, so the zero start values
			// never count. For (1, 2) and (3, -1) the result is x 1, y -1, width 2, height 3, and
			// an empty array gives a zero rect at the origin.
			if (position.x < min.x || i == 0)
			{
				min.x = position.x;
			}
			if (position.y < min.y || i == 0)
			{
				min.y = position.y;
			}
			if (position.x > max.x || i == 0)
			{
				max.x = position.x;
			}
			if (position.y > max.y || i == 0)
			{
				max.y = position.y;
			}
		}
		result.x = min.x;
		result.y = min.y;
		result.width = max.x - min.x;
		result.height = max.y - min.y;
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
		Vector2 min = Vector2.zero;
		Vector2 max = Vector2.zero;
		int count = objects.Length;
		Vector2 localPosition;
		for (int i = 0; i < count; i++)
		{
			Rect rect = objects[i].rect;
			localPosition = objects[i].transform.localPosition;
			Debug.Log(rect);
			// Each rect's corners are offset by its object's local position before being compared.
			if (localPosition.x + rect.min.x < min.x || i == 0)
			{
				min.x = localPosition.x + rect.min.x;
			}
			if (localPosition.y + rect.min.y < min.y || i == 0)
			{
				min.y = localPosition.y + rect.min.y;
			}
			if (localPosition.x + rect.max.x > max.x || i == 0)
			{
				max.x = localPosition.x + rect.max.x;
			}
			if (localPosition.y + rect.max.y > max.y || i == 0)
			{
				max.y = localPosition.y + rect.max.y;
			}
		}
		result.x = min.x;
		result.y = min.y;
		result.width = max.x - min.x;
		result.height = max.y - min.y;
		Debug.Log("Bounds: " + result);
		return result;
	}

	public static Rect GetRect(Transform[] segments)
	{
		Rect result = default(Rect);
		Vector2 min = Vector2.zero;
		Vector2 max = Vector2.zero;
		int count = segments.Length;
		for (int i = 0; i < count; i++)
		{
			Transform transform = segments[i];
			SegmentPieceBase segmentPiece = transform.GetComponent<SegmentPieceBase>();
			Bounds bounds;
			// A SegmentPieceBase on the object supplies its own bounds in place of the Renderer
			// and collider lookup.
			if (segmentPiece == null)
			{
				bounds = GetBounds(transform);
			}
			else
			{
				bounds = segmentPiece.GetBounds();
			}
			if (bounds.min.x < min.x || i == 0)
			{
				min.x = bounds.min.x;
			}
			if (bounds.min.y < min.y || i == 0)
			{
				min.y = bounds.min.y;
			}
			if (bounds.max.x > max.x || i == 0)
			{
				max.x = bounds.max.x;
			}
			if (bounds.max.y > max.y || i == 0)
			{
				max.y = bounds.max.y;
			}
		}
		result.x = min.x;
		result.y = min.y;
		result.width = max.x - min.x;
		result.height = max.y - min.y;
		return result;
	}

	public static Transform[] GetChildren(Transform parent)
	{
		Transform[] children = new Transform[parent.childCount];
		int index = 0;
		foreach (Transform item in parent)
		{
			children[index] = item;
			index++;
		}
		return children;
	}

	/// <summary>
	/// Returns the parent of the first selection that has one, or null when none do or the array is
	/// empty.
	/// </summary>
	public static Transform GetParent(Transform[] selections)
	{
		int count = selections.Length;
		for (int i = 0; i < count; i++)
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
		// The Vector2 input widens to a Vector3 with a z of zero, only x and y are rounded, and
		// the value narrows back to a Vector2 on return.
		Vector3 result = targetValue;
		result.x = RoundToIncrement(targetValue.x, increment);
		result.y = RoundToIncrement(targetValue.y, increment);
		return result;
	}

	public static float RoundToIncrement(float targetValue, float increment)
	{
		// Adding 0.5 before the floor rounds to the nearest multiple, with halves going up. For
		// example, 7.3 with increment 0.5 gives floor(15.1) * 0.5 = 7.5, and -1.25 gives -1. An
		// increment of zero yields NaN, which falls back to the unrounded value.
		float rounded = Mathf.Floor(targetValue / increment + 0.5f) * increment;
		if (float.IsNaN(rounded))
		{
			rounded = targetValue;
			Debug.LogWarning("Rounded value is NaN");
		}
		return rounded;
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
