/*
 * Loading-screen panel that fills ghost slots as ghosts finish loading. Show displays it only when
 * UpdateData approves the current mode, and only then subscribes to GhostManager.ghostLoadedEvent.
 * Hide and CleanUp unsubscribe, and Hide also clears every slot.
 */
using UnityEngine;

using static Backend.Services;
using static Backend.Model.EventsMetaDataModel;

public class LSGhostsHolder : ScreenBase
{
    [Header("Ghosts")]
    public LoadingLevelGhost[] ghosts;

    [Header("Audio")]
    public AudioSource audioSource;
    public AudioClip ghostJoined;

    int loadedGhosts;

    public override void Init()
    {
        base.Init();

        showing = false;
        ClearGhosts();
    }

    public override void CleanUp()
    {
        base.CleanUp();

        GhostManager.ghostLoadedEvent -= OnGhostLoadedEvent;
    }

    public override void Show(bool instant = false)
    {
        // Unsubscribing first keeps a repeated Show from adding the handler twice, and leaves it
        // unsubscribed when the panel is not shown.
        GhostManager.ghostLoadedEvent -= OnGhostLoadedEvent;

        //if there are no ghosts, do not show this panel
        if (!UpdateData()) return;

        base.Show(instant);

        loadedGhosts = 0;
        GhostManager.ghostLoadedEvent += OnGhostLoadedEvent;
    }

    public override void Hide(bool instant = false)
    {
        base.Hide(instant);
        GhostManager.ghostLoadedEvent -= OnGhostLoadedEvent;
        ClearGhosts();
    }

    /// <summary>
    /// Returns true only for a Career level of Normal type or an event with more than one opponent;
    /// every other mode returns false.
    /// </summary>
    public bool UpdateData()
    {
        bool show = false;

        switch (GameManager.CurrentGameMode)
        {
            case GameManager.GameModes.Career:
                Backend.Model.CareerModel.Level level = CareerService.GetLevelByIndex(CareerService.CurrentArenaIndex, CareerService.CurrentLevelIndex);
                show = level.type == Backend.Model.CareerModel.Level.Type.Normal;
                break;

            case GameManager.GameModes.Events:
                EventData data = EventsService.MetaData.GetEventById(EventsService.CurrentEventId);
                OpponentSettings opponentSettings = data.GetGamePlaySettingsOfType(GamePlaySettings.GPSettingsTypes.Opponents) as OpponentSettings;
                show = opponentSettings.opponentCount > 1;
                break;

            default:
                show = false;
                break;
        }

        return show;
    }

    /// <summary>
    /// Slots fill in arrival order: the first loaded ghost goes to slot 0 and the second to slot 1,
    /// and Show resets the counter to 0.
    /// </summary>
    void OnGhostLoadedEvent(MIMGhost ghost)
    {
        PlaySFX(ghostJoined);

        ghosts[loadedGhosts].SetData(ghost.GhostModel, true);
        loadedGhosts++;
    }

    void ClearGhosts()
    {
        for (int i = 0, l = ghosts.Length; i < l; i++)
        {
            ghosts[i].ClearData();
        }
    }

    public void PlaySFX(AudioClip clip)
    {
        audioSource.PlayOneShot(clip);
    }
}
