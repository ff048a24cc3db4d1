/*
 * Holds a maintenance notice: whether it is enabled, its type, header and message, filled field by
 * field from server data or set directly. The getters substitute defaults when header or message
 * is null or empty: built-in English text before the localization service is ready, and a
 * localization key after it.
 */
using System;
using Backend.Helper;
using GameSparks.Core;
using static Backend.Services;
using UnityEngine;

namespace Backend.Model
{
    [Serializable]
    public class MaintenanceModel
    {
        public MaintenanceModel() {}

        public MaintenanceModel(GSData data)
        {
            UpdateData(data);
        }
        
        public MaintenanceModel(string type, bool enabled, string header,string message)
        {
            this.type = type;
            this.enabled = enabled;
            this.header = header;
            this.message = message;
        }
        
        /// <summary>
        /// The parameterless constructor yields a disabled notice with empty texts, which the
        /// getters then replace with defaults.
        /// </summary>
        public bool enabled = false;
        public string type = string.Empty;
        public string header = string.Empty;
        public string message = string.Empty;

        /// <summary>
        /// Only keys that are present overwrite fields, so a partial update keeps earlier values.
        /// data must not be null, and enabled must hold a boolean because its Value is read.
        /// </summary>
        public void UpdateData(GSData data)
        {
            if (data.ContainsKey("type"))
            {
                this.type = data.GetString("type");
            }
            if (data.ContainsKey("enabled"))
            {
                this.enabled = data.GetBoolean("enabled").Value;
            }
            if (data.ContainsKey("header"))
            {
                this.header = data.GetString("header");
            }
            if (data.ContainsKey("message"))
            {
                this.message = data.GetString("message");
            }
        }

        public string GetHeader()
        {
            if (String.IsNullOrEmpty(header))
            {
                if (LocalizationService.IsReady == false)
                    return "MAINTENANCE";
                return "ID_ERROR_MAINTENANCE_HEADER";
            }
            return header;
                }
        public string GetMessage()
        {
            if (String.IsNullOrEmpty(message))
            {
                if (LocalizationService.IsReady == false)
                    return "The game is under maintenance. Please check back later. We apologize for any inconvenience this may cause.";
                return "ID_ERROR_MAINTENANCE_GENERIC_DESCRIPTION";
            }
            return message;
        }
    }
}
