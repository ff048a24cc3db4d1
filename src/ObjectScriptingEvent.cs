using System;
using UnityEngine;

/// <summary>
/// A scripting event for hiding and showing things
/// </summary>
public class ObjectScriptingEvent : ScriptingEvent
{
    public ObjectScriptingItem[] objects;

    /// <summary>
    /// When the scripting event is triggered, do the work here.
    /// NOTE: You must add 'base.OnTrigger()' at the end every time you override this function!
    /// </summary>
    public override void OnTrigger()
    {
        // With no targets it returns before base.OnTrigger, so no sound plays, End is never
        // requested and chain events do not fire.
        if (objects == null || objects.Length == 0)
        {
            Debug.LogWarning("ObjectScriptingEvent " + name + " has no target");
            return;
        }

        foreach (ObjectScriptingItem item in objects)
        {
            // Each item's object is set active or inactive from its visible flag; a null transform
            // in the list is not skipped.
            item.transform.gameObject.SetActive(item.visible);
        }

        base.OnTrigger();
    }

    [Serializable]
    public class ObjectScriptingItem
    {
        public Transform transform;
        public bool visible = true;
    }
}
