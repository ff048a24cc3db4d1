/*
 * Fills a player card on the loading screen and slides it in, either for the local user or for an
 * opponent ghost depending on isLocalUser. UpdateData decides per mode whether the card applies.
 * For the local user it fills the name, level and flag from the user model at once. For an
 * opponent it subscribes to GhostManager.ghostLoadedEvent and reports false, so OnGhostLoadedEvent
 * shows the card later. UpdateData, Hide and CleanUp each remove that subscription. The hidden
 * position lies one card width off toward the card's own side.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using Backend;
using Backend.Model;
using DG.Tweening;
using static Backend.Model.EventsMetaDataModel;

public class LSPlayerHolder : ScreenBase
{
    #region public vars
    [Header("Player Holder")]
    public bool isLocalUser = true;    
    public Image bg;
    public Image flag;
    public LocalizedText nameLabel;
    public Text levelLabel;

    [Header("Sprites")]
    public Sprite defaultBg;
    public Sprite leagueBg;

    [Header("Audio")]
    public AudioSource audioSource;
    public AudioClip ghostJoined;
    
    [Header("Animation Support")]
    public RectTransform playerHolderRT;
    #endregion // public vars

    #region private vars
    // animations vars
    private Vector2 playerShowPos;
    private Vector2 playerHidePos;
    
    // tweens
    private Tween moveTween = null;

    #endregion // private vars

    #region public functions
    public override void Init()
    {
        base.Init();

        showing = false;

        playerShowPos = playerHolderRT.anchoredPosition;
        
        playerHidePos = playerShowPos; 
        // Example: x of 200 and width 300 give a hidden x of -100 for the local card and 500 for
        // the opponent card.
        if (isLocalUser)
            playerHidePos.x -= playerHolderRT.sizeDelta.x;
        else
            playerHidePos.x += playerHolderRT.sizeDelta.x;
    }

    public override void CleanUp()
    {
        base.CleanUp();
        
        GhostManager.ghostLoadedEvent -= OnGhostLoadedEvent;
    }

    public override void Show(bool instant = false)
    {
        if (UpdateData())
        {
            base.Show(instant);
        }
    }

    public override void Hide(bool instant = false)
    {
        base.Hide(instant);
        
        GhostManager.ghostLoadedEvent -= OnGhostLoadedEvent;

        KillTweens();
    }
    #endregion // public functions

    #region private functions
    private bool UpdateData()
    {
        // Removing the handler first keeps repeated shows from subscribing it more than once.
        // Removing a handler that isn't subscribed does nothing in C#.
        GhostManager.ghostLoadedEvent -= OnGhostLoadedEvent;
        
        bool valid = false;
        // The default background is used unless this is the local card in League mode.
        var spriteToSelect = defaultBg;
        switch (GameManager.CurrentGameMode)
        {
            case GameManager.GameModes.Career:
            {
                Backend.Model.CareerModel.Level currentLevel = Backend.Services.CareerService.GetLevelByIndex(Backend.Services.CareerService.CurrentArenaIndex, Backend.Services.CareerService.CurrentLevelIndex);
                // In Career only the local card shows, and never on boss levels.
                valid = currentLevel.type != Backend.Model.CareerModel.Level.Type.Boss && isLocalUser;
            }
                break;
            case GameManager.GameModes.League:
            {
                // In League both cards show unless qualifying; the local card gets the league
                // background.
                valid = !Backend.Services.TournamentService.IsQualifying;
                
                if (isLocalUser)
                    spriteToSelect = leagueBg;
            }
                break;
            case GameManager.GameModes.Events:
            {
                var eventData = Backend.Services.EventsService.MetaData.GetEventById(Backend.Services.EventsService.CurrentEventId);
                var settings = eventData.GetGamePlaySettingsOfType(Backend.Model.EventsMetaDataModel.GamePlaySettings.GPSettingsTypes.Opponents) as Backend.Model.EventsMetaDataModel.OpponentSettings;
                // In Events the local card needs at least one opponent, while the opponent card
                // needs exactly one. Example: with two opponents only the local card shows.
                if (isLocalUser)
                    valid = settings.opponentCount >= 1;
                else
                    valid = settings.opponentCount == 1;
            }
                break;
            default:
                valid = false;
                break;
        }

        if (valid)
        {
            if (isLocalUser)
            {
                UserModel user = Services.UserService.GetUser();
            
                nameLabel.text = user.displayName;
                levelLabel.text = user.stats.level.ToString();
                flag.sprite = IconData.GetSprite(IconData.UiIconCollections.Flags, user.nationality);
                // SetNativeSize resizes the image to the chosen flag sprite.
                flag.SetNativeSize();
            }
            else
            {
                GhostManager.ghostLoadedEvent += OnGhostLoadedEvent;
                // Reporting false keeps Show from showing the card until the ghost has loaded.
                valid = false;
            } 
            
            bg.sprite = spriteToSelect;
        }
        if (isLocalUser)
            AnimatePlayer(true);
        return valid;
    }
    
    /// <summary>
    /// Runs when a ghost finishes loading. It plays the join sound, fills the card from the ghost
    /// model, starts the slide-in and then shows the screen.
    /// </summary>
    private void OnGhostLoadedEvent(MIMGhost ghost)
    {
        PlaySFX(ghostJoined);
        
        nameLabel.text = ghost.GhostModel.playerDisplayName;
        levelLabel.text = ghost.GhostModel.playerLevel.ToString();
        flag.sprite = IconData.GetSprite(IconData.UiIconCollections.Flags, ghost.GhostModel.nationality);
        flag.SetNativeSize();

        AnimatePlayer(true);
        base.Show();
    }

    public void PlaySFX(AudioClip clip)
    {
        audioSource.PlayOneShot(clip);
    }

    /// <summary>
    /// Snaps to the hidden position and slides to the shown one over 0.4 seconds, or slides back
    /// out. There is no fade.
    /// </summary>
    private void AnimatePlayer(bool show, TweenCallback completeCallback = null)
    {
        KillTweens();

        float duration = 0.4f;
        if (show)
        {
            playerHolderRT.anchoredPosition = playerHidePos;
            moveTween = playerHolderRT.DOAnchorPos(playerShowPos, duration);
        }
        else
        {
            moveTween = playerHolderRT.DOAnchorPos(playerHidePos, duration);
        }

        if (completeCallback != null)
            moveTween.OnComplete(completeCallback);
    }

    private void KillTweens()
    {
        KillTween(moveTween);
    }
    
    private void KillTween(Tween tween, bool complete = false)
    {
        if (tween != null)
        {
            tween.Kill(complete);
            tween = null;
        }
    }
    #endregion // private functions
}
