/*
 * Adds nothing to ScriptingEvent; all its behavior comes from the base class.
 */
using UnityEngine;

public class GroupScriptingEvent : ScriptingEvent {
}
