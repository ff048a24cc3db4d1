/*
 * Loads the server's property collection into local models and tracks which subsystems are under
 * maintenance. On connect it requests the property set, writes the global configuration to a text
 * file and into the settings model, and stores collection points, credits, endless continue costs
 * and maintenance states. The service becomes ready only if the installed version is at least the
 * latest one named in settings and a main maintenance is not suppressing success; otherwise the
 * connect callback is not invoked.
 */
using System.Collections.Generic;
using GameSparks.Api.Responses;
using GameSparks.Core;
using Backend.Model;

namespace Backend.Service
{
    internal class SettingsService : ServiceBase
    {
        private SettingsModel globalConfiguration;
        private Dictionary<string, MaintenanceModel> maintenanceModels = new Dictionary<string, MaintenanceModel>();
        /// <summary>
        /// True while the "main" subsystem is under maintenance; it stops SyncSettingsData from
        /// setting readiness or calling back.
        /// </summary>
        private bool supressSuccess;
        /// <summary>
        /// Kept so the popup can be hidden once main maintenance is lifted.
        /// </summary>
        private DefaultPopup mainMaintPopup;

        /// <summary>
        /// Unlike the base, readiness is not set here but by the sync's outcome.
        /// </summary>
        public override void OnConnect(System.Action<bool> onComplete)
        {
            SyncSettingsData(onComplete);
        }

        public override void OnDisconnect()
        {
            base.OnDisconnect();
        }

        public void SyncSettingsData(System.Action<bool> onComplete)
        {
            UnityEngine.Debug.Log("UtilityService.SyncSettingsData");
            // Cleared first so the service reads as not ready during the request, and stays so if
            // the later checks fail.
            IsReady = false;

            ServiceHelper.SendPropertySetRequest("PROPERTY_COLLECTION", (bool success, GetPropertySetResponse response) =>
            {
                if (success)
                {
                    CollectionPointsModel.SetData(response.PropertySet.GetGSData("COLLECTION_POINTS"));

                    FileService.WriteTextFile(Backend.Util.Default.settingsFile, response.PropertySet.GetGSData("CONF_GLOBAL").JSON);
                    Settings.SetData(response.PropertySet.GetGSData("CONF_GLOBAL"));

                    // Subsystem states come from ScriptData, not the property set, and may be
                    // absent.
                    if (response.ScriptData != null && response.ScriptData.ContainsKey("subSystems"))
                    {
                        UpdateMaintenanceModels(response.ScriptData.GetGSDataList("subSystems"));
                    }

                    Settings.credits = response.PropertySet.GetGSData("CREDITS").GetGSDataList("credits");
                    Settings.endlessContinueCosts = response.PropertySet.GetGSData("CONF_GLOBAL").GetGSDataList("endlessContinueCost");

                    UnityEngine.Debug.Log("Settings.endlessContinueCosts " + Settings.endlessContinueCosts.Count);

                    UnityEngine.Debug.Log("credits : " + Settings.credits.Count);
                }

                // The version check runs first, so an update popup can appear even when
                // maintenance suppresses success or the request failed. If the version is current
                // and no maintenance applies, a failed request still calls back with false.
                if (HaveLatestVersion && !supressSuccess)
                {
                    IsReady = success;
                    if (onComplete != null)
                    {
                        onComplete(IsReady);
                    }
                }
            });
        }

        public void UpdateMaintenanceModels(List<GSData> data)
        {
            // Entries are keyed by their "type": a known type updates its existing model, a new
            // one gets a new model.
            int count = data.Count;
            for (int i = 0; i < count; i++)
            {
                string type = data[i].GetString("type");
                if (maintenanceModels.ContainsKey(type))
                {
                    maintenanceModels[type].UpdateData(data[i]);
                }
                else
                {
                    maintenanceModels.Add(type, new MaintenanceModel(data[i]));
                }

                // Global maintenance
                if (type == "main")
                {
                    // Each enabled "main" entry opens a buttonless warning popup and overwrites
                    // the stored reference.
                    if (maintenanceModels["main"].enabled)
                    {
                        supressSuccess = true;

                        var model = maintenanceModels["main"];
                        mainMaintPopup = PopupManager.Show(model.GetHeader(), model.GetMessage(), new PopupManager.PopupButtonData[] { }, PopupManager.PopupTypes.Warning, null) as DefaultPopup;
                    }
                    else
                    {
                        if (mainMaintPopup != null)
                        {
                            mainMaintPopup.Hide();
                        }
                        supressSuccess = false;
                    }
                }
            }
        }

        public MaintenanceModel GetMaintenanceModelOfType(string type)
        {
            if (maintenanceModels.ContainsKey(type))
            {
                return maintenanceModels[type];
            }
            return null;
        }

        public bool IsGameFunctionInMaintenance(string type)
        {
            // Types never reported by the server count as not in maintenance.
            if (!maintenanceModels.ContainsKey(type))
            {
                return false;
            }

            return maintenanceModels[type].enabled;
        }

        public SettingsModel Settings
        {
            get
            {
                // Created on first access so Settings is never null before the first sync.
                if (globalConfiguration == null)
                {
                    globalConfiguration = new SettingsModel();
                }
                return globalConfiguration;
            }
        }

        public bool HaveLatestVersion
        {
            get
            {
                // For example, latest "2.1" against installed "2.0.5" gives 2.1 > 2.0.5, so the
                // update popup is shown and false is returned.
                System.Version currentVersion = new System.Version(Settings.LatestVersion);
                System.Version installedVersion = new System.Version(Defines.FullVersion);

                if (currentVersion > installedVersion)
                {
                    DebugDraw.Log("New version detected: " + currentVersion + " (Installed: " + installedVersion + ")");
                    UnityEngine.Debug.Log("New version detected: " + currentVersion + " (Installed: " + installedVersion + ")");
                    PopupManager.Show("ID_POPUP_NEW_VERSION_AVAILABLE_HEADER", "ID_POPUP_NEW_VERSION_AVAILABLE_MESSAGE", "ID_POPUP_UPDATE_NOW", ServiceHelper.GoToStore, PopupManager.PopupTypes.Information);
                    return false;
                }
                else
                {
                    DebugDraw.Log("You have the latest version: " + installedVersion);
                    UnityEngine.Debug.Log("You have the latest version: " + installedVersion);

                    return true;
                }
            }
        }
    }
}
