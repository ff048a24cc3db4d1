/*
 * Hosts three pages behind tabs and picks which one is visible: the friends tab shows the friends
 * page when Facebook is linked and the not-connected page otherwise, while the invite tab shows
 * the invite page. Show resets to the friends tab, and a successful Facebook link re-applies the
 * current tab.
 */
using GameSparks.Api.Responses;
using GameSparks.Api.Messages;
using Backend.Service;
using UnityEngine;
using UnityEngine.UI;

public class PlayWithFriendsPanel : ScreenBase {

    [Header("Play With Friends Panel")]
    public FacebookNotConnectedPage notConnectedPage;
    public FriendsPage friendsPage;
    public InvitePage invitePage;

    public TabHolder tabHolder;

    public override void Init()
    {
        base.Init();

        tabHolder.selectionCallback = SelectionChanged;
        tabHolder.Init();

        notConnectedPage.Init();
        notConnectedPage.faceBoockConnectedCallback = FacebookConnected;
        friendsPage.Init();
        invitePage.Init();
    }
        
    public override void Show(bool instant = false)
    {
        base.Show(instant);

        if (Backend.Services.AuthService.HasFacebookAuthentication)
        {
            notConnectedPage.Hide();
            friendsPage.Show();
        }
        else
        {
            notConnectedPage.Show();
            friendsPage.Hide();

        }

        invitePage.Hide();

        tabHolder.SetSelected("friends");
    }

    public override void OnClose()
    {
        base.OnClose();
    }
        
    void SelectionChanged (string id)
    {
        bool notConnectedPageShowing = false;
        bool friendsPageShowing = false;
        bool invitePageShowing = false;


        // An id other than these two cases leaves all three pages hidden.
        switch (id)
		{
			case "friends":

				if (Backend.Services.AuthService.HasFacebookAuthentication) 
				{
					friendsPageShowing = true;
				} 
				else 
				{
					notConnectedPageShowing = true;
				}

				break;

			case "invite":
				invitePageShowing = true;
				break;
		}

        notConnectedPage.showing = notConnectedPageShowing;
        friendsPage.showing = friendsPageShowing;
        invitePage.showing = invitePageShowing;
    }

    void FacebookConnected ()
    {
        // Re-running the current tab switches the friends tab from the not-connected page to the
        // friends page once linked.
        SelectionChanged(tabHolder.selectedId);
    }
}
