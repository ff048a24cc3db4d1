// Engine stand-in: UnityEngine.ScriptableObject, data assets; Awake and OnEnable are sent on creation.
using System;
using UnityEngine.Host;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = string.Empty;
            // As with a new component, the serializer gives its fields their defaults (empty arrays and lists).
            SceneFill.ApplyDefaults(so);
            Messages.Call(so, "Awake");
            Messages.Call(so, "OnEnable");
            return so;
        }
    }
}
