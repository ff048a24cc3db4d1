using System;
using System.Threading;

/// <summary>
/// Base for background work. Derived classes override Work and end it with WorkComplete, which
/// queues OnThreadComplete for the main thread.
/// </summary>
public class WorkerThread
{
	public Action<object, string, int> OnItemComplete = null;
	public Action OnThreadComplete = null;

	public bool pauseThread = true;
	private Thread thread = null;
	private AutoResetEvent threadEvent = null;

	public virtual void Start()
	{
		pauseThread = false;

		thread = new Thread(Work);
		// Created signalled, so the first WaitOne in Pause returns at once and the auto-reset
		// clears the signal.
		threadEvent = new AutoResetEvent(true);

		thread.Start();
	}

	public virtual void Pause()
	{
		threadEvent.WaitOne();
		pauseThread = true;
	}

	public virtual void Reset()
	{
		pauseThread = true;

		threadEvent.Reset();
		threadEvent = null;
	}

	public virtual void Kill()
	{
		if(thread != null)
		{
			// .NET has no Thread.Abort; the worker ends by itself once its work is done, so Kill waits for that.
			thread.Join();
		}
	}

	public ThreadState GetState()
	{
		// Only valid after Start, which creates the thread.
		return thread.ThreadState;
	}

	/// <summary>
	/// Work will perform the desired work on the thread.
	/// Override it in a derived class; by default it completes immediately.
	/// </summary>
	public virtual void Work()
	{
		WorkComplete();
	}

	/// <summary>
	/// Use this to finish the Thread's work. Schedules OnThreadComplete on the
	/// main thread and then pauses the thread.
	/// </summary>
	protected void WorkComplete()
	{
		// Notify the ThreadWorker of the completion
		ThreadWorker.instance.Add(OnThreadComplete);
		Pause();
	}
}
