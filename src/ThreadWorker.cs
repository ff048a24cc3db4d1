using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Runs delegates queued from other threads on the main thread. Only the first instance to wake is
/// stored in instance, and Add is reached through it.
/// </summary>
public class ThreadWorker : MonoBehaviour
{
	public static ThreadWorker instance = null;
	private Queue<Action> actionQueue = new Queue<Action>();

	void Awake()
	{
		// Check if we are the first instance of the GameObject, if so store a
		// reference to ourselves.
		if(!instance)
		{
			instance = this;
		}
	}

	void Update()
	{
		// Execute any Action delegates which were added from another
		// Thread
		lock(actionQueue)
		{
			while(actionQueue.Count > 0)
			{
				// Each item starts a coroutine, which calls the action straight away, up to its
				// first yield. The action therefore runs while the lock is held. Any Add it makes
				// on this thread re-enters the lock and is drained in this same loop. Other
				// threads block in Add until the loop ends.
				actionQueue.Dequeue().Invoke();
			}
		}
	}

	/// <summary>
	/// Adds a simple Action to the queue.
	/// </summary>
	/// <param name="action">
	/// An Action delegate to be dispatched next frame.
	/// </param>
	public void Add(Action action)
	{
		// Lock the collection and schedule the delegate
		// to be executed on the main Unity thread.
		lock(actionQueue)
		{
			// StartCoroutine is a Unity call, so it is wrapped and deferred to Update rather than
			// run on the calling thread.
			actionQueue.Enqueue(() => StartCoroutine(ActionWrapper(action)));
		}
	}

	/// <summary>
	/// Adds an Action delegate which has two parameters to the queue.
	/// </summary>
	/// <param name="action">
	/// An Action delegate to be dispatched next frame.
	/// </param>
	public void Add(Action<object, int> action, object p1, int p2)
	{
		// Lock the collection and schedule the delegate
		// to be executed on the main Unity thread.
		lock(actionQueue)
		{
			actionQueue.Enqueue(() => StartCoroutine(ActionWrapper(action, p1, p2)));
		}
	}

	/// <summary>
	/// Adds an Action delegate which has three parameters to the queue.
	/// </summary>
	/// <param name="action">
	/// An Action delegate to be dispatched next frame.
	/// </param>
	public void Add(Action<object, string, int> action, object p1, string p2, int p3)
	{
		// Lock the collection and schedule the delegate
		// to be executed on the main Unity thread.
		lock(actionQueue)
		{
			actionQueue.Enqueue(() => StartCoroutine(ActionWrapper(action, p1, p2, p3)));
		}
	}

	/// <summary>
	/// Coroutine to encapsulate action delegates with two parameters.
	/// </summary>
	/// <returns>
	/// Iterator.
	/// </returns>
	/// <param name="action">
	/// The Action delegate to be called.
	/// </param>
	IEnumerator ActionWrapper(Action<object, int> action, object p1, int p2)
	{
		action(p1, p2);

		// This yield only ends the coroutine; the action has already run.
		yield return null;
	}

	/// <summary>
	/// Coroutine to encapsulate action delegates with three parameters.
	/// </summary>
	/// <returns>
	/// Iterator.
	/// </returns>
	/// <param name="action">
	/// The Action delegate to be called.
	/// </param>
	IEnumerator ActionWrapper(Action<object, string, int> action, object p1, string p2, int p3)
	{
		action(p1, p2, p3);

		yield return null;
	}

	/// <summary>
	/// Coroutine to encapsulate an action delegate that has no parameters.
	/// </summary>
	/// <returns>
	/// Iterator.
	/// </returns>
	/// <param name="action">
	/// The Action to be called.
	/// </param>
	IEnumerator ActionWrapper(Action action)
	{
		action();
		yield return null;
	}
}
