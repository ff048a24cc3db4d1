using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif

/// <summary>
/// Manages a constantly running simulation which counts the frames of the fixed
/// update loop. The simulation provides a standardized physics timeline which is
/// useful for obtaining consistent and repeatable behaviour.
/// 
/// The simulation frame starts at 0 and is incremented with each FixedUpdate()
/// while the simulation is running.
/// In addition to this the Simulation can be toggled into Running, Paused or Stopped
/// states.
/// The simulationTimer mimics the actual time when running but is pausable.
/// </summary>
public class SimulationManager : MonoBehaviour
{
	// GameObject singleton because many MonoBehaviour objects need to access it.
	private static SimulationManager instance = null;

	public enum State { Stopped, Paused, Running }
	public static State simulationState = State.Stopped;

	private int newTimeIndex = 0;
	private int OldTimeIndex { get { return (newTimeIndex == 0 ? 1 : 0); } }
	private static int simFrame = 0;
	/// <summary>
	/// The simulation frame which is running.
	/// </summary>
	public static int SimulationFrame { get { return simFrame; } }

	private static long simulationTimer = 0;
	/// <summary>
	/// The running simulation time in milliseconds.
	/// </summary>
	public static long SimulationTime { get { return simulationTimer; } }
	private static long simulationTimerOffset = 0;

	/// <summary>
	/// This is being left as not readonly so that it is easy for a developer to
	/// change it in the debugger to a lower value if very low framerates are
	/// expected.
	/// </summary>
	public float updatesPerSecond = 60.0f;

	private float[] lastFixedUpdateTimes = new float[2] {0, 0};
	private static float interpolationFactor = 1.0f;
	/// <summary>
	/// For use in an Update() event to allow interpolation to occur based on the
	/// time passed between the Update() call and the most recent FixedUpdate() call.
	/// This is useful if there is local interpolation which is occuring, it allows
	/// Arcade Physics to be factored into the interpolation.
	/// </summary>
	public static float InterpolationFactor { get { return interpolationFactor; } }

	public bool showDebugInfo = false;

	/// <summary>
	/// MonoBehaviour Awake callback.
	/// </summary>
	void Awake()
	{
		// Check if we are the first instance of the GameObject, if so store a
		// reference to ourselves.
		if (!instance)
		{
			instance = this;
		}
		Time.fixedDeltaTime = 1.0f / updatesPerSecond;
	}

	/// <summary>
	/// Enables the simulation, making the Update event run continually.
	/// </summary>
	public static void Start()
	{
		if(instance)
		{
			instance.StartSimulation();
		}
	}

	/// <summary>
	/// Pauses the simulation, preventing the Update event from running.
	/// </summary>
	public static void Pause()
	{
		if(instance)
		{
			instance.PauseSimulation();
		}
	}

	/// <summary>
	/// Stops and resets the simulation, setting the simulation frame to 0.
	/// </summary>
	public static void Reset()
	{
		if(instance)
		{
			instance.ResetSimulation();
		}
	}

	void StartSimulation()
	{
		// Start the simulation
		SetState(State.Running);
	}

	void PauseSimulation()
	{
		if(simulationState != State.Running) { return; }

		// Pause the simulation
		SetState(State.Paused);
	}

	void ResetSimulation()
	{
		Debug.Log("SimulationManager.ResetSimulation()");
		SetState(State.Stopped);

		simFrame = 0;
		simulationTimer = 0;
		simulationTimerOffset = 0;
	}

	void SetState(State state)
	{
		if(state == simulationState) { return; }

		simulationState = state;

		if(Defines.DebugMode && showDebugInfo)
		{
			DebugDraw.Log("SimulationManager: " + simulationState.ToString(), "SimulationManagerState");
		}
	}

	void OnEnable()
	{
		GameEvents.gameStateEvent += OnGameStateEvent;
		GameEvents.levelEvent += OnLevelEvent;
	}

	void OnDisable()
	{
		GameEvents.gameStateEvent -= OnGameStateEvent;
		GameEvents.levelEvent -= OnLevelEvent;
	}

	void OnGameStateEvent(GameManager.State state)
	{
		switch (state)
		{
			case GameManager.State.Playing:
				Start();
				break;
			case GameManager.State.Suspended:
			case GameManager.State.Paused:
			case GameManager.State.EndOfRound:
				Pause();
				break;
		}
	}

	void OnLevelEvent(GameEvents.LevelEventType type)
	{
		switch (type)
		{
			case GameEvents.LevelEventType.Start:

				// This is not the correct way to work out the time that has
				// transpired because there could have been frame drops or the
				// simulation may have been paused. By resetting the timer when
				// the level starts though we get a fairly good idea but keep in
				// mind that it might be a frame + or - when converting it to
				// actual duration.
				simulationTimerOffset += SimulationTime;
				break;
		}
	}

	void Update()
	{
		if(simulationState == State.Running)
		{
			float now = lastFixedUpdateTimes[newTimeIndex];
			float prev = lastFixedUpdateTimes[OldTimeIndex];

			if(now != prev)
			{
				interpolationFactor = (Time.time - now) / (now - prev);
			}
			else
			{
				interpolationFactor = 1.0f;
			}

			if(Defines.DebugMode && showDebugInfo)
			{
				DebugDraw.Log("SimulationManager interpolated delta: " + interpolationFactor, "SimulationManagerDelta");
			}
		}
	}

	void FixedUpdate()
	{
		if(simulationState == State.Running)
		{
			newTimeIndex = OldTimeIndex;

			lastFixedUpdateTimes[newTimeIndex] = Time.fixedTime;

			simFrame++;
			simulationTimer = ((long)((float)(SimulationFrame) / updatesPerSecond * 1000.0f)) - simulationTimerOffset;

			if(Defines.DebugMode && showDebugInfo)
			{
				DebugDraw.Log("Simulation frame: " + simFrame + " update interval: " + Time.fixedDeltaTime, "SimulationManagerFrame");
				DebugDraw.Log("Simulation Timer: " + SimulationTime + "ms", "SimulationManagerTime");
			}
		}
	}
}
