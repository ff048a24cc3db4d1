/*
 * Test driver for the main UI. Awake adds sample fields to the debug panel. Start shows the
 * configured start screen, or the press-to-start screen while backend services are not ready, and
 * in that case subscribes to the services-ready event. Once services are ready it shows the start
 * screen, and for the result screen it fills in made-up score data.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainUITestPrefab : MonoBehaviour
{
    public UIEvents.UIScreen startScreen = UIEvents.UIScreen.PressToStartScreen;
    public bool testBool = true;
    public float testFloat = 1f;
    public int testInt = 3;

    private void Awake()
    {
        DebugTools.AddHeaderToDebugPanel("Testing", "Testing");
        DebugTools.AddPropertyToDebugPanel<MainUITestPrefab>(this, "testBool", "Testing");
        DebugTools.AddHeaderToDebugPanel("Testing 2", "Testing2");
        DebugTools.AddPropertyToDebugPanel<MainUITestPrefab>(this, "testFloat", "Testing2");
        // testInt is registered under the "Testing" group even though it follows the "Testing 2"
        // header.
        DebugTools.AddPropertyToDebugPanel<MainUITestPrefab>(this, "testInt", "Testing");
    }

    public void Init()
    {
    }

    // Start is called before the first frame update
    void Start()
    {
        UIEvents.UIScreen screenToShow = startScreen;
        
        // Check if we need to wait for the services are ready
        if (!Backend.Services.ServicesReady)
        {
            // The press-to-start screen is shown in the meantime, and the chosen start screen
            // follows in OnServicesReady.
            Backend.Services.servicesReadyEvent += OnServicesReady;
            
            screenToShow = UIEvents.UIScreen.PressToStartScreen;
        }

        UIEvents.InvokeShowUIScreenEvent(screenToShow, true);
    }

    void OnServicesReady(bool available)
    {
        // An unavailable report leaves the handler subscribed, so a later successful ready event
        // still shows the start screen.
        if (!available)
        {
            return;
        }
            
        Backend.Services.servicesReadyEvent -= OnServicesReady;
        
        UIEvents.InvokeShowUIScreenEvent(startScreen, true);

        // Only ResultScreen does extra work; every other case is an empty placeholder.
        switch (startScreen)
        {
            case UIEvents.UIScreen.PressToStartScreen: break;
            case UIEvents.UIScreen.LockerRoomScreen: break;
            case UIEvents.UIScreen.CareerScreen: break;
            case UIEvents.UIScreen.CrewScreen: break;
            case UIEvents.UIScreen.LootCrateScreen: break;
            case UIEvents.UIScreen.CustomizationScreen: break;
            case UIEvents.UIScreen.SettingsScreen: break;
            case UIEvents.UIScreen.ShareScreen: break;
            case UIEvents.UIScreen.HudScreen: break;
            case UIEvents.UIScreen.PauseScreen: break;
            case UIEvents.UIScreen.ResultScreen:
            {
                CreateResultDebugData();
                break;
            }
            case UIEvents.UIScreen.DebugScreen: break; 
            case UIEvents.UIScreen.TutorialScreen: break;
            case UIEvents.UIScreen.None: break;
        }
    }

    private void CreateResultDebugData()
    {
        TrackingManager.CurrentTrackingData.FinishingPosition = 1;
        TrackingManager.CurrentTrackingData.FinishTime = 12345;
        TrackingManager.CurrentTrackingData.CoinPickups = 48;

        ScoreManager.ResultScoreData resultScoreData = new ScoreManager.ResultScoreData();
        int[] positionBonus = new int[]
        {
            0, 100, 80, 60, 40, 20
        };
        // With FinishingPosition 1 and 48 coins, the coin value is 48 * 10 = 480 and the position
        // bonus is positionBonus[1] = 100. Index 0 holds 0, so positions 1 to 5 map directly.
        resultScoreData.SetData(
            115492,
            41366,
            TrackingManager.CurrentTrackingData.CoinPickups,
            TrackingManager.CurrentTrackingData.CoinPickups * 10,
            positionBonus[TrackingManager.CurrentTrackingData.FinishingPosition],
            10f,
            1f,
            true
        );

        Debug.Log(resultScoreData.GetLog());
        
        GameManager.CurrentGameMode = GameManager.GameModes.Endless;

        UIManager.instance.resultScreen.SetDebugData(resultScoreData);
        
        // A high score message built from null is raised so that high-score listeners run along
        // with the debug result screen.
        Backend.Services.MessageService.HighScoreEvent (new GameSparks.Api.Messages.NewHighScoreMessage (null));
    }

    private void DebugFloatUpdated(float value)
    {
    }
}
