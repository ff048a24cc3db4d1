/*
 * Adds lenient typed getters to GSData that report success instead of throwing. Each returns false
 * with a value of 0 when the key is missing. Otherwise it tries the typed read; if that throws, it
 * logs the exception and parses the entry's string form, returning false only when both attempts
 * fail.
 */
using GameSparks.Core;
using UnityEngine;

public static class MapperUtils
{
    public static bool TryGetFloat(this GSData data, string key, out float value)
    {
        value = 0;
        if(!data.ContainsKey(key))
        {
            return false;
        }
        try
        {
            value = data.GetFloat(key).Value;
            return true;
        }
        catch(System.Exception e)
        {
            Debug.LogException(e);
            try
            {
                // The invariant culture makes a string such as 1.5 parse the same in every locale;
                // the int and long fallbacks use the current culture.
                value = float.Parse(data.GetString(key), System.Globalization.CultureInfo.InvariantCulture);
                return true;
            }
            catch(System.Exception ex)
            {
                Debug.LogException(ex);
            }
        }
        return false;
    }

    public static bool TryGetInt(this GSData data, string key, out int value)
    {
        value = 0;
        if(!data.ContainsKey(key))
        {
            return false;
        }
        try
        {
            // Casting the nullable result throws when it is null, which routes that case to the
            // string fallback as well.
            value = (int)data.GetInt(key);
            return true;
        }
        catch(System.Exception e)
        {
            Debug.LogException(e);
            try
            {
                value = int.Parse(data.GetString(key));
                return true;
            }
            catch(System.Exception ex)
            {
                Debug.LogException(ex);
            }
        }
        return false;
    }

    public static bool TryGetLong(this GSData data, string key, out long value)
    {
        value = 0;
        if(!data.ContainsKey(key))
        {
            return false;
        }
        try
        {
            value = (long)data.GetLong(key);
            return true;
        }
        catch(System.Exception e)
        {
            Debug.LogException(e);
            try
            {
                value = long.Parse(data.GetString(key));
                return true;
            }
            catch(System.Exception ex)
            {
                Debug.LogException(ex);
            }
        }
        return false;
    }
}
