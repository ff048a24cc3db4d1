/*
 * Serializable data for one field segment: value, width, height, UV offset.
 */
using UnityEngine;

[System.Serializable]
public class EventFieldSegment {

	public float value;
	public float width = 1f;
	public float height = 1f;
	public Vector2 UVOffset = Vector2.zero;

}
