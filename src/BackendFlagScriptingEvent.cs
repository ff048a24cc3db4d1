/*
 * In Write mode with a non-empty key, stores the boolean as a named flag on the current user's
 * tutorial model, then runs the base trigger.
 */
using System;
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;

public class BackendFlagScriptingEvent : ScriptingEvent
{
	public enum Action { Write, Read }

	public Action action = Action.Write;
	public string key = string.Empty;
	public bool value = false;

	public override void OnTrigger()
	{
		switch (action)
		{
			case Action.Write:
				if (!string.IsNullOrEmpty(key))
					Backend.Services.UserService.User.tutorialModel.SetFlag(key, value);
				break;

			case Action.Read:
				break;
		}

		base.OnTrigger();
	}
}
