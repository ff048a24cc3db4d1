/*
 * Static events for level triggers, difficulty, positional offsets, super kick distance and locker
 * room state. Each is raised through a static method that does nothing when no handler is
 * attached. Only the locker room method also stores its value, in lockerRoomActive, before
 * notifying handlers.
 */
using UnityEngine;

public class LevelEvents : MonoBehaviour
{
	public enum LevelTriggerType
	{
		/// <summary>
		/// Explicit values keep conversions to and from int the same even if the members are
		/// reordered.
		/// </summary>
		Intro = 0,
		Countdown = 1,
		Start = 2,
		Finish = 3,
		TimeUp = 4
	}

	public delegate void LevelTriggerEventHandler(LevelTriggerType type);

	public delegate void DifficultyEventHandler(int difficulty);

	public delegate void OffsetEventHandler(Vector3 offset);

	public delegate void SuperKickEventHandler(float distance);

	public delegate void LockerRoomActiveEvent(bool active);

	/// <summary>
	/// Updated by InvokeLockerRoomActiveEvent, so code can read the current locker room state
	/// without subscribing.
	/// </summary>
	public static bool lockerRoomActive;

	public static event LevelTriggerEventHandler levelTriggerEvent;

	public static event DifficultyEventHandler difficultyEvent;

	public static event OffsetEventHandler offsetEvent;

	public static event SuperKickEventHandler OnSuperKickEvent;

	public static event LockerRoomActiveEvent lockerRoomActiveEvent;

	public static void LevelTriggerEvent(LevelTriggerType type)
	{
		if (levelTriggerEvent != null)
		{
			levelTriggerEvent(type);
		}
	}

	public static void DifficultyEvent(int difficulty)
	{
		if (difficultyEvent != null)
		{
			difficultyEvent(difficulty);
		}
	}

	public static void OffsetEvent(Vector3 offset)
	{
		if (offsetEvent != null)
		{
			offsetEvent(offset);
		}
	}

	public static void SuperKickEvent(float distance)
	{
		if (OnSuperKickEvent != null)
		{
			OnSuperKickEvent(distance);
		}
	}

	public static void InvokeLockerRoomActiveEvent(bool active)
	{
		// Stored before the null check, so the state is kept even when nothing is listening.
		lockerRoomActive = active;
		if (lockerRoomActiveEvent != null)
		{
			lockerRoomActiveEvent(lockerRoomActive);
		}
	}
}
