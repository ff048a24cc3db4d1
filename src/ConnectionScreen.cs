using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ConnectionScreen : ScreenBase {
    /// <summary>
    /// The canvas group of the connecting screen.
    /// </summary>
    [Header("Connection screen")] public CanvasGroup canvasGroup;
    /// <summary>
    /// The stealth logo that is being shown to the users.
    /// </summary>
    public GameObject stealthLogo;
    /// <summary>
    /// The stealth background that is being shown to the users.
    /// </summary>
    public GameObject stealthBackground;
    /// <summary>
    /// The visible logo that isn't in stealth mode.
    /// </summary>
    public GameObject logo;
    /// <summary>
    /// The visible background that isn't in stealth mode.
    /// </summary>
    public GameObject background;
    /// <summary>
    /// The game version.
    /// </summary>
    public Text version;
    /// <summary>
    /// The loading indicator.
    /// </summary>
    [Header("Progress bar")]
    public GameObject loadingIndicator;
    public Text loadingText;
    public Image loadingBarFill;

    private bool firstTimeConnection = true;

    /// <summary>
    /// Subscribed only while enabled, so a disabled screen never reacts to services becoming ready.
    /// The handler is removed again in OnDisable.
    /// </summary>
    private void OnEnable () {
        Backend.Services.servicesReadyEvent += OnServicesReadyEvent;
    }

    private void OnDisable () {
        Backend.Services.servicesReadyEvent -= OnServicesReadyEvent;
    }

    public override void Show (bool instant = false) {
        UpdateLogo();
        loadingIndicator.SetActive( true );
        loadingText.gameObject.SetActive( true );
        // Label and fill are seeded with current values, so the first frame never shows what was
        // left from an earlier showing.
        loadingText.text = ConnectionLabel;
        loadingBarFill.fillAmount = Backend.Services.ConnectionProgress;
        version.text = Defines.FullVersion;
        canvasGroup.alpha = 1f;
        base.Show( instant );           

        // If services are already ready, show the locker room after 2s.        
        if ( Backend.Services.ServicesReady ) {
            // Invoked by method name, so renaming ProceedToLockerRoom breaks this without a
            // compile error. Hide cancels it if the screen goes away first.
            Invoke( "ProceedToLockerRoom", 2f );
        }
    }

    /// <summary>
    /// Shows the locker room screen. Invoked with a delay from Show when services are already ready.
    /// </summary>
    private void ProceedToLockerRoom() {
        UIEvents.InvokeShowUIScreenEvent( UIEvents.UIScreen.LockerRoomScreen, true );
    }

    public override void Hide (bool instant = false) {
        // Drops a pending ProceedToLockerRoom, so a hidden screen cannot open the locker room
        // later.
        CancelInvoke();
        if ( instant ) {
            base.Hide( instant );
        }
        else {
            // SetUpdate(true) runs the fade on unscaled time, so it still finishes when
            // Time.timeScale is zero. The screen is hidden for real only after the 0.1s delay and
            // the 1s fade.
            canvasGroup.DOFade( 0, 1 ).SetDelay( 0.1f ).SetUpdate( true ).OnComplete( ()=>base.Hide( true ) );
        }
    }

    /// <summary>
    /// Updates the label and smooths the progress bar at UI level.
    /// </summary>
    private void Update () {
        if ( showing ) {
            // update localization when its ready, while updating progress bar smoothly
            loadingText.text = ConnectionLabel;
            // A drop in progress snaps the bar down at once. A rise moves at most one full bar per
            // second, so going from 0.2 to 0.8 takes about 0.6s.
            if ( loadingBarFill.fillAmount > Backend.Services.ConnectionProgress ) {
                loadingBarFill.fillAmount = Backend.Services.ConnectionProgress;
            }
            else {
                loadingBarFill.fillAmount = Mathf.MoveTowards( loadingBarFill.fillAmount, Backend.Services.ConnectionProgress, Time.deltaTime );
            }
        }
    }

    /// <summary>
    /// Checks localization under backend task, and returns the appropriate label,
    /// or LOADING... as a default value.
    /// </summary>
    /// <value>The connection label.</value>
    private string ConnectionLabel {
        get {
            string label = "LOADING...";
            if ( Localization.localizationReady ) {
                // A CurrentTask of "login" gives "ID_SERVICES_LOADING_LOGIN". A null or empty task
                // gives "ID_SERVICES_LOADING". The "LOADING..." fallback is used only until
                // localization is ready.
                string localizationKey = "ID_SERVICES_LOADING" + ( !string.IsNullOrEmpty( Backend.Services.CurrentTask ) ? "_" + Backend.Services.CurrentTask.ToUpper() : string.Empty );
                label = Localization.GetLocalizedString( localizationKey );
            }
            return label;
        }
    }

    /// <summary>
    /// Called from the backend services script when services status has been updated.
    /// </summary>
    /// <param name="available">Whether the services are available.</param>
    private void OnServicesReadyEvent (bool available) {
        // hide loading text.
        if ( available ) {
            // When services report unavailable, nothing changes and the screen stays up.
            loadingText.gameObject.SetActive( false );
            // hide this screen and continue
            OnConnectionEstablished();
        }
    }

    /// <summary>
    /// Called when game has determined that connection is stablished.
    /// </summary>
    public void OnConnectionEstablished () {
        // Only the first established connection navigates onward. Later calls just hide the
        // screen. In ad hoc mode a match countdown starts instead of the locker room.
        if ( firstTimeConnection ) {
            firstTimeConnection = false;
            if ( GameManager.isAdHocMode ) {
                LevelEvents.LevelTriggerEvent( LevelEvents.LevelTriggerType.Countdown );
            }
            else {
                UIEvents.InvokeShowUIScreenEvent( UIEvents.UIScreen.LockerRoomScreen, true );
            }
        }
        Hide( false );
    }

    /// <summary>
    /// Updates the logo to stealth logo if stealth mode is activated.
    /// </summary>
    private void UpdateLogo () {
        // Exactly one logo and background pair is active at a time.
        if ( Defines.stealthMode ) {
            stealthBackground.SetActive( true );
            stealthLogo.SetActive( true );
            background.SetActive( false );
            logo.SetActive( false );
        }
        else {
            stealthBackground.SetActive( false );
            stealthLogo.SetActive( false );
            background.SetActive( true );
            logo.SetActive( true );
        }
    }
}
