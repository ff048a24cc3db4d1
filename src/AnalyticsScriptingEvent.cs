/*
 * Builds an optional key/value payload from the inspector entries each time it fires, then sends
 * it either as a named custom event or as a tutorial step tagged with the current level id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;

public class AnalyticsScriptingEvent : ScriptingEvent
{
	public enum Type { CustomEvent, TutorialStep }

	[Header("Analytics event")]
	public Type type = Type.CustomEvent;
	public string eventName = null;
	public int tutorialStep = 0;
	public AnalyticsData[] customData = null;

	/// <summary>
	/// Rebuilt only when customData has entries; otherwise it keeps the previous trigger's payload,
	/// or null before any.
	/// </summary>
	private Dictionary<string, object> payload = null;

	public override void OnTrigger()
	{
		base.OnTrigger();

		if (customData != null && customData.Length > 0)
		{
			payload = new Dictionary<string, object>();
			for (int i = 0; i < customData.Length; i++)
			{
				AnalyticsData d = customData[i];
				// With duplicate keys the first entry wins, and later ones are logged and dropped.
				if (!payload.ContainsKey(d.key))
				{
					object val = null;
					// Takes the first usable field in the order string, int, float; e.g. an empty
					// string, int 0 and float 1.5 give 1.5, and all empty gives null.
					if (!string.IsNullOrEmpty(d.stringValue))
						val = d.stringValue;
					else if (d.intValue != 0)
						val = d.intValue;
					else if (d.floatValue != 0f)
						val = d.floatValue;

					payload.Add(d.key, val);
				}
				else
				{
					Debug.LogWarning("Can't log analytics data with key: " + d.key + ": key already exists");
				}
			}
		}

		switch (type)
		{
			case Type.CustomEvent:
				AnalyticsManager.TrackEvent(eventName, payload);
			break;
			case Type.TutorialStep:
				AnalyticsManager.TutorialStep(tutorialStep, LevelManager.CurrentLevelId, payload);
			break;
		}
	}

	[Serializable]
	public class AnalyticsData
	{
		public string key = null;
		[Header("Data, will only pick the first entry that is non-empty and non-zero")]
		public string stringValue = null;
		public int intValue = 0;
		public float floatValue = 0f;
	}
}
