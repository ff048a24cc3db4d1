/*
 * Static hub for game-wide events. Each nested delegate type pairs with a static event and a
 * static method of the same name that raises it. That method does nothing when no handler is
 * attached, so callers never check for subscribers themselves. Code subscribes to the lowercase
 * events and raises them through the methods, with no instance of this MonoBehaviour needed. Only
 * the level event also records what was last raised.
 */
using System;
using Backend;
using UnityEngine;

public class GameEvents : MonoBehaviour
{
	public enum LevelLoadStatus
	{
		/// <summary>
		/// Marked obsolete so the compiler warns wherever it is still used, pointing callers to the
		/// loading pipe events instead.
		/// </summary>
		[Obsolete("Use LoadingPipeEvent instead")]
		PrepareLoading,
		Loading,
		Loaded,
		Aborted,
		Unload,
		Unloaded,
		Reloading,
		Ready
	}

	public enum EndOfRaceStatus
	{
		Entering,
		Entered,
		Exiting,
		Exited
	}

	public enum LoadingPipeStatus
	{
		Entering,
		Entered,
		PrepareExit,
		Exiting,
		Exited
	}

	public enum LevelEventType
	{
		[Obsolete("Use LoadingPipeEvent instead")]
		LoadingPipe,
		Activated,
		Intro,
		Countdown,
		Start,
		Restart,
		Checkpoint,
		Continue,
		Complete,
		Unload
	}

	public delegate void LevelLoadEventHandler(string levelId, LevelLoadStatus status);

	public delegate void LoadingPipeEventHandler(LoadingPipeStatus status);

	public delegate void EndOfRaceEventHandler(EndOfRaceStatus status);

	public delegate void LevelEventHandler(LevelEventType type);

	public delegate void ConnectionEventHandler(ConnectionStatusType status);

	public delegate void GameStateEventHandler(GameManager.State state);

	public delegate void ShowResultScreenRoomEventHandler(int playerPosition);

	/// <summary>
	/// LevelEvent sets this before calling any handler, so a handler reading it sees the type being
	/// raised. It keeps that value until the next LevelEvent call.
	/// </summary>
	public static LevelEventType currLevelEvent;

	public static event LevelLoadEventHandler levelLoadEvent;

	public static event LoadingPipeEventHandler loadingPipeEvent;

	public static event EndOfRaceEventHandler endOfRaceEvent;

	public static event LevelEventHandler levelEvent;

	public static event ConnectionEventHandler connectionEvent;

	public static event GameStateEventHandler gameStateEvent;

	public static event ShowResultScreenRoomEventHandler showResultScreenRoomEvent;

	public static void LevelLoadEvent(string levelId, LevelLoadStatus status)
	{
		// A null event means no handler is attached, and invoking it then would throw a
		// NullReferenceException.
		if (levelLoadEvent != null)
		{
			levelLoadEvent(levelId, status);
		}
	}

	public static void LoadingPipeEvent(LoadingPipeStatus status)
	{
		if (loadingPipeEvent != null)
		{
			loadingPipeEvent(status);
		}
	}

	public static void EndOfRaceEvent(EndOfRaceStatus status)
	{
		if (endOfRaceEvent != null)
		{
			endOfRaceEvent(status);
		}
	}

	public static void LevelEvent(LevelEventType type)
	{
		// Stored before the null check, so the current level event is recorded even when nothing
		// is listening.
		currLevelEvent = type;
		if (levelEvent != null)
		{
			levelEvent(type);
		}
	}

	public static void ConnectionEvent(ConnectionStatusType status)
	{
		if (connectionEvent != null)
		{
			connectionEvent(status);
		}
	}

	public static void GameStateEvent(GameManager.State state)
	{
		if (gameStateEvent != null)
		{
			gameStateEvent(state);
		}
	}

	public static void ShowResultScreenRoomEvent(int playerPosition)
	{
		if (showResultScreenRoomEvent != null)
		{
			showResultScreenRoomEvent(playerPosition);
		}
	}
}
