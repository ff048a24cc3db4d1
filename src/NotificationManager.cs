using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// Crew toasts show only in the LockerRoom state on a screen accepted by isValidScreen. Otherwise
/// they are queued and replayed when the game state or screen changes.
/// </summary>
public class NotificationManager : ScreenBase
{
    [Header("Notification Manager")]
    public GameObject dialogueBoxHolderPrefab;
    public GameObject dialogueBoxPrefab;
    public RectTransform holder;

    public class NotificationData
    {
        /// <summary>
        /// Duplicates are checked only against the queue, not against toasts already on screen.
        /// </summary>
        public string id;                        // notification id.  Used to make sure we don't show duplicate notifications.
        public string imageId;                   // sprite name of image to show
        public string header;                    // text to put in header of notification
        public string message;                   // text to put in message area of notification
        public int messageFontSize;              // custom message font size
        public Color headerColor;                // color of text in header of notification
        public UnityAction<string> callback;     // callback to be fired when notification is tapped
        public bool invokeAutoHideCallback;      // callback should be invoked when notification automatically hides.
        public bool alignLeft;                   // Whether to align text left or center
        public bool flipImage;                   // should the image be flipped

        public NotificationData() { }

        public NotificationData(string id, string imageId, string header, string message, UnityAction<string> callback, Color headerColor, bool alignLeft = false, int messageFontSize = 20, bool invokeAutoHideCallback = false, bool flipImage = true)
        {
            this.id = id;
            this.imageId = imageId;
            this.header = header;
            this.message = message;
            this.headerColor = headerColor;
            this.callback = callback;
            this.alignLeft = alignLeft;
            this.messageFontSize = messageFontSize;
            this.invokeAutoHideCallback = invokeAutoHideCallback;
            this.flipImage = flipImage;
        }
    }

    static NotificationManager instance;                                                               // Singleton

    List<NotificationData> notificationQueue = new List<NotificationData>();                           // queue of notifications to display later

    // Initialize the object
    public override void Init()
    {
        base.Init();

        GameEvents.gameStateEvent += OnGameStateEvent;
        UIEvents.showUIScreenEvent += OnShowUIScreenEvent;
        instance = this;
        showing = false;
    }

    void OnShowUIScreenEvent(UIEvents.UIScreen uiScreen)
    {
        ShowQueuedNotifications();
    }

    void OnGameStateEvent(GameManager.State state)
    {
        ShowQueuedNotifications();
    }

	// Launcers the queued notification after delay defined below
	void ShowQueuedNotifications()
    {
		// The same test as ShowNotificationInternal. So each replayed item takes the display
		// branch and never appends to the list being iterated, and Clear then empties it.
		if( GameManager.GameState == GameManager.State.LockerRoom && isValidScreen() )
        {
			int queueCount = notificationQueue.Count;
            if( queueCount > 0 )
            {
				for (int i = 0; i < queueCount; i++)
				{
					// Staggers queued toasts: the first shows after 1.2 s, then 1.4 s, 1.6 s and
					// so on.
					ShowNotificationInternal(notificationQueue[i], 1.0f + (i + 1) * 0.2f);
				}
				
				notificationQueue.Clear();
			}
		}
	}

    /// <summary>
    /// Displays a notification, and invokes the provided callback if the user taps on it.
    /// </summary>
    /// <param name="id">internal id of the notification to prevent duplicates</param>
    /// <param name="character">Type of crewmember that is showing his face</param>
    /// <param name="message">Body of message</param>
    /// <param name="callback">callback to be invoked on tap</param>
    /// <param name="invokeAutoHideCallback">whether the callback should be fired when the notification auto-hides</param>
    public static void ShowNotification(string id, CrewMemberType character, string message, UnityAction<string> callback = null, bool invokeAutoHideCallback = false )
    {
        CrewStyleData crewData = CrewStyleDataModel.GetDataByMemberID(character);
        // Crew toasts always use font size 20 and a flipped face image.
        ShowNotification(id, crewData.faceImageID, crewData.memberNameSid, message, callback, crewData.descriptionColor, 20, invokeAutoHideCallback, true);
    }

    /// <summary>
    /// Displays a notification, and invokes the provided callback if the user taps on it.
    /// </summary>
    /// <param name="id">internal id of the notification to prevent duplicates</param>
    /// <param name="imageId">image id of notification pic/face</param>
    /// <param name="header">header text for notification title</param>
    /// <param name="message">Body of message</param>
    /// <param name="callback">callback to be invoked on tap</param>
    /// <param name="invokeAutoHideCallback">whether the callback should be fired when the notification auto-hides</param>
    public static void ShowNotification(string id, string imageId, string header, string message, UnityAction<string> callback, Color headerColor, int messageFontSize = 20, bool invokeAutoHideCallback = false, bool flipImage = false)
    {
        // alignLeft is always false through this entry point.
        instance.ShowNotificationInternal(new NotificationData(id, imageId, header, message, callback, headerColor, false, messageFontSize, invokeAutoHideCallback, flipImage));
    }

    /// <summary>
    /// Displays a notification with the specified data
    /// </summary>
    /// <param name="data">Notification data to display</param>
    /// <param name="delay">Display delay</param>
    protected void ShowNotificationInternal(NotificationData data, float delay = 0.0f)
    {
        // check to see if a message is queued
        if (GameManager.GameState == GameManager.State.LockerRoom && isValidScreen())
        {
            showing = true;
            // Each toast gets its own holder with the box as its first child.
            // DismissAllNotificationsInternal relies on that order, and the box gets the holder's
            // LayoutElement.
            GameObject go = Instantiate(dialogueBoxHolderPrefab, holder, false);
            GameObject monthGo = Instantiate(dialogueBoxPrefab, go.transform, false);
            DialogueBox db = monthGo.GetComponent<DialogueBox>();
            db.Init();
            db.SetData(data);
            db.holderLayoutElement = go.GetComponent<LayoutElement>();
            db.Show(delay);
            // Every toast shown is given a 5 s auto-hide, whatever its show delay.
            db.SetAutoHide(5.0f);
        }
        else
        {
            // Check for duplicates
            if (notificationQueue.FindAll(oFind => oFind.id == data.id).Count > 0) return;

            notificationQueue.Add(data);
        }
    }

    public static void DismissAllNotifications()
    {
        instance.DismissAllNotificationsInternal();
    }

    protected void DismissAllNotificationsInternal()
    {
        // Inactive holders are skipped. Child 0 is the DialogueBox placed there when the toast was
        // created.
        foreach (RectTransform holderRect in holder)
        {
            if (holderRect.gameObject.activeSelf)
            {
                DialogueBox db = holderRect.GetChild(0).GetComponent<DialogueBox>();

                if (db != null)
                {
                    db.HideHorizontally(0.4f);
                }
            }
        }
    }

	/// <summary>
	/// Seven screens allow toasts; any other screen, including one added to the enum later, returns
	/// false. The two switches give the same result as one.
	/// </summary>
	protected bool isValidScreen()
	{
		UIEvents.UIScreen currScreen = UIEvents.currScreen;
        switch (currScreen)
        {
            case UIEvents.UIScreen.PlayMenu:
			case UIEvents.UIScreen.TournamentScreen:
			case UIEvents.UIScreen.PlayWithFriendsScreen:
			case UIEvents.UIScreen.EventsScreen:
                {
                    return true;
                }

            default:
				break;
        }
        switch (currScreen)
        {
            case UIEvents.UIScreen.LockerRoomScreen:
            case UIEvents.UIScreen.CareerScreen:
            case UIEvents.UIScreen.CrewScreen:
                {
                    return true;
                }

            default:
                break;
        }
        return false;
	}
}
