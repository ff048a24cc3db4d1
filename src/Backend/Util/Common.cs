/*
 * Shared helpers: a Unix timestamp in whole seconds, and an extension method that maps Unity's
 * SystemLanguage to a two-letter code.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Backend.Util
{
    public static class Common
    {
        /// <summary>
        /// Returns epoch timestamp
        /// </summary>
        public static long EpochTimestamp()
        {


            DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // The cast drops the fractional part, so 1.9 seconds past a whole second counts as
            // that whole second.
            return (long)(DateTime.UtcNow - epoch).TotalSeconds;
        }


        public static string ToISOLangCode(this SystemLanguage language)
        {
            // Only the six languages listed get their own code. Every other language falls back to
            // "EN", the same value as Default.LANGUAGE.
            switch (language)
            {
                case SystemLanguage.French:
                    return "FR";
                case SystemLanguage.German:
                    return "DE";
                case SystemLanguage.Italian:
                    return "IT";
                case SystemLanguage.Japanese:
                    return "JP";
                case SystemLanguage.Russian:
                    return "RU";
                case SystemLanguage.Spanish:
                    return "ES";
                default:
                    return "EN";
            }
        }
    }
}
