/*
 * Shows the inbox screen with two tabs, inbox and messages, and switches between their panels
 * through the tab holder. subPageId picks the tab selected when the screen opens: Hide resets it
 * to inbox, and ShowMessages sets it to messages before selecting.
 */
using UnityEngine;

using static Backend.Services;

public class InboxScreen : ScreenBase
{
    [Header("Panels Screen")]
    public ProfilePanel profilePanel;
    public InboxPanel inboxPanel;
    public MessagesPanel messagesPanel;

    public TabHolder tabHolder;
    private string activeTab = string.Empty;

    // Defines which tab to show if the floating "Messages" button is clicked
    [HideInInspector]
    public string subPageId = "inbox";

    /// <summary>
    /// Hides the screen first so it starts closed, and registers OnTabChanged only after the tab
    /// holder is initialized.
    /// </summary>
    public override void Init()
    {
        base.Init();
        Hide();
        inboxPanel.Init();
        messagesPanel.Init();
        tabHolder.Init();
        tabHolder.selectionCallback = OnTabChanged;
    }

    /// <summary>
    /// The instant argument is ignored, because the base screen is always shown with false.
    /// </summary>
    public override void Show(bool instant = false)
    {
        base.Show(false);
        tabHolder.gameObject.SetActive(true);
        tabHolder.SetSelected(subPageId, true);
        Debug.Log("Showing inbox");

        profilePanel.header.key = "ID_INBOX";
    }

    public void ShowMessages()
    {
        base.Show(false);
        tabHolder.gameObject.SetActive(true);
        subPageId = "messages";

        tabHolder.SetSelected(subPageId, true);

        // if so, do not show it again
        MessagesService.showAtStartUp = false;
    }

    public override void Hide(bool instant = false)
    {
        base.Hide(instant);
        inboxPanel.Hide(instant);
        messagesPanel.Hide(instant);
        tabHolder.CleanUp();

        subPageId = "inbox";
    }

    public override void OnClose()
    {
        Hide();
    }

    /// <summary>
    /// Both panels are hidden first so that only one is shown; any ID other than messages falls
    /// back to the inbox panel.
    /// </summary>
    void OnTabChanged(string screen)
    {
        activeTab = screen;

        inboxPanel.Hide();
        messagesPanel.Hide();

        Debug.Log("Inbox tab changed");
        switch (screen)
        {
            case "messages":
                messagesPanel.Show();
                break;
            default:
                inboxPanel.Show();
                break;
        }
    }

    public void RefreshButtonHaveNewContent()
    {
        tabHolder.SetHaveNewContent("inbox", MessagesService.haveUnreadInboxMessages);
        tabHolder.SetHaveNewContent("messages", MessagesService.haveUnreadMessages);

        profilePanel.UpdateHighlights();
    }
}
