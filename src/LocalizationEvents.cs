/*
 * Static events announce that localized data finished loading or that the language changed;
 * Localization raises them from its data callback and language setter.
 */
using UnityEngine;

public class LocalizationEvents : MonoBehaviour
{
    public delegate void LocalizationUpdatedEventHandler();
    public static event LocalizationUpdatedEventHandler localizationUpdatedEvent;
    public static void InvokeLocalizationUpdatedEvent()
    {
        // With no subscribers the event is null, so invoking does nothing.
        if (localizationUpdatedEvent != null)
        {
            localizationUpdatedEvent();
        }
    }

    public delegate void LanguageChangedEventHandler(string language);
    public static event LanguageChangedEventHandler languageChangedEvent;
    public static void InvokeLanguageChangedEvent(string language)
    {
        if (languageChangedEvent != null)
        {
            languageChangedEvent(language);
        }
    }
}
