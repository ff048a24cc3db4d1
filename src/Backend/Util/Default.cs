/*
 * Default file paths under Unity's persistent data folder, plus fixed values for the game-sync
 * threshold, socket timeout and language.
 */
using UnityEngine;

namespace Backend.Util
{
    public static class Default
    {
        // path



        public static readonly string basePath = Application.persistentDataPath;

        /// <summary>
        /// Each path is built once, when the class is initialized, from basePath.
        /// </summary>
        public static readonly string settingsFile = $"{basePath}/settings/main.json";
        public static readonly string translationsFile = $"{basePath}/settings/translations.json";

        public static readonly string itemsFile = $"{basePath}/settings/items.json";

        /// <summary>
        /// 60 * 60 * 24 = 86400 seconds.
        /// </summary>
        public const long GAMESYNC_THRESHOLD = 60 * 60 * 24; // Seconds per 24 hours
        public const int SOCK_TIMEOUT = 7;

        public const string LANGUAGE = "EN";
    }
}
