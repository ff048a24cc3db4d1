using UnityEngine;
using UnityEngine.Events;
#if UNITY_IOS
using UnityEngine.iOS;
#endif

namespace Backend.Helper
{
    public class PushHelper : MonoBehaviour
    {
        #region Constructor & Destructor

        private UnityAction popupDismissedCallback;
        private bool updateHexToken = false;
        private string iOSHexToken = string.Empty;

        public PushHelper()
        {
            if (GetNotificationsEnabled())
            {
                AskForPush();
            }
        }

        #endregion

        public bool GetNotificationsEnabled()
        {
            return true;
        }

        public void ResetAppBadgeIcon()
        {
        }

        #region Internal Popup

        public void AskForMissionPushPopup(UnityAction popupDismissedCallback = null)
        {
            this.popupDismissedCallback = popupDismissedCallback;

            if (GetNotificationsEnabled() || PlayerPrefs.GetInt("missionPushAsked", 0) == 1)
            {
                CallPopupDismissedCallback();
            }
            else
            {
                PlayerPrefs.SetInt("missionPushAsked", 1);
                PlayerPrefs.Save();

                ShowInternalPushPopup("ID_POPUP_PUSH_MISSIONS_HEADER", "ID_POPUP_PUSH_MISSIONS_DESCRIPTION", "Missions");
            }
        }

        public void AskForTicketsPushPopup(UnityAction popupDismissedCallback = null)
        {
            this.popupDismissedCallback = popupDismissedCallback;

            if (GetNotificationsEnabled() || PlayerPrefs.GetInt("ticketsPushAsked", 0) == 1)
            {
                CallPopupDismissedCallback();
            }
            else
            {
                PlayerPrefs.SetInt("ticketsPushAsked", 1);
                PlayerPrefs.Save();

                ShowInternalPushPopup("ID_POPUP_PUSH_TICKETS_HEADER", "ID_POPUP_PUSH_TICKETS_DESCRIPTION", "Tickets");
            }
        }

        public void AskForChampionPushPopup(UnityAction popupDismissedCallback = null)
        {
            this.popupDismissedCallback = popupDismissedCallback;

            if (GetNotificationsEnabled() || PlayerPrefs.GetInt("championPushAsked", 0) == 1)
            {
                CallPopupDismissedCallback();
            }
            else
            {
                PlayerPrefs.SetInt("championPushAsked", 1);
                PlayerPrefs.Save();

                ShowInternalPushPopup("ID_POPUP_PUSH_CHAMPION_HEADER", "ID_POPUP_PUSH_CHAMPION_DESCRIPTION", "Champion");
            }
        }

        private void ShowInternalPushPopup(string header, string message, string imageID)
        {
            PopupManager.PopupButtonData[] buttons =
            {
                new PopupManager.PopupButtonData("ID_POPUP_OK", PushPopupOk),
                new PopupManager.PopupButtonData("ID_POPUP_NO_THANKS", PushPopupCanceled)
            };

            PopupManager.PushPopupData popupData = new PopupManager.PushPopupData(
                header,
                message,
                imageID,
                buttons);

            PopupManager.ShowPushNotificationPopup(popupData);
        }

        void PushPopupOk()
        {
            AskForPush();
            CallPopupDismissedCallback();
        }

        void PushPopupCanceled()
        {
            CallPopupDismissedCallback();
        }

        void CallPopupDismissedCallback()
        {
            if (popupDismissedCallback != null)
            {
                popupDismissedCallback();
                popupDismissedCallback = null;
            }
        }

        #endregion

        public void AskForPush()
        {
        
        }

        /// <summary>
        /// Unregister On Logout
        /// </summary>
        public void UnRegisterNotifications()
        {
            PlayerPrefs.SetInt("missionPushAsked", 0);
            PlayerPrefs.SetInt("ticketsPushAsked", 0);
            PlayerPrefs.SetInt("championPushAsked", 0);
            PlayerPrefs.Save();
        }
    }
}
