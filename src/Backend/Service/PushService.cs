using GameSparks.Api.Requests;
using UnityEngine;

namespace Backend.Service
{
    /// <summary>
    /// Registers this device for push notifications with the backend once services are ready. The push ids
    /// the backend already holds come with LOAD_PLAYER (UserModel push keys); PushHelper does the device part.
    /// </summary>
    public class PushService
    {
        public void SetupPushNotifications()
        {
            Helper.PushHelper pushHelper = Services.PushHelper;
            if (!pushHelper.GetNotificationsEnabled())
            {
                return;
            }

            // This platform gives no push token of its own, so the device's id stands for it.
            string pushId = SystemInfo.deviceUniqueIdentifier;
            if (Services.UserService.User.PushKeyRegistered(pushId))
            {
                return;
            }

            new PushRegistrationRequest()
                .SetDeviceOS(Application.platform == RuntimePlatform.IPhonePlayer ? "IOS" : "FCM")
                .SetPushId(pushId)
                .Send(response =>
                {
                    if (response.HasErrors)
                    {
                        ServiceErrorManager.HandleResponseError(response);
                        return;
                    }
                    Services.UserService.User.AddPushKey(pushId);
                });
        }
    }
}
