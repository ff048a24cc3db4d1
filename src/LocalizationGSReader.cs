/*
 * Reads the translations file held by the backend file service and turns it into three tables: key
 * to text, key to note, and category to keys. The file is a JSON object with a version field, an
 * availLangs list, and one object per category that maps each key to a txt value and an optional
 * notes value. In play mode, ReadLanguage goes through ServicesExists, which loads at once when
 * the service is ready or a file exists, and otherwise waits for the next sync event. Outside play
 * mode it reads the file directly. Each LoadData rebuilds every table and passes the key-to-text
 * table to the stored callback; m_categories stays null until the first load.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Globalization;

public class LocalizationGSReader : LocalizationDataParserBase
{
	/// <summary>
	/// DebugLog prints only messages whose level is at or below this value; every call here passes
	/// 1 or 2, so at -1 none are printed.
	/// </summary>
	private const int LOG_DATA_LEVEL = -1;

	// gamesparks translation data
	private Dictionary<string, int> m_languageIndexes = new Dictionary<string, int> {
		{ "English" , 0 },{ "Spanish" , 1 },{ "Italian" , 2 },{ "German" , 3 },{ "French" , 4 },{ "Swedish" , 5 }
	};

	/// <summary>
	/// Key to unescaped text across all categories; a key repeated in a later category keeps its
	/// first text and logs an error.
	/// </summary>
	private Dictionary<string, string> m_sids = new Dictionary<string, string>();
	private Dictionary<string, string> m_notes = new Dictionary<string, string>();
	/// <summary>
	/// Category name to its keys in file order; this includes keys whose text was a duplicate, but
	/// not keys skipped for a missing txt.
	/// </summary>
	private Dictionary<string, string[]> m_categorySids = new Dictionary<string, string[]>();
	private string[] m_categories;

	private string[] m_languages;
	private string m_defaultLanguage;

	private UnityAction<Dictionary<string, string>> m_callback;

	private static MatchEvaluator s_unicodeEvaluator;

	public LocalizationGSReader() {}

	public override void ReadLanguage(string language, UnityAction<Dictionary<string, string>> callback)
	{
		DebugLog("Read Language", 1);

		// Kept so every later LoadData, including reloads after a sync, reports to the same
		// callback.
		m_callback = callback;

		if(Application.isPlaying)
		{
			ServicesExists();
		}
		else
		{
			// Outside play mode the services are not consulted: the file is read only if present,
			// and otherwise the callback is never called.
			if(Backend.Service.FileService.FileExists(Backend.Util.Default.translationsFile))
			{
				LoadData();
			}
			else
			{
				Debug.LogWarning("Localization file is missing : " + Backend.Util.Default.translationsFile);
			}
		}
	}

	private void OnServicesExistsEvent()
	{
		ServicesExists();
	}

	private void ServicesExists ()
	{
		// check if localization data is ready
		bool isReady = true;
		if(!Backend.Services.LocalizationService.IsReady)
		{
			DebugLog("Translation not ready", 1);
			// The Localization service may not have been created yet.
			// Loaded data might be outdated and will be reloaded if SyncTranslations find newer version.
			if(!Backend.Service.FileService.FileExists(Backend.Util.Default.translationsFile))
				isReady = false;	// no data, wait for sync.
		}

		// Removing before adding leaves a single subscription even when ServicesExists runs more
		// than once.
		Backend.Services.LocalizationService.translationsSyncedEvent -= this.OnTranslationsSyncedEvent;
		Backend.Services.LocalizationService.translationsSyncedEvent += this.OnTranslationsSyncedEvent;

		// When not ready, loading happens only through OnTranslationsSyncedEvent.
		if(isReady)
		{
			LoadData();
		}

		}

	private void OnTranslationsSyncedEvent(bool wasUpdated)
	{
		// The handler removes itself, so each ServicesExists call reacts to one sync only.
		Backend.Services.LocalizationService.translationsSyncedEvent -= OnTranslationsSyncedEvent;

		DebugLog("Translation synced event :: was updated : "+ wasUpdated, 1);

		// An unchanged sync still loads when no key has been parsed yet, so a wait that began
		// without data still ends with a load.
		if(wasUpdated || m_sids.Count == 0)
			LoadData();

	}

	protected override void LoadData()
	{
		DebugLog("Load and Parse Data", 1);

		m_sids.Clear();
		m_notes.Clear();
		m_categorySids.Clear();

		JSONObject localizationData = new JSONObject(Backend.Service.FileService.ReadTextFile(Backend.Util.Default.translationsFile), -2, false, false);
		var categoryCount = localizationData.keys.Count;

		// Sized as all fields minus version and availLangs; a file with 5 fields gets 3 category
		// slots.
		m_categories = new string[categoryCount - 2];
		int categoryIndex = 0;

		for(int i = 0; i < categoryCount; i++)
		{
			string category = localizationData.keys[i];
			if(category == "version") continue;
			if(category == "availLangs"){
				UpdateAvailableLanguages(localizationData.GetField(category));
				continue;
			}

			// Indexed by position among the category fields only, skipping the other fields.
			m_categories[categoryIndex++] = category;

			JSONObject categoryData = localizationData.GetField(category);
			int keyCount = categoryData.keys.Count;
			List<string> categorySids = new List<string>(keyCount);
			for (int j = 0; j < keyCount; j++)
			{
				string sid = categoryData.keys [j];
				JSONObject sidData = categoryData.GetField(sid);

				// Keys with no txt field or an empty txt are left out of every table, including
				// the category key list.
				if(!sidData.keys.Contains ("txt") || string.IsNullOrEmpty(sidData.GetField("txt").str))
				{
					Debug.LogWarning("LocalizationGSReader :: Key " + sid + " in category : " + category + " does not contain txt value");
					Debug.Log("Localization file path : " + Backend.Util.Default.translationsFile);
					continue;
				}

				// A doubled backslash becomes one first, then backslash-n becomes a newline and
				// backslash-quote a quote; because of this order, an escaped backslash followed by
				// n also ends up as a newline.
				var sidText = sidData.GetField("txt").str.Replace("\\\\", "\\").Replace("\\n", "\n").Replace("\\\"", "\"");
				sidText = DecodeUnicodeChars(sidText);
				categorySids.Add(sid);

				if(sidData.keys.Contains("notes"))
				{
					string note = sidData.GetField("notes").str;
					// The first note found for a key is kept.
					if(!m_notes.ContainsKey(sid))
						m_notes.Add(sid, note);
					DebugLog("Sid : " + sid + " :: txt : " + sidText + " :: note : " + note, 2);
				}
				else
				{
					DebugLog("Sid : " + sid + " :: txt : " + sidText, 2);
				}

				if(m_sids.ContainsKey(sid))
				{
					Debug.LogError("Localization already contains key : " + sid);
				}
				else
				{
					m_sids.Add(sid, sidText);
				}
			}
			m_categorySids[category] = categorySids.ToArray();
		}

		// The callback receives m_sids itself, which the next LoadData clears and refills.
		if(m_callback != null)
			m_callback(m_sids);

		DebugLog("Load and Parse Data :: Complete", 1);
	}

	private static string DecodeUnicodeChars(string source)
	{
		Regex regex = new Regex(@"\\[uU]([0-9A-Fa-f]{4})");
		return regex.Replace(source, match => ((char)int.Parse(match.Value.Substring(2), NumberStyles.HexNumber)).ToString());
	}

	/// <summary>
	/// The first listed language becomes the default; a language listed twice makes Add throw.
	/// </summary>
	protected void UpdateAvailableLanguages (JSONObject availLangs)
	{
		m_languageIndexes.Clear();
		var count = availLangs.Count;
		m_languages = new string[count];
		for (int i = 0; i < count; i++)
		{
			string lang = availLangs.list [i].str;
			if(i == 0) m_defaultLanguage = lang;
			m_languageIndexes.Add(lang, i);
			m_languages[i] = lang;
		}
	}

	public override string[] languages
	{
		get{ return m_languages; }
	}

	#region IDataParser implementation

	public override string ValidateLanguage(string language)
	{
		// Empty input maps to the file's default language, or to the base result when no language
		// list has been loaded.
		if(string.IsNullOrEmpty(language))
		{
			if(string.IsNullOrEmpty(m_defaultLanguage))
			{
				return base.ValidateLanguage(null);
			}
			else
				return m_defaultLanguage;
		}

		// Reached only when a loaded availLangs list was empty, since the starting table is not
		// empty.
		if(m_languageIndexes == null || m_languageIndexes.Count == 0)
		{
			return base.ValidateLanguage(null);
		}

		// An unknown name falls back to the default: with availLangs English and French, a request
		// for Swedish returns English.
		return m_languageIndexes.ContainsKey(language) ? language : m_defaultLanguage;

	}

	public override string GetNotesForKey (string key)
	{
		if(m_notes.ContainsKey(key))
		{
			return m_notes[key];
		}
		// Unknown keys and keys without notes both give an empty string, never null.
		return string.Empty;
	}

	public override string[] GetCategories ()
	{
		return m_categories;
	}

	public override string[] GetKeysInCategory (string category)
	{
		// An empty category means the first one in file order.
		if(string.IsNullOrEmpty(category))
			category = m_categories[0];

		if(m_categorySids.ContainsKey(category))
			return m_categorySids[category];
		else
		{
			Debug.LogWarning("category sids do not include : " + category);
			return new string[0];
		}
	}

	public override int GetIndexForCategory(string category)
	{
		var categoryLength = m_categories.Length;
		for(int i = 0; i < categoryLength; i++)
		{
			if(m_categories[i] == category)
				return i;
		}

		// An unknown category gives 0, the same index as the first category.
		return 0;
	}

	#endregion

	private void DebugLog (string msg, int logLevel)
	{
		if(logLevel <= LOG_DATA_LEVEL)
			Debug.Log("Localization GS parser :: " + msg);
	}

}
