/*
 * Splash screen that reports backend connection progress and moves on to the locker room once
 * services are ready. If services are already ready when it is shown, it proceeds after two
 * seconds; otherwise it waits for servicesReadyEvent, which also refreshes the task text and
 * progress bar. Proceeding loads the locker room and shows its screen when the level reports
 * active.
 */
using GameSparks.Api.Responses;
using System;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class PressToStartScreen : ScreenBase {


    [Header("Splash screen")]
    public CanvasGroup canvasGroup;
	public GameObject logo;
    public Text version;

    [Header("Progress bar")]
    public GameObject loadingIndicator;
    public Text loadingText;
    public Image loadingBarFill;


    public override void Show(bool instant = false)
    {
        loadingIndicator.SetActive(true);

        loadingText.text = string.Empty;
        loadingBarFill.fillAmount = 0f;

        loadingText.gameObject.SetActive(true);
                       

        loadingText.text = Backend.Services.CurrentTask;
        loadingBarFill.fillAmount = Backend.Services.ConnectionProgress;
        version.text = Defines.FullVersion;

        canvasGroup.alpha = 1.0f;

        base.Show (instant);

        if (Backend.Services.ServicesReady)
        {
            // Invoked by method name; Hide cancels it if the screen leaves first.
            base.Invoke ("ProceedToLockerRoom", 2.0f);
        }


    }

    public override void Hide(bool instant = false)
    {
		CancelInvoke ();
        Debug.Log("Press to start :: HIDE :: instant : " + instant);
        if(instant)
        {
            base.Hide(instant);
            
        }
        else
        {
            // SetUpdate(true) makes the 1 second fade ignore Time.timeScale; the screen hides
            // instantly after it ends.
            canvasGroup.DOFade(0.0f, 1.0f).SetUpdate(true).SetDelay(0.1f).OnComplete(() =>
                {
                    base.Hide(true);
                });
        }

    }

    void OnEnable()
    {
        
        Backend.Services.servicesReadyEvent += OnServicesReadyEvent;
    }
        
    void OnDisable()
    {
        Backend.Services.servicesReadyEvent -= OnServicesReadyEvent;

	}

	public void OnHideScreen()
	{
		
	}

    void OnServicesReadyEvent(bool available)
    {
        // Progress is a 0 to 1 fraction logged as a rounded percent, so 0.456 logs 46%.
        DebugDraw.Log("Loading: " + Mathf.Round(Backend.Services.ConnectionProgress * 100) + "% - " + Backend.Services.CurrentTask, "ServicesTask");

        if (Backend.Services.ServicesReady)
            DebugDraw.Log("Loading complete", 5, "ServicesTask");

        loadingText.text = Backend.Services.CurrentTask;
        loadingBarFill.fillAmount = Backend.Services.ConnectionProgress;

        if (available)
        {
            loadingText.gameObject.SetActive(false);
            ProceedToLockerRoom();
        }
    }

    public void ProceedToLockerRoom()
    {
        
		// Test mode stays on this screen.
		if (UIManager.isTestMode) return;
		Debug.Log( "Proceed to locker room");
        // Subscribed before loading so the active event is not missed; the handler removes itself
        // after its first call.
        LevelEvents.lockerRoomActiveEvent += OnLockerRoomActiveEvent;
        LevelManager.LoadLockerRoom ();
    }

    void OnLockerRoomActiveEvent (bool active)
    {
        UIEvents.InvokeShowUIScreenEvent(UIEvents.UIScreen.LockerRoomScreen);

        LockerRoomManger.instance.SnapToLockerRoom ();

        LevelEvents.lockerRoomActiveEvent -= OnLockerRoomActiveEvent;
    }
        
}
