/*
 * Keeps a static reference to the first instance so that SetWeather can turn on one of three
 * weather objects and turn off the others; None turns all of them off. Awake must run before
 * SetWeather is called.
 */
using UnityEngine;

public class WeatherManager : MonoBehaviour
{
    private static WeatherManager instance;

    public GameObject rain;
    public GameObject plasma;
    public GameObject fire;

    public enum Weather
    {
        None,
        Rain,
        Plasma,
        Fire
    }

    private void Awake()
    {
        // A later instance still switches off the first instance's objects, not its own.
        if (!instance) instance = this;

        instance.rain.SetActive(false);
        instance.plasma.SetActive(false);
        instance.fire.SetActive(false);
    }

    public static void SetWeather(Weather weather)
    {
        instance.rain.SetActive(false);
        instance.plasma.SetActive(false);
        instance.fire.SetActive(false);

        switch (weather)
        {
            case Weather.None:
                break;
            case Weather.Rain:
                instance.rain.SetActive(true);
                break;
            case Weather.Plasma:
                instance.plasma.SetActive(true);
                break;
            case Weather.Fire:
                instance.fire.SetActive(true);
                break;
        }
    }
}
