using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Backend.Model;
using static Backend.Services;

public class MixedContentScreen : ScreenBase {
    public GameObject content;
    public LocalizedText header;
    public GameObject mixedContentPrefab;
    public ScrollRect listScrollRect;
    public GameObject scrollBar;


    [Header("Holders")]
    public GameObject listHolder;
    public GameObject spinnerHolder;

    [Header("Content Header")]
    public GameObject contentHeaderObject;
    public LocalizedText contentHeaderText;
    public Image contentHeaderIcon;

    [Header("Claimable Items")]
    public GameObject bottomClaimContent;
    public TextButton claimButton;
    public LocalizedText claimButtonText;
    public RewardHolder rewardHolder;

    private MessageModel messageData;
    
    private int waitingForImages;

    private List<GameObject> messages = new List<GameObject>();

    private Action<Action> claimCallback;

    private List<RewardModel> rewards;

    private RectTransform bottomContentRT;
    private Vector2 bottomContentStartSize;

    #region Public
    public override void Init() {
        base.Init();

        Hide(false);

        bottomContentRT = bottomClaimContent.GetComponent<RectTransform>();
        bottomContentStartSize = bottomContentRT.sizeDelta;

        UIEvents.showMixedContentPopupEvent += OpenScreen;
    }

    /// <summary>
    /// Opens the message viewer. Passing a rewards list, even an empty one, is what turns on the
    /// bottom claim section. A null list leaves that section hidden.
    /// </summary>
    public void OpenScreen(MessageModel message, string headerSid, string contentHeaderSid = null, List<RewardModel> rewards = null, Action<Action> callback = null) {
        claimCallback = callback;
        this.rewards = rewards;

        messageData = message;

        header.key = headerSid;

        // Change texts in content header.
        if (contentHeaderSid != null) {
            contentHeaderObject.SetActive(true);
            contentHeaderText.key = contentHeaderSid;
        }
        else {
            contentHeaderObject.SetActive(false);
        }

        // Change icon in content header.
        DateTime now = DateTime.Now;
        DateTime endTime = DateTime.Now;
        if(message.endTime != null) endTime = (DateTime)message.endTime;
        TimeSpan timeLeft = endTime.Subtract(now);
        // If under one whole day remains but the time has not run out, a day is added so the
        // reward holder is shown 1 rather than 0. For example, 5 hours left becomes 1 day 5 hours,
        // which reads as 1 day.
        if (timeLeft.Days == 0 && timeLeft.TotalSeconds > 0){
            timeLeft = timeLeft.Add(new TimeSpan(1, 0, 0, 0));
        }

        if (message.type == "inbox") contentHeaderIcon.sprite = IconData.GetSprite(IconData.UiIconCollections.Icons, "INBOX");
        else contentHeaderIcon.sprite = IconData.GetSprite(IconData.UiIconCollections.Icons, "MESSAGES");

        contentHeaderIcon.SetNativeSize();

        rewardHolder.SetData(rewards, timeLeft.Days, message.claimed);

        bottomClaimContent.SetActive(false);

        if (rewards != null) { // rewards are supposed to be set only when this "screen" should have a claim button, so showing bottom part.
            
            bottomClaimContent.SetActive(true);

            // These are bottom offsets for the list and scrollbar. 246 leaves room for the reward
            // row and claim button, and 146 leaves room for the button alone.
            float oldHeight = 246;

            if (rewards.Count <= 0) {
                oldHeight = 146;
            }

            RectTransform rt = listScrollRect.transform as RectTransform;
            rt.offsetMin = new Vector2(rt.offsetMin.x, oldHeight);
            RectTransform bt = scrollBar.transform as RectTransform;
            bt.offsetMin = new Vector2(bt.offsetMin.x, oldHeight);

            // This reads the message's own rewards, not the rewards argument, so the button text
            // depends on what the message holds.
            if (message.claimed == true || message.rewards.Count == 0) {
                claimButtonText.key = "ID_CLOSE";
            } else {
                claimButtonText.key = "ID_CLAIM_AND_CLOSE";
            }
        } else {
            bottomClaimContent.SetActive(false);
        }

        // This must run before CheckIfContentShouldShow. The waiting count has to be raised first,
        // or the content would be built before the images arrive.
        DownloadMissingImages();
        CheckIfContentShouldShow();
        Show();
    }

    /// <summary>
    /// The button stays disabled until the callback calls CloseThis. A callback that never calls it
    /// leaves the button disabled.
    /// </summary>
    public void ClaimButtonCallback() {
        // Call the callback given to us (or not, if it is null or doesn't exist) and give it a callback to this screen's close function.
        // The callback we give it needs to enable the button when this screen has been closed. This ensures the button is always pressable again.
        if (claimCallback != null) {
            claimButton.disabled = true;
            claimCallback(CloseThis);
        }
    }

    // The buttons might update this screen in the background, but we need just this screen to close. This is a lightweight way of doing this.
    public void CloseThis() {
        claimButton.disabled = false;
        Hide(false);
    }
    #endregion 

    #region Images

    public void DownloadMissingImages() {
        // Only Image entries are counted. Each image that is not yet on the device adds one to
        // waitingForImages and takes one off when its load callback runs.
        List<MixedContentModel> imagesToDownload = messageData.message.FindAll(item => item.type == MixedContentModel.MixedContentType.Image);

        if (imagesToDownload.Count > 0) {
            imagesToDownload.ForEach(item => {
                // Only load the image if it isn't already saved on the device.
                if (!MessagesService.HaveMessageImage(item.value)) {
                    waitingForImages++;
                    MessagesService.LoadMessageImages(item.value, () => {
                        waitingForImages--;
                        CheckIfContentShouldShow();
                    });
                }
            });
        }
    }

    public void CheckIfContentShouldShow() {
        // Content is built only when the count is exactly zero. Each finished load calls this
        // again, so the last image to arrive is what builds the content.
        if (waitingForImages == 0) {
            CreateContent();
            listHolder.SetActive(true);
            spinnerHolder.SetActive(false);
            scrollBar.SetActive(true);
            // Handle the claimable items section.
            if (rewards != null) { 
                bottomClaimContent.SetActive(true);

                if (rewards.Count == 0) {
                    rewardHolder.gameObject.SetActive(false);
                    Vector2 newSize = bottomContentStartSize;
                    // With an empty reward list the reward row is hidden, and the bottom panel is
                    // 100 shorter than its starting size.
                    newSize.y -= 100;
                    bottomContentRT.sizeDelta = newSize;
                }
                else {
                    rewardHolder.gameObject.SetActive(true);
                    bottomContentRT.sizeDelta = bottomContentStartSize;
                }
            }
        }
        else {
            listHolder.SetActive(false);
            spinnerHolder.SetActive(true);
            scrollBar.SetActive(false);
            bottomClaimContent.SetActive(false);
        }
    }
    #endregion

    #region private

    public void CreateContent() {
        // This scrolls back to the top and replaces the earlier instance, so reopening the screen
        // never stacks old content.
        listScrollRect.verticalNormalizedPosition = 1;
        
        for (int i = 0; i < messages.Count; i++)
        {
            Destroy(messages[i]);
        }
        messages.Clear();

        GameObject msg = Instantiate(mixedContentPrefab, content.transform, false);
        messages.Add(msg);
        MixedContent mixedContent = msg.GetComponent<MixedContent>();
        mixedContent.SetData(messageData.message);
        mixedContent.SetPadding(10);
        mixedContent.SetSpacing(10);
    }

    // Shows the message.
    public void Show() {
        base.Show(false);
    }

    // Called when the popup is being closed. Without rewards the claim callback handles the closing, otherwise the screen is hidden.
    public override void OnClose() {
        // This reads the message's rewards. When there are none, closing goes through the claim
        // callback just as the claim button does. Without a callback, the screen is hidden.
        if (messageData.rewards.Count == 0) {
            if (claimCallback != null) {
                claimButton.disabled = true;
                claimCallback(CloseThis);
            }
            else {
                Hide(false);
            }
        }
        else {
            Hide(false);
        }
    }

    #endregion
}
