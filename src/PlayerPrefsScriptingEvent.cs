using System;
using UnityEngine;

/// <summary>
/// A scripting event for reading and writing to PlayerPrefs
/// (store/load simple value types)
/// </summary>
public class PlayerPrefsScriptingEvent : ScriptingEvent
{
    public Action action = Action.Write;
    public Type type = Type.Int;

    /// <summary>
    /// An empty or null key skips the write, but PlayerPrefs.Save still runs.
    /// </summary>
    public string key = string.Empty;
    public int intValue = 0;
    public float floatValue = 0.0f;
    public string stringValue = string.Empty;

    /// <summary>
    /// When the scripting event is triggered, do the work here.
    /// NOTE: You must add 'base.OnTrigger()' at the end every time you override this function!
    /// </summary>
    public override void OnTrigger()
    {
        switch (action)
        {
            case Action.Write:
                if (!string.IsNullOrEmpty(key))
                {
                    switch (type)
                    {
                        case Type.Int:
                            PlayerPrefs.SetInt(key, intValue);
                            break;
                        case Type.Float:
                            PlayerPrefs.SetFloat(key, floatValue);
                            break;
                        case Type.String:
                            PlayerPrefs.SetString(key, stringValue);
                            break;
                        default:
                            break;
                    }
                }

                // Save is called after every Write, even when nothing was set.
                PlayerPrefs.Save();
                break;
            // Read currently does nothing and goes straight on to the base trigger.
            case Action.Read:

                break;
            default:
                break;
        }

        base.OnTrigger();
    }

    /// <summary>
    /// Both enums are stored by number in serialized data, so add new values only at the end.
    /// </summary>
    public enum Action
    {
        Write, Read
    }

    public enum Type
    {
        Int, Float, String
    }
}
