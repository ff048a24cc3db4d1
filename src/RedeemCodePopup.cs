/*
 * Collects a six-character redeem code and sends it to the backend as a `REDEEM_CODE` event, then
 * reacts to the scripted result. On success it closes itself and opens the reward popup through
 * `PopupManager`. A rejected code opens a warning popup while this one stays open. The caller's
 * callback runs on every close, before the manager's close action and the base `Hide`.
 */
using System.Collections.Generic;
using GameSparks.Api.Responses;
using GameSparks.Core;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class RedeemCodePopup : PopupBase
{
    [Header("Redeem Code Popup")]
    public InputField inputField;
    public LocalizedText errorMessage;
    public UIButtonBase submitButton;
    
    private UnityAction closeAction;
    private UnityAction callback;
    
    /// <summary>
    /// Resets input, error and submit state on each show, so a reopened popup starts empty with
    /// submit disabled.
    /// </summary>
    public void ShowRedeemPopup(UnityAction callback, UnityAction closeAction)
    {
        this.callback = callback;
        this.closeAction = closeAction;
        transform.SetAsLastSibling();
		gameObject.SetActive(true);
        isShowing = true;
        inputField.text = string.Empty;
        errorMessage.gameObject.SetActive(false);
        submitButton.disabled = true;
    }

    /// <summary>
    /// Upper-cases the entry in place; submit enables once the text reaches six characters, and any
    /// edit hides a previous error.
    /// </summary>
    public void OnInputChanged(string value)
    {
        inputField.text = inputField.text.ToUpper();
        Debug.Log("Input changed to : " + inputField.text);
        submitButton.disabled = inputField.text.Length < 6;
        errorMessage.gameObject.SetActive(false);
    }

    public void OnInputComplete(string value)
    {
        // Only exactly six characters are sent; anything else shows the invalid-code message and
        // refocuses the field.
        if (inputField.text.Length == 6)
        {
            Debug.Log("Input Complete : " + inputField.text);
            SendCodeToGS();
        }
        else
        {
            errorMessage.key = "ID_REDEEM_CODE_INVALID";
            errorMessage.gameObject.SetActive(true);
            inputField.ActivateInputField();
        }
    }

    private void SendCodeToGS()
    {
        var data = new Dictionary<string, object>();
        data.Add("CODE",  inputField.text);

        // When the request itself reports failure nothing happens: the popup stays open and no
        // message is shown.
        ServiceHelper.SendEventData("REDEEM_CODE", data, (success, response) =>
        {
            if (success)
            {
                GSData result = response.ScriptData.GetGSData("result");
                Debug.Log("Response : " + response.JSONString);
                bool success1 = result.GetBoolean("success").Value;
                if (success1)
                {
                    // Closing first runs `PopupManager`'s `Hide`. Example: the counter goes from 1
                    // to 0 and the screen hides, then the reward popup raises it back to 1 and
                    // shows the screen again.
                    OnClose();
                    List<GSData> items = new List<GSData>();
                    // Without a `rewards` key the empty list makes the reward popup fall back to
                    // `descriptionSid`.
                    if (result.ContainsKey("rewards"))
                    {
                        items = result.GetGSDataList("rewards");
                    }
                    PopupManager.ShowRedeemCodeRewardPopup(result.GetString("descriptionSid"), items);
                }
                else
                {
                    string errorMessageSid = result.GetString("errorMessageSid");
                    // The warning opens on top while this popup is still counted, so the count
                    // becomes 2 when this was the only one.
                    PopupManager.Show("ID_REDEEM_CODE", errorMessageSid, PopupManager.PopupTypes.Warning);
                }
            }
        });
    }
    
    public void OnClose()
    {
        callback?.Invoke();
        closeAction?.Invoke();
        Hide();
    }
}
