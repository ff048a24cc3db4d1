/*
 * ScriptableObject asset that pairs a background prefab with a string id, which defaults to
 * "background".
 */
using UnityEngine;

public class BackgroundData : ScriptableObject
{
	public GameObject	backgroundPrefab;
	public string bgId = "background";
}
