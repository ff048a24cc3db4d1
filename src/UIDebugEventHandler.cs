/*
 * Serializable UnityEvent subclasses with fixed argument types, so inspector-assigned events can
 * pass a bool, float, int, generic or no argument.
 */
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Handle UI events
/// </summary>
[System.Serializable] public class UIDebugEvent<T> : UnityEvent<T>{}
[System.Serializable] public class UIBoolEvent : UnityEvent<bool>{}
[System.Serializable] public class UIFloatEvent : UnityEvent<float>{}
[System.Serializable] public class UIIntEvent : UnityEvent<int>{}
[System.Serializable] public class UIButtonEvent : UnityEvent{}
