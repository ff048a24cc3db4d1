/*
 * Runs the Endless-mode power-up store on the loading screen, made of shield, super kick and
 * double score items. Show subscribes to the power-up update and loading pipe events only when
 * Endless is active and the endless tutorial is done. The panel itself becomes visible when a
 * power-up update arrives: that shows each item and slides the panel in from the right. When one
 * item changes its buttons, UpdateButtonStats refreshes the others. Hide unsubscribes, disables
 * the buttons and calls base.Hide only after the slide-out finishes; a PrepareExit loading status
 * leads to the same hide after cleaning up the items.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Backend;
using Backend.Model;

public class LSPowerUpStoreHolder : ScreenBase
{
    [Header("Power Up Store Holder")]
    public LSPowerUpStoreItem shieldItem;
    public LSPowerUpStoreItem superKickItem;
    public LSPowerUpStoreItem doubleScoreItem;

    private RectTransform rt;
    // animations vars
    private Vector2 showPos;
    private Vector2 hidePos;
    
    // tweens
    private Tween moveTween = null;
    
    #region public functions
    public override void Init()
    {
        base.Init();

        showing = false;

        shieldItem.Init();
        superKickItem.Init();
        doubleScoreItem.Init();
        
        // Each item passes its own type to this callback, so the holder can skip the item that
        // triggered it.
        shieldItem.UpdateButtonStatesCallback = UpdateButtonStats;
        superKickItem.UpdateButtonStatesCallback = UpdateButtonStats;
        doubleScoreItem.UpdateButtonStatesCallback = UpdateButtonStats;
        
        // rt is read only here, so Init must run before any animation.
        rt = GetComponent<RectTransform>();
        
        showPos = rt.anchoredPosition;
        hidePos = showPos;
        // The hidden position is one panel width to the right. Example: x of -150 and width 300
        // give 150.
        hidePos.x += rt.sizeDelta.x;
    }

    public override void Show(bool instant = false)
    {
        if (UpdateData())
        {
            // base.Show is not called here; the panel appears in OnUserPowerUpsUpdatedEvent.
            Services.UserService.userPowerUpsUpdatedEvent += OnUserPowerUpsUpdatedEvent;
            GameEvents.loadingPipeEvent += OnLoadingPipeEvent;
        }
    }

    public override void Hide(bool instant = false)
    {
        Services.UserService.userPowerUpsUpdatedEvent -= OnUserPowerUpsUpdatedEvent;
        GameEvents.loadingPipeEvent -= OnLoadingPipeEvent;
        
        shieldItem.Disabled = true;
        superKickItem.Disabled = true;
        doubleScoreItem.Disabled = true;
        
        // base.Hide waits for HideAnimComplete, so the panel stays visible while it slides out.
        AnimateHolder(false, HideAnimComplete);
    }

    private void HideAnimComplete()
    {
        base.Hide(false);
    }
    #endregion // public functions

    #region private functions
    public bool UpdateData()
    {
        bool valid = false;

        switch (GameManager.CurrentGameMode)
        {
            case GameManager.GameModes.Endless:
            {
                valid = Backend.Services.UserService.User.tutorialModel.endlessTutorial;
            }
                break;
            default:
                valid = false;
                break;
        }

        return valid;
    }
    
    private void OnUserPowerUpsUpdatedEvent(PowerUpModel powerUpModel)
    {
        // Each power-up update re-shows the panel, reloads every item from the model and replays
        // the slide-in.
        base.Show(false);

        shieldItem.Show();
        superKickItem.Show();
        doubleScoreItem.Show();

        AnimateHolder(true);
    }

    private void UpdateButtonStats(PowerUpModel.Powerups except)
    {
        var updateShield = true;
        var updateSuperKick = true;
        var updateDoubleScore = true;

        // Only the three listed types skip an item. Any other type refreshes all three items.
        switch (except)
        {
            case PowerUpModel.Powerups.Shield:
                updateShield = false;
                break;
            case PowerUpModel.Powerups.SuperKick:
                updateSuperKick = false;
                break;
            case PowerUpModel.Powerups.ScoreMultiplier:
                updateDoubleScore = false;
                break;
        }
        
        if (updateShield)
            shieldItem.UpdateButtonStates();
        
        if (updateSuperKick)
            superKickItem.UpdateButtonStates();

        if (updateDoubleScore)
            doubleScoreItem.UpdateButtonStates();
    }

    private void AnimateHolder(bool show, TweenCallback completeCallback = null)
    {
        KillTweens();

        // The store slides in 0.2 seconds, half the header's duration.
        float duration = 0.2f;
        if (show)
        {
            rt.anchoredPosition = hidePos;
            moveTween = rt.DOAnchorPos(showPos, duration);
        }
        else
        {
            moveTween = rt.DOAnchorPos(hidePos, duration);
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
    
    private void OnLoadingPipeEvent(GameEvents.LoadingPipeStatus status)
    {
        switch (status)
        {
            // All other loading statuses are ignored.
            case GameEvents.LoadingPipeStatus.PrepareExit:
                shieldItem.CleanUp();
                superKickItem.CleanUp();
                doubleScoreItem.CleanUp();
                Hide(false);
                break;
        }    
    }
    #endregion // private functions
}
