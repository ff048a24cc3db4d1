/*
 * Static entry points forward to one registered instance. Start begins the end-of-race flow,
 * either at once or after a delay, unless ad hoc mode is on: it raises Entering, switches the game
 * state, unloads the level, shows the result room, ends the race and raises Entered. End raises
 * Exiting, silences the primary music channel, hides the result room, unloads ghosts and raises
 * Exited.
 */
using UnityEngine;
using DG.Tweening;
using static Backend.Services;

public class EndOfRaceSequence : MonoBehaviour
{
    private static EndOfRaceSequence instance;

    public ResultScreenRoom resultScreenRoom;
    void Awake()
    {
        // Only the first instance to wake is kept, and later ones are ignored by the static calls.
        if(!instance)
        {
            instance = this;
        }
    }

    public static void Start(float delay=0)
    {
        if(instance && !GameManager.isAdHocMode)
            instance.StartSequence(delay);
    }

    public static void End()
    {
        if(instance)
            instance.EndSequence();
    }

    void StartSequence(float delay)
    {
        // A delay of exactly 0 runs the sequence in the same call. Any other value schedules it
        // through Invoke, which calls the parameterless overload by name after that many seconds.
        if(delay == 0)
        {
            StartSequence();
        } else
        {
            Invoke("StartSequence", delay);
        }
    }
    void StartSequence()
    {

        Debug.Log("<color=white>EndOfRaceSequence.StartSequence</color>");
        // Entering is raised before the state change and unload, and Entered only after the
        // results are shown and the race has ended.
        GameEvents.EndOfRaceEvent(GameEvents.EndOfRaceStatus.Entering);
        GameManager.GameState = GameManager.State.EndOfRound;
        LevelManager.UnloadLevel();

        resultScreenRoom.Show(-1);
        RaceService.EndRace();

        OnSequenceStarted();
    }

    void OnSequenceStarted()
    {
        Debug.Log("<color=white>EndOfRaceSequence.OnSequenceStarted</color>");
        GameEvents.EndOfRaceEvent(GameEvents.EndOfRaceStatus.Entered);
    }

    void EndSequence()
    {
        Debug.Log("<color=white>EndOfRaceSequence.EndSequence</color>");
        GameEvents.EndOfRaceEvent(GameEvents.EndOfRaceStatus.Exiting);

        AudioManager.SetChannelVolume(AudioManager.MusicChannel.Primary, 0, 2);

        resultScreenRoom.Hide();

        GhostManager.UnloadGhosts();

        OnSequenceEnded();
    }

    void OnSequenceEnded()
    {
        Debug.Log("<color=white>EndOfRaceSequence.OnSequenceEnded</color>");
        GameEvents.EndOfRaceEvent(GameEvents.EndOfRaceStatus.Exited);
    }
}
