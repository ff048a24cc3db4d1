// Engine stand-in: finds and calls script messages (Awake, Start, Update ...) by name, as the engine does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Host
{
    internal static class Messages
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>The most derived method of that name, private ones of base classes included.</summary>
        internal static MethodInfo Find(Type type, string name)
        {
            lock (cache)
            {
                if (cache.TryGetValue((type, name), out MethodInfo found))
                {
                    return found;
                }
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(Flags))
                    {
                        if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1)
                        {
                            if (found == null || m.GetParameters().Length == 0)
                            {
                                found = m;
                            }
                        }
                    }
                    if (found != null)
                    {
                        break;
                    }
                }
                cache[(type, name)] = found;
                return found;
            }
        }

        internal static bool Has(object target, string name)
        {
            return Find(target.GetType(), name) != null;
        }

        /// <summary>Calls the message; an exception is logged, as the engine logs it, and does not stop the frame.</summary>
        internal static object Call(object target, string name, object argument = null)
        {
            MethodInfo m = Find(target.GetType(), name);
            if (m == null)
            {
                return null;
            }
            try
            {
                object[] args = m.GetParameters().Length == 0 ? null : new[] { argument };
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, target as Object);
            }
            catch (Exception e)
            {
                Debug.LogException(e, target as Object);
            }
            return null;
        }

        internal static IEnumerator CallForEnumerator(MonoBehaviour target, string name, object argument)
        {
            return Call(target, name, argument) as IEnumerator;
        }

        /// <summary>Start may be a coroutine.</summary>
        internal static void CallStart(MonoBehaviour target)
        {
            if (Call(target, "Start") is IEnumerator routine)
            {
                target.StartCoroutine(routine);
            }
        }
    }
}
