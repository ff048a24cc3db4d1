/*
 * Keeps the local translations file in step with the server's translation version. On connect it
 * loads translations for the current language. When the file exists, the stored version matches
 * the server setting and the language is unchanged, it reports ready at once. Otherwise it sends
 * the TRANSLATIONS event, writes the returned T data to the file and stores the server version.
 * Listeners learn through translationsSyncedEvent whether new data was written.
 */
using System;
using System.Collections.Generic;
using Backend.Util;
using GameSparks.Api.Responses;
using GameSparks.Core;
using UnityEngine;

namespace Backend.Service {
    internal class LocalizationService : ServiceBase
    {
    
        public delegate void TranslationsSynced(bool wasUpdated);
        public event TranslationsSynced translationsSyncedEvent;
        protected void TranslationsSyncedEvent(bool wasUpdated)
        {
            if (this.translationsSyncedEvent != null)
                this.translationsSyncedEvent(wasUpdated);
        }


        public override void OnConnect (System.Action<bool> onComplete)
        {
            LoadTranslation(Localization.language, onComplete);
        }

        public override void OnDisconnect()
        {
            base.OnDisconnect ();
        }

        public void LoadTranslation(string language, Action<bool> callback)
        {
            UnityEngine.Debug.Log("UtilityService.SyncTranslationData "+language);
            this.IsReady = false;
            string translationV = PlayerPrefs.GetString("translationsV", "0");
            // A request for a language other than Localization.language always goes to the server,
            // even when the versions match.
            if(FileService.FileExists(Default.translationsFile) && ServerVersion == LocalVersion && language == Localization.language)
            {
                UnityEngine.Debug.Log("Localization: Don't need to sync translations");
                this.IsReady = true;            
                if(callback != null)
                {
                    callback(this.IsReady);
                }
                // Fired after the callback, with false because nothing on disk changed.
                TranslationsSyncedEvent(false);
            }
            else
            {
                Dictionary<string, object> eventAttributes = new Dictionary<string, object>{
                    {"LANG", language}
                };
                ServiceHelper.SendEventData("TRANSLATIONS", eventAttributes, (success, response) => {
                    if(success)
                    {
                        UnityEngine.Debug.Log("Localization: Successfully updated localization");
                        GSData data = response.ScriptData.GetGSData("T");
                        FileService.WriteTextFile(Default.translationsFile, data.JSON);
                        // Stored only after the file write, so a failed request leaves
                        // LocalVersion behind and the next load tries again.
                        PlayerPrefs.SetString("translationsV", ServerVersion);
                        TranslationsSyncedEvent(true);
                    }
                    // On failure IsReady becomes false and no synced event fires.
                    this.IsReady = success;

                    if(callback != null)
                    {
                        callback(this.IsReady);
                    }
                });
            }

        }

        public string LocalVersion
        {
            get
            {
                // "0" when nothing was stored yet, so a first run syncs unless the server version
                // is also "0".
                return PlayerPrefs.GetString("translationsV", "0");
            }
        }

        public string ServerVersion
        {
            get
            {
                return Services.SettingsService.Settings.translationVersion;
            }
        }
    }
}
