/*
 * Keeps a single live stadium object reachable through static members, with the newest instance
 * replacing any earlier one. On the level's Activated event it hides the stadium in Tutorial mode
 * and shows it otherwise. That choice then gates later static SetActive calls, so a stadium hidden
 * for the tutorial is not shown again by them.
 */
using UnityEngine;

public class StadiumHolder : MonoBehaviour
{    
    private static StadiumHolder instance;

    public AudioSource audioSource;
    public VisibilityChecker visibilitySchecker;
    public Renderer stadiumRenderer;
    
    private bool showStadium = true;
    
    void Awake()
    {
        if (instance != null)
        {
            // The newest instance wins: the older one's GameObject is destroyed and the static
            // reference moves here.
            Destroy(instance.gameObject);
        }
        
        instance = this;

        // Unsubscribed in OnDestroy, so a destroyed holder no longer receives level events.
        GameEvents.levelEvent += OnLevelEvent;

        stadiumRenderer.sharedMaterial = EnvironmentManager.StadiumBleachersMaterial;
    }

    void OnLevelEvent(GameEvents.LevelEventType type)
    {
        if (type != GameEvents.LevelEventType.Activated)
        {
            return;
        }

        showStadium = GameManager.CurrentGameMode != GameManager.GameModes.Tutorial;

        visibilitySchecker.enabled = showStadium;
        gameObject.SetActive(showStadium);
    }

    void OnDestroy()
    {
        GameEvents.levelEvent -= OnLevelEvent;

        // The older instance's OnDestroy runs after the new one has taken over, and this check
        // keeps it from clearing the new reference.
        if (instance == this)
        {
            instance = null;
        }
    }

    public static float cheerVolume
    {
        set
        {
            instance.audioSource.volume = value;
        }
        get
        {
            return instance.audioSource.volume;
        }
    }

    public static void SetActive(bool value)
    {
        // When showStadium is false, the call is ignored and the stadium stays hidden.
        if (instance != null && instance.showStadium)
        {
            instance.gameObject.SetActive(value);
        }
    }
}
