using UnityEngine;
using UnityEngine.UI;
using Backend;
using static Backend.Services;

/// <summary>
/// Name select row in settings screen. This row indicated what service we are connected with
/// and to change name and such. It can be connected to some external service, or its a
/// Game connected profile. That means it has no name stored in service.
/// </summary>
public class NameSelectRow : MonoBehaviour {

   
    public Image icon;                      // Icon for what service we are connected to
    public Text nameLabel;                  // User name stored in service
    public LocalizedText fromServiceLabel;  // Description of what service we are connected to
    public LocalizedText notConnectedToServiceLabel;    // if not connected to service this shows instead
    public UIButtonBase changeButton;       // button to change name
    public GameObject connectedHolder;      // holds settings that is only visable when we are connected

    
    /// <summary>
    /// Set by the holder on each SetData; true disables every row while a name change runs, false
    /// enables them again.
    /// </summary>
    System.Action<bool> disableAllRowsCallback;
    /// <summary>
    /// Only assigned in the connected branch, so a row set as not connected keeps whatever name an
    /// earlier call stored.
    /// </summary>
    string displayName;                     // Cashed name from the external service

    /// <summary>
    /// Update this row base on the data we get when checking external services
    /// </summary>
    /// <param name="data"> data about the exter nal service</param>
    /// <param name="disableAllRowsCallback"> any needed callback</param>
    public void SetData(NameSelectorHolder.RowData data, System.Action<bool> disableAllRowsCallback) {
        // Replaced on every call, so only the holder from the latest SetData is notified.
        this.disableAllRowsCallback = disableAllRowsCallback;
        icon.sprite = GetIconForType(data.type);
        icon.SetNativeSize();

        if (data.connected) {
            // we are connected with this service, show name and options
            displayName = data.name;
            nameLabel.text = displayName;
            fromServiceLabel.key = GetDescriptionFromType(data.type);
            notConnectedToServiceLabel.gameObject.SetActive(false);
            connectedHolder.SetActive(true);
        }
        else {
            // not connected, show connection button
            notConnectedToServiceLabel.gameObject.SetActive(true);
            notConnectedToServiceLabel.key = GetNotConnectedFromType(data.type);
            connectedHolder.SetActive(false);
        }
    }

    /// <summary>
    /// Get the right icon from a service type
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    Sprite GetIconForType(ServiceHelper.ExternalService type) {
        // Fallback icon for any service type the switch does not list.
        string iconId = "zl_icon";
        switch (type) {
            case ServiceHelper.ExternalService.Facebook:
                iconId = "facebook_icon";
                break;
            case ServiceHelper.ExternalService.GameCenter:
                iconId = "gameCenter_icon";
                break;
            case ServiceHelper.ExternalService.GooglePlay:
                iconId = "GooglePlay_icon";
                break;
            case ServiceHelper.ExternalService.IxritecLegends:
                iconId = "zl_icon";
                break;
        }
        return IconData.GetSprite(IconData.UiIconCollections.Icons, iconId);
    }

    /// <summary>
    /// Get the right description depending on connection
    /// </summary>
    /// <param name="type"> service type</param>
    /// <returns>loc key on description</returns>
    string GetDescriptionFromType(ServiceHelper.ExternalService type) {
        switch (type) {
            case ServiceHelper.ExternalService.Facebook: return "ID_FROM_FACEBOOK_SERVICE";
            case ServiceHelper.ExternalService.GameCenter: return "ID_FROM_GAME_CENTER_SERVICE";
            case ServiceHelper.ExternalService.GooglePlay: return "ID_FROM_GOOGLE_PLAY_SERVICE";
            // The game's own profile and any unlisted type share the game service description key.
            case ServiceHelper.ExternalService.IxritecLegends: default:
                return "ID_FROM_GAME_SERVICE";
        }
    }

    /// <summary>
    /// Descripion when we are not connected
    /// </summary>
    /// <param name="type"> which external service</param>
    /// <returns> loc key to string</returns>
    string GetNotConnectedFromType(ServiceHelper.ExternalService type) {
        switch (type) {
            case ServiceHelper.ExternalService.Facebook: return "ID_NOT_CONNECTED_FACEBOOK_SERVICE";
            case ServiceHelper.ExternalService.GameCenter: return "ID_NOT_CONNECTED_GAME_CENTER_SERVICE";
            case ServiceHelper.ExternalService.GooglePlay: return "ID_NOT_CONNECTED_GOOGLE_PLAY_SERVICE";
            // The game service and unlisted types get the same key GetDescriptionFromType returns
            // for them.
            case ServiceHelper.ExternalService.IxritecLegends: default:
                return "ID_FROM_GAME_SERVICE";
        }
    }

    /// <summary>
    /// disable a row. this is called from nameselectorholder. we are not allowed to change names from two service at once
    /// </summary>
    /// <param name="disable">true to disable, false to enable</param>
    public void DisableButton(bool disable) {
        changeButton.disabled = disable;
    }

    /// <summary>
    /// Rows are disabled before the request goes out, so no second name change can start from
    /// another row while this one waits on AuthService.
    /// </summary>
    public void OnChangeName() {
        if (disableAllRowsCallback != null) {
            disableAllRowsCallback(true);
        }
        ChangeName();
    }

    void ChangeName() {
        AuthService.SetDisplayName(displayName, OnChangedName);
    }
    void ChangeNameCanceled() {
        if (disableAllRowsCallback != null) {
            disableAllRowsCallback(false);
        }
    }
    /// <summary>
    /// The success flag is not read; rows are enabled again whether the change worked or not.
    /// </summary>
    void OnChangedName(bool success) {
        if (disableAllRowsCallback != null) {
            disableAllRowsCallback(false);
        }
    }
}
