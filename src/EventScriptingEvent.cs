/*
 * Switches the isEnabled flag of each listed scripting event on or off, then runs the base
 * trigger.
 */
using System;
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;

public class EventScriptingEvent : ScriptingEvent
{
	public enum Enabled { Enable, Disable }

	[Serializable]
	public class EventScriptingItem
	{
		public ScriptingEvent scriptingEvent = null;
		public Enabled isEnabled = Enabled.Enable;
	}

	public EventScriptingItem[] scriptingEvents = null;

	public override void OnTrigger()
	{
		// With no entries it only logs a warning and returns, so base.OnTrigger does not run.
		if (scriptingEvents == null || scriptingEvents.Length == 0)
		{
			Debug.LogWarning("EventScriptingEvent " + name + " has no target");
			return;
		}

		// Entries are applied in array order, so if one event is listed twice the last entry
		// decides its flag.
		for (int i = 0; i < scriptingEvents.Length; i++)
		{
			switch (scriptingEvents[i].isEnabled)
			{
				case Enabled.Enable:
					Debug.Log("EventScriptingEvent enable: " + scriptingEvents[i].scriptingEvent.name);
					scriptingEvents[i].scriptingEvent.isEnabled = true;
					break;

				case Enabled.Disable:
					Debug.Log("EventScriptingEvent disable: " + scriptingEvents[i].scriptingEvent.name);
					scriptingEvents[i].scriptingEvent.isEnabled = false;
					break;
			}
		}

		base.OnTrigger();
	}
}
