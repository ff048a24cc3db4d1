/*
 * Static events for turning input on or off and for undo, each raised by a method that skips the
 * call when nothing is subscribed.
 */
using UnityEngine;

public class InputEvents : MonoBehaviour
{
	public delegate void InputEnabledEventHandler(bool enabled);

	public delegate void UndoEventHandler();

	public static event InputEnabledEventHandler inputEnabledEvent;

	public static event UndoEventHandler undoEvent;

	/// <summary>
	/// Called with no argument, this raises the event with true.
	/// </summary>
	public static void InputEnabledEvent(bool enabled = true)
	{
		if (inputEnabledEvent != null)
		{
			inputEnabledEvent(enabled);
		}
	}

	public static void UndoEvent()
	{
		if (undoEvent != null)
		{
			undoEvent();
		}
	}
}
