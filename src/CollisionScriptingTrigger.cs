/*
 * Adds no members to ScriptingTrigger, so it behaves exactly like the base trigger.
 */
using UnityEngine;

public class CollisionScriptingTrigger : ScriptingTrigger
{
    
}
