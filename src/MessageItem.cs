/*
 * Shows one message row and handles claiming it. SetData binds a message: it localizes and trims
 * the header and description, works out the days left before the message ends, chooses the icon
 * and the open or claimed button, and rebuilds the reward holder. ShowMessage claims an inbox
 * message directly. For other messages it opens a popup and, if the message is unclaimed, claims
 * it when the popup is dismissed. After a claim the service's message list is replaced and
 * refreshFunction, the callback set by the row's owner, rebuilds the list.
 */
using UnityEngine;
using UnityEngine.UI;
using Backend.Model;
using Backend.Service;
using GameSparks.Core;
using GameSparks.Api.Responses;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class MessageItem : MonoBehaviour
{
    public Text debugText;
    public LocalizedText header;
    public LocalizedText description;

    public Image icon;

    public TextButton openButton;
    public GameObject openButtonClaimed;
	public LocalizedText openButtonText;

    public GameObject itemRewardPrefab;

	public GameObject newContentIcon;

	public LayoutElement layoutElement;

	public GameObject rewardHolderContainer;
	public GameObject rewardHolderPrefab;

	GameObject rewardHolderGameObject;
	RewardHolder rewardHolderComponent;

	private MessageModel message;

	private GameObject currencyRewardHolder;

	/// <summary>
	/// Assigned by the owning list when the row is created; a claim calls it without a null check.
	/// </summary>
	public Action refreshFunction;

	public void SetData(MessageModel _message)
	{
		message = _message;

		if (Defines.DebugMode) 
        {
			debugText.text = message.id.ToString ();
		} 
        else 
        {
			debugText.gameObject.SetActive (false);
		}

		header.localize = true;
		header.key = message.header;

		description.localize = true;
		MixedContentModel content = message.GetFirstText ();

		if (content != null) 
        {
			if (content.includesParams) 
            {
				description.parameters = content.parameters;
			}
			description.key = content.value;
		}
		else 
        {
			// A message with no text part gets the key "EMPTY".
			description.key = "EMPTY";
		}

        header.localize = false;

        // Removes anything between angle brackets, so markup such as <b> does not appear in the
        // row.
        header.text = Regex.Replace(header.text, "<[^>]*>", string.Empty);
	

        if (header.text.Length > 35)
        {
            Debug.Log("trunc: " + header.text);
            // A header longer than 35 characters keeps its first 35 and gains "...", so 40
            // characters become 38.
            header.text = header.text.Remove(35) + "...";
            Debug.Log("trunc: " + header.text);
        }

        description.localize = false;

        description.text = Regex.Replace(description.text, "<[^>]*>", string.Empty);

        if(description.text.Length > 110)
        {
            // The description is cut the same way at 110 characters.
            description.text = description.text.Remove(110) + "...";
        }

        DateTime timeNow = DateTime.Now;
		DateTime timeEndCheck = DateTime.Now;

		// Without an end time the end check stays at the current time, so the span is close to
		// zero.
		if (message.endTime != null) {
			timeEndCheck = (DateTime)message.endTime;
		}

		TimeSpan time = timeEndCheck.Subtract(timeNow);

		// A positive span of less than a day counts as one day: 5 hours left gives Days 0, which
		// becomes 1.
		if(time.Days == 0 && time.TotalSeconds > 0) {
			time = time.Add(new TimeSpan(1, 0, 0, 0));
		}

		// Button state is reset first because the list adapter reuses this row for other messages.
		openButton.gameObject.SetActive (false);
		openButton.disabled = false;
		openButtonClaimed.SetActive (false);

		if (message.type == "inbox") {
			
            openButtonText.key = "ID_CLAIM";

            icon.sprite = IconData.GetSprite(IconData.UiIconCollections.Icons, "INBOX");
        }
        else {
            icon.sprite = IconData.GetSprite(IconData.UiIconCollections.Icons, "MESSAGES");
        }

        icon.SetNativeSize();

        // A claimed "messages" item shows only the claimed marker. Any other message shows the
        // open button, which is disabled for a claimed inbox item so it cannot be claimed twice.
        if (message.claimed && message.type == "messages") 
        {
			openButtonClaimed.SetActive (true);
		} 
        else 
        {
			openButton.gameObject.SetActive (true);

			if (message.claimed && message.type == "inbox") 
            {
				openButton.disabled = true;
			}
		}

		// The previous message's reward holder is removed, and a new one is built only when this
		// message has rewards.
		Destroy (rewardHolderGameObject);

		if (message.rewards.Count > 0) 
        {
			rewardHolderGameObject = Instantiate(rewardHolderPrefab, rewardHolderContainer.transform, false);
			rewardHolderComponent = rewardHolderGameObject.GetComponent<RewardHolder> ();

			rewardHolderComponent.SetData (message.rewards, time.Days, message.claimed);
		}

		// The new-content marker stays on until the message is claimed.
		newContentIcon.SetActive (!message.claimed);
    }

	public void ShowMessage()
	{
		if (message.type == "inbox") 
        {
			if (!message.claimed) 
            {
				Dictionary<string, object> sendData = new Dictionary<string, object> ();
				sendData.Add ("id", message.id);

				// Sends the MESSAGE_CLAIM event with the message id. The response carries the full
				// message list, which replaces the service data before the list is rebuilt.
				ServiceHelper.SendEventData ("MESSAGE_CLAIM", sendData, (success, response) => 
					{
                        Backend.Services.MessagesService.SetData(response.ScriptData.GetGSDataList("messages"));

                        refreshFunction();
					}
				);
			}
		}
        else 
        {
			if (message.claimed) 
            {
				// Claimed messages only reopen the popup, and dismissing it just hides it.
				UIEvents.InvokeShowMixedContentPopupEvent (message, "ID_MESSAGES", message.header, message.rewards, (HideFunction) => 
                    {
                        HideFunction();
                    }
                );
			} 
            else 
            {
				UIEvents.InvokeShowMixedContentPopupEvent (message, "ID_MESSAGES", message.header, message.rewards, (HideFunction) => 
                {
                        Dictionary<string, object> sendData = new Dictionary<string, object>();
                    sendData.Add("id", message.id);
                    // The popup stays until the claim response arrives; it is hidden only after
                    // the data is replaced and the list is refreshed.
                    ServiceHelper.SendEventData("MESSAGE_CLAIM", sendData, (success, response) =>
                    {
                        Backend.Services.MessagesService.SetData(response.ScriptData.GetGSDataList("messages"));
                        refreshFunction();
                        HideFunction();

                    });
                }
                );
            }
		}
	}
}
