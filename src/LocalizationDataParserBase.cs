/*
 * Default localization data source: no keys, languages, categories or notes, and "English" for any
 * language name. Localization calls these virtual members through its parser property, so a
 * subclass overrides them to supply real data.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class LocalizationDataParserBase
{
    public LocalizationDataParserBase()
    {
    }

    public virtual void ClearData()
    {
    }

    public virtual Dictionary<string, string> ReadLanguage(string language, out string firstKey)
    {
        firstKey = string.Empty;
        return new Dictionary<string, string>();
    }

    public virtual void ReadLanguage(string language, UnityAction<Dictionary<string, string>> callback, out string firstKey)
    {
        firstKey = string.Empty;
    }

    /// <summary>
    /// The callback never runs here, so Localization stays not ready until an override calls it
    /// with the loaded dictionary.
    /// </summary>
    public virtual void ReadLanguage(string language, UnityAction<Dictionary<string, string>> callback)
    {
    }

    /// <summary>
    /// Any input, empty or not, maps to "English".
    /// </summary>
    public virtual string ValidateLanguage(string language)
    {
        //this is what it should be - the default could be changed in subclasses if a different language is the default
        return "English";
    }

    public virtual string GetNotesForKey(string key)
    {
        return string.Empty;
    }

    public virtual Dictionary<string, int> languageIndexes
    {
        get
        {
            // Each read returns a new empty dictionary, so changes to it are lost.
            return new Dictionary<string, int>();
        }
    }

    public virtual string[] languages
    {
        get
        {
            return new string[0];
        }
    }

    public virtual string[] GetCategories()
    {
        return new string[0];
    }

    public virtual string[] GetKeysInCategory(int categoryIndex = 0)
    {
        return new string[0];
    }

    public virtual string[] GetKeysInCategory(string category)
    {
        return new string[0];
    }

    /// <summary>
    /// Every category maps to index 0, the default GetKeysInCategory takes.
    /// </summary>
    public virtual int GetIndexForCategory(string category)
    {
        return 0;
    }

    protected virtual void LoadData()
    {
    }

    protected virtual void LoadData(string language, out string firstKey)
    {
        firstKey = string.Empty;
    }

    protected virtual void UpdateSupportedLanguages()
    {
    }
}
