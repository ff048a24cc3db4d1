using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Localization class. Contains handling the loading of localized string data and resolving strings / text fields to use the language specific versions
/// </summary>
public class Localization
{
	/// <summary>
	/// All localized string data is stored in a file determined by the current parser
	/// </summary>
	public static string settingsFilePath = "Assets/Resources/Localization/LocalizationSettings.asset";

    private static LocalizationDataParserBase m_parser;

	/// <summary>
	/// The key to look up for any 'empty' string
	/// </summary>
	public static string EMPTY_KEY = "EMPTY";


	/// <summary>
	/// Current string data for current language specified in Player Prefs under 'language'. Defaults to English
	/// </summary>
	private static Dictionary<string, string> data;

	/// <summary>
	/// Whether or not localization has been initialized. Handled automatically by an internal Init() function that can be called multiple times safely.
	/// Auto-called with get for the language parameter
	/// </summary>
	private static bool initialized;
	/// <summary>
	/// Whether or not a test was run.
	/// </summary>
	static bool testing;

	/// <summary>
	/// Caches the initialization of the Category Indexes.
	/// </summary>
    private static Dictionary<string, int> categoryIndexes;

    private static string m_language = string.Empty;

    // Used to identify when the language data has been loaded
    private static bool m_localizationReady = false;
    private static bool m_localizationLoading = false;

    /// <summary>
    /// Initializes this instance.
    /// </summary>
    private static void Init()
	{
		if(initialized)
		{
			return;
		}
		// Set before loading so later calls return at once, even while the first load is still in
		// progress.
		initialized = true;
		
		UpdateData();
	}

    public static void ClearData()
    {
        parser.ClearData();
    }

    /// <summary>
    /// Updates the data and language and sends out the LocalizationEvents.LocalizationUpdated event
    /// </summary>
    public static void UpdateData()
	{
        // Flags are set before ReadLanguage because a parser may run the callback synchronously;
        // setting them afterwards would overwrite the ready state.
        m_localizationReady = false;
        m_localizationLoading = true;

        // The parser gets an empty language name, not m_language.
        parser.ReadLanguage(string.Empty, LocalizationDataReady);        
    }

    /// <summary>
    /// Replaces the whole table. Listeners are notified even when it holds no entries.
    /// </summary>
    static void LocalizationDataReady(Dictionary<string, string> sids)
    {
        data = sids;

        m_localizationLoading = false;
        m_localizationReady = true;

        LocalizationEvents.InvokeLocalizationUpdatedEvent();

        // Display error only if data returned is empty
        if (data.Count == 0)
        {
            Debug.LogError("Localization file was empty");
        }
    }

    /// <summary>
    /// Looks up the given key in the current language and returns its associated string
    /// </summary>
    /// <param name="key">Key.</param>
    public static string GetLocalizedString(string key)
	{
		if(!initialized)
		{
			Init();
		}
		
		//Temp hack to handle data setting in the editor until a global editor update function is implemented
		if(!Application.isPlaying && !testing)
		{
			// Outside play mode every lookup starts a reload. If the parser loads asynchronously,
			// the lookup then sees the loading flag and returns the key.
			UpdateData();
		}

        if (key == EMPTY_KEY)
        {
            return string.Empty;
        }

        // Until a load completes, the key itself is shown as the text.
        if (!localizationReady || localizationLoading)
        {
            Debug.LogWarning("Trying to localize key before the localization system is ready : " + key);
            return key;
        }

        string keyData = key;

        //If we didn't find a key, or the key was empty, return the key that would have been looked up.
        if (!string.IsNullOrEmpty(key) && key.Length > 3 && key.Substring(0, 3) == "ID_")
        {
            if (data.ContainsKey(key))
            {
                if (!data.TryGetValue(key, out keyData))
                {
                    Debug.LogWarning("could not find string for key : " + key + " for language : " + language);
                }
            }
			else 
			{
				Debug.LogWarning("could not find key : " + key);
			}
        }

		return keyData;
    }


	/// <summary>
	/// Unlike the single-argument overload, this one skips the ready check and the "ID_" prefix
	/// rule. It only requires that data exists and contains the key.
	/// </summary>
	public static string GetLocalizedString(string key, params object[] parameters)
	{
		if (parameters == null || parameters.Length == 0)
		{
			return GetLocalizedString(key);
		}
		
		if(!initialized)
		{
			Init();
		}
		
		//Temp hack to handle data setting in the editor until a global editor update function is implemented
		if(!Application.isPlaying && !testing)
		{
			UpdateData();
		}

		if (key == EMPTY_KEY)
		{
			return string.Empty;
		}

		if (!string.IsNullOrEmpty(key) && key.Length > 3 && data != null && data.ContainsKey(key))
		{
			string returnString = data[key];
			// A template whose placeholders don't match the parameters is returned unformatted,
			// and an error is logged.
			try
			{
				returnString = string.Format(returnString, parameters);
			}
			catch (Exception)
			{
				string items = string.Empty;
				for (int i = 0, iMax = parameters.Length; i < iMax; i++)
				{
					items += i + ": " + parameters[i].ToString() + ", ";
				}
				Debug.LogError("Localization :: Could not format key : " + key + " :: text value : " + returnString + " :: with parameters : " + items);
			}
			return returnString;
		}

		// Missing keys come back unformatted, with no parameters applied.
		return key;
	}
	
	/// <summary>
	/// Gets or sets the language. Can be set to the name of the targeted language to override player pref. If the language requested in not found, English is used.
	/// </summary>
	/// <value>The language.</value>
	public static string language
	{
		get
		{
			if (!initialized)
			{
				Init();
			}

			// While testing is set, PlayerPrefs is read again on every get. The flag is then
			// cleared.
			if (m_language == string.Empty || testing)
			{
				string globalLanguage = PlayerPrefs.GetString("language", string.Empty);
				if (string.IsNullOrEmpty(globalLanguage))
				{
					// Assign language based on system detection
					language = parser.ValidateLanguage(Application.systemLanguage.ToString());
				}
				else
				{
					m_language = globalLanguage;
				}

				testing = false;
            }
			return m_language;
		}
		set
		{
			// Null or empty values are ignored and keep the current language.
			if (string.IsNullOrEmpty(value))
			{
				return;
			}
			string newLanguage = parser.ValidateLanguage(value);
			// The validated name is compared, so setting an equivalent language causes no reload
			// or event.
			if (newLanguage != m_language)
			{
				m_language = newLanguage;
				PlayerPrefs.SetString("language", m_language);
				PlayerPrefs.Save();
				testing = false;
				UpdateData();
				// Raised right after the reload starts. With an asynchronous parser, the new text
				// is not loaded yet; the updated event follows later.
				LocalizationEvents.InvokeLanguageChangedEvent(m_language);
			}
		}
	}

	public static string[] validLanguages
	{
		get
		{
			return parser.languages;
		}
	}

    /// <summary>
    /// Gets the keys in the given category
    /// </summary>
    public static string[] GetKeysInCategory(string category)
    {
        return parser.GetKeysInCategory(category);
    }

	public static string[] GetKeysInCategory(int categoryIndex = 0)
	{
		return parser.GetKeysInCategory(categoryIndex);
	}

	public static int GetIndexForCategoryKey(string category)
	{
		return parser.GetIndexForCategory(category);
	}

    /// <summary>
    /// Gets the categories for the current language
    /// </summary>
    public static string[] GetCategories()
    {
        return parser.GetCategories();
    }

    /// <summary>
    /// Gets the notes for a key
    /// </summary>
    public static string GetNotesForKey(string key)
    {
        return parser.GetNotesForKey(key);
    }

    public static LocalizationDataParserBase parser
    {
        get
        {
            if (m_parser == null)
            {
                // Created lazily on first use, so every static member depends on this reader.
                m_parser = new LocalizationGSReader();
            }
            return m_parser;
        }
    }

    /// <summary>
    /// Is the localization data ready? IE player has loaded his preferred language
    /// </summary>
    public static bool localizationReady
    {
        get
        {
            return m_localizationReady;
        }
    }

    public static bool localizationLoading
    {
        get
        {
            return m_localizationLoading;
        }
    }

	/// <summary>
	/// Shows only the two largest units, starting from the first non-zero one. A zero second unit
	/// is omitted. For example, 90061 s (1d 1h 1m 1s) gives ID_TIME_D_H (1, 1), 86460 s (1d 0h 1m)
	/// gives ID_TIME_D (1), and 0 gives ID_TIME_S (0).
	/// </summary>
	public static string GetLocalizedTime(int seconds)
	{
		string id = string.Empty;
		TimeSpan t = TimeSpan.FromSeconds(seconds);
		object[] parameters = null;

		if (t.Days != 0)
		{
			if (t.Hours != 0)
			{
				id = "ID_TIME_D_H";
				if (parameters == null || parameters.Length != 2)
				{
					parameters = new object[2];
				}
				parameters[0] = t.Days;
				parameters[1] = t.Hours;
			}
			else
			{
				if (parameters == null || parameters.Length != 1)
				{
					parameters = new object[1];
				}
				parameters[0] = t.Days;
				id = "ID_TIME_D";
			}
		}
		else if (t.Hours != 0)
		{
			if (t.Minutes != 0)
			{
				id = "ID_TIME_H_M";
				if (parameters == null || parameters.Length != 2)
				{
					parameters = new object[2];
				}
				parameters[0] = t.Hours;
				parameters[1] = t.Minutes;
			}
			else
			{
				if (parameters == null || parameters.Length != 1)
				{
					parameters = new object[1];
				}
				parameters[0] = t.Hours;
				id = "ID_TIME_H";
			}
		}
		else if (t.Minutes != 0)
		{
			if (t.Seconds != 0)
			{
				id = "ID_TIME_M_S";
				if (parameters == null || parameters.Length != 2)
				{
					parameters = new object[2];
				}
				parameters[0] = t.Minutes;
				parameters[1] = t.Seconds;
			}
			else
			{
				if (parameters == null || parameters.Length != 1)
				{
					parameters = new object[1];
				}
				parameters[0] = t.Minutes;
				id = "ID_TIME_M";
			}
		}
		else
		{
			id = "ID_TIME_S";
			if (parameters == null || parameters.Length != 1)
			{
				parameters = new object[1];
			}
			parameters[0] = t.Seconds;
		}

		return GetLocalizedString(id, parameters);
	}
}
