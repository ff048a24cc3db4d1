/*
 * Shows the player's registered friends: each Show requests the friend list and passes the display
 * names, in response order, to the list view. Show also makes separate requests that only log
 * registered friends with their online state and invitable friends. Init must run first so the
 * list view's adapter exists.
 */
using GameSparks.Api.Responses;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;


public class FriendsPage : ScreenBase {

    [Header("Play Menu")]
    public ConnectedFriendsList listView;

    public override void Init()
    {
        base.Init();
        listView.Init();
    }

    public override void Show(bool instant = false)
    {
        base.Show(instant);

        UpdateConnecteFriendsList();
        PrintFriendsList();
    }
        
    public void UpdateConnecteFriendsList ()
    {

        ServiceHelper.GetRegisteredFriendsList((bool success, ListGameFriendsResponse response) =>
        {
            // On failure the list keeps whatever it showed before.
            if (success)
            {
                Debug.Log("Listing registered friends...");
                List<string> friendNames = new List<string>();

                foreach (ListGameFriendsResponse._Player _player in response.Friends)
                {
                    Debug.Log(_player.DisplayName);
                    friendNames.Add(_player.DisplayName);
                }
                listView.UpdateData(friendNames.ToArray());
            }
        });
    }
        
    /// <summary>
    /// Only logs; no invite is sent.
    /// </summary>
    public void OnInviteFriends ()
	{
        Debug.Log("Invite friends stubb function");
	}

	/// <summary>
	/// Only logs; nothing is shared.
	/// </summary>
	public void OnShareTheGame ()
	{
        Debug.Log("Share The game stubb function");
	}

	void PrintFriendsList ()
	{

		#pragma warning disable 0618
		ServiceHelper.GetRegisteredFriendsList ((bool success, ListGameFriendsResponse response) =>
		{
			if (success)
			{
				Debug.Log ("Listing registered friends...");
				foreach (ListGameFriendsResponse._Player _player in response.Friends)
				{
					Debug.Log ("- " + _player.DisplayName + ", Online: " + _player.Online);
				}
			}
		});

		ServiceHelper.GetInvitableFriendsList ((bool success, ListInviteFriendsResponse response) =>
		{
			if (success)
			{
				Debug.Log ("Listing invitable friends...");
				foreach (ListInviteFriendsResponse._InvitableFriend _player in response.Friends)
				{
					Debug.Log ("- " + _player.DisplayName);
				}
			}
		});
	}


}
