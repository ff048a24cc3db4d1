/*
 * Resizes this object's RectTransform to a width and height set per localization language in the
 * inspector. Init records the starting size and indexes the options by language name. OnEnable
 * runs Init, subscribes to language-change events and catches up on any missed change, and
 * OnDisable unsubscribes. UpdateSize turns the current language string into a Languages value and
 * applies that option's dimensions over the starting size.
 */
using System.Collections.Generic;
using UnityEngine;

public class LanguageSizeSwitcher : MonoBehaviour
{

    [System.Serializable]
    public class LanguageSizeOption
    {
        public Languages language;
        public float width;
        public float height;
    }

    public enum Languages
    {
        English,
        French,
        Italian,
        German,
        Spanish,
        Swedish
    }

    public LanguageSizeOption[] sizes;

    private Dictionary<string, int> sizesMap = new Dictionary<string, int>();

    private RectTransform m_rectTransform;
    private bool initialized = false;
    private string currLanguage = null;
    private Vector2 startSize;

    public void Init()
    {
        if(initialized)
        {
            return;
        }
        // Only the first option listed for a language is indexed, and later duplicates are
        // ignored.
        for(int i = 0, count = sizes.Length; i < count; i++)
        {
            if(!sizesMap.ContainsKey(sizes[i].language.ToString()))
            {
                sizesMap.Add(sizes[i].language.ToString(), i);
            }
        }
        // This is captured once behind the initialized guard, so every later resize starts from
        // the original size instead of compounding.
        startSize = rectTransform.sizeDelta;
        if(string.IsNullOrEmpty(currLanguage))
        {
            currLanguage = Localization.language;
        }
        UpdateSize();
        initialized = true;
    }

    private void OnEnable()
    {
        Init();
        LocalizationEvents.languageChangedEvent += OnLanguageChanged;
        // This reapplies the size for a language switch that happened while the component was
        // disabled and unsubscribed.
        if(currLanguage != Localization.language)
        {
            OnLanguageChanged(Localization.language);
        }
    }

    private void OnDisable()
    {
        LocalizationEvents.languageChangedEvent -= OnLanguageChanged;
    }

    void OnLanguageChanged(string language)
    {
        currLanguage = language;
        UpdateSize();
    }

    void UpdateSize()
    {
        Vector2 size = startSize;

        Languages lng = Languages.English;
        Debug.Log("currLanguage " + currLanguage);
        // Full names or two-letter codes match in any letter case, and an unrecognized value falls
        // through to English.
        switch(currLanguage.ToLower())
        {
            case "english":
            case "en":
                lng = Languages.English;
                break;
            case "french":
            case "fr":
                lng = Languages.French;
                break;
            case "italian":
            case "it":
                lng = Languages.Italian;
                break;
            case "german":
            case "de":
                lng = Languages.German;
                break;
            case "spanish":
            case "es":
                lng = Languages.Spanish;
                break;
            case "swedish":
            case "se":
                lng = Languages.Swedish;
                break;
            default:
                break;
        }



        if(sizesMap.ContainsKey(lng.ToString()))
        {
            int idx = sizesMap[lng.ToString()];

            // A width or height of zero or less keeps the start value. For a start size of (200,
            // 50) and a French option of width 260 and height 0, the result is (260, 50).
            if(sizes[idx].width > 0)
            {
                size.x = sizes[idx].width;
            }

            if(sizes[idx].height > 0)
            {
                size.y = sizes[idx].height;
            }
        }


        rectTransform.sizeDelta = size;

    }

    public RectTransform rectTransform
    {
        get
        {
            // The component is looked up once and cached.
            if (m_rectTransform == null)
            {
                m_rectTransform = GetComponent<RectTransform>();
            }
            return m_rectTransform;
        }
    }

}
