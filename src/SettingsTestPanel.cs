/// <summary>
/// This class manages the settings UI panel.
/// </summary>

using UnityEngine;
using UnityEngine.UI;

public class SettingsTestPanel : ScreenBase
{
    [Header("Settings Screen")]

    public TextButton      monologueTestButton;
    public TextButton      dialogueTestButton;
    public TextButton      messageTestButton;

	/// <summary>
	/// Counts repeats in the message test: one repeat is allowed, so two messages are shown in all.
	/// </summary>
	private int 		messageCnt;
	/// <summary>
	/// Dialogues dismissed so far in the conversation test, compared against dialogueLimit.
	/// </summary>
	private int		dialogueCount;
	private int		dialogueLimit;


    public void OnOpenDebugPanel()
    {
        UIEvents.InvokeShowUIScreenEvent( UIEvents.UIScreen.DebugScreen, true );
    }

    public void OnTestDialogue()
    {
        DoConversation();
    }

	private void DoConversation()
	{
		dialogueCount = 0;
		// The int overload of Random.Range excludes the upper bound, so the conversation runs 2 to
		// 9 dialogues. The button stays disabled until the chain ends.
		dialogueLimit = Random.Range(2,10);
		dialogueTestButton.disabled = true;
		DisplayRandomMessage(ConversationDialogueDismissed);
	}

	private void ConversationDialogueDismissed()
	{
		// Example with a limit of 2: the first dismissal makes the count 1, so a second dialogue
		// is shown. The second dismissal makes it 2, which clears the dialogue and re-enables the
		// button.
		dialogueCount++;

		if( dialogueCount < dialogueLimit )
		{
			DisplayRandomMessage(ConversationDialogueDismissed);
		}
		else
		{
			DialogueManager.ClearDialogue();
			dialogueTestButton.disabled = false;
		}
	}

	public void OnTestMessage()
	{
		messageCnt = 0;
		DoMessage();
	}

	private void DoMessage()
	{
		Debug.Log("Do Message");

		messageTestButton.disabled = true;
		DisplayRandomMessage( MessageDialogueDismissed, true );
	}

	private void DisplayRandomMessage( UnityEngine.Events.UnityAction callback, bool hideOnComplete = false )
	{
		// Range(0,3) yields 0, 1 or 2, and each value picks a crew member and a dialogue line. The
		// three cases cover every possible value.
		int randomChar = Random.Range(0,3);
		CrewMemberType crewMemberType = CrewMemberType.Trainer;
		string randomMsgLine = "ID_DIALOGUE_1";
		
		switch( randomChar )
		{
		case 0:
			crewMemberType = CrewMemberType.Trainer;
			randomMsgLine = "ID_DIALOGUE_1";
			break;
		case 1:
			crewMemberType = CrewMemberType.Andre;
			randomMsgLine = "ID_DIALOGUE_2";
			break;
		case 2:
			crewMemberType = CrewMemberType.Loot;
			randomMsgLine = "ID_DIALOGUE_3";
			break;
		}
		
		DialogueManager.ShowDialogue(crewMemberType, randomMsgLine, callback, hideOnComplete, true, false );
	}

	private void MessageDialogueDismissed()
	{
		// messageCnt starts at 0 from OnTestMessage, so the first dismissal shows one more message
		// and the second re-enables the button.
		if( messageCnt < 1 )
		{
			messageCnt++;
			DoMessage();
		}
		else
		{
			messageTestButton.disabled = false;
		}
	}

	public void OnTestMonologue()
	{
		DoMonologue();
	}

	private void DoMonologue()
	{
		monologueTestButton.disabled = true;
		DisplayRandomMonologue();
	}

	private void DisplayRandomMonologue()
	{
		string[] monologueMessages = {"ID_DIALOGUE_1","ID_DIALOGUE_2","ID_DIALOGUE_3"};

		// build random array of messages
		int randomMsgCount = Random.Range(2,10);
		// randomMsgCount is 2 to 9, and each entry is drawn on its own from the three keys, so
		// repeats can occur.
		string[] randomMsgs = new string[randomMsgCount];

		for( int i = 0; i < randomMsgCount; i++ )
		{
			randomMsgs[i] = monologueMessages[Random.Range(0, monologueMessages.Length)];
		}

		// find random crew member
		int randomChar = Random.Range(0,3);
		CrewMemberType crewMemberType = CrewMemberType.Trainer;
		
		switch( randomChar )
		{
		case 0:
			crewMemberType = CrewMemberType.Trainer;
			break;
		case 1:
			crewMemberType = CrewMemberType.Andre;
			break;
		case 2:
			crewMemberType = CrewMemberType.Loot;
			break;
		}


		// display monologue
		Debug.Log( "Do Monologue with "+ crewMemberType + " and "+ randomMsgCount +" messages" );
		// MonologueComplete is the completion callback, so the monologue button stays disabled
		// until the whole sequence ends.
		DialogueManager.ShowDialogue(crewMemberType, randomMsgs, MonologueComplete, true, true, false );
	}

	private void MonologueComplete()
	{
		monologueTestButton.disabled = false;
	}

	public void OnTestNotification()
	{
		DisplayRandomNotification(NotificationDismissed);
	}
	
	private void DisplayRandomNotification( UnityEngine.Events.UnityAction<string> callback )
	{
		int randomChar = Random.Range(0,3);
		CrewMemberType crewMemberType = CrewMemberType.Trainer;
		string randomMsgLine = "ID_DIALOGUE_1";
		
		switch( randomChar )
		{
		case 0:
			crewMemberType = CrewMemberType.Trainer;
			randomMsgLine = "ID_DIALOGUE_1";
			break;
		case 1:
			crewMemberType = CrewMemberType.Andre;
			randomMsgLine = "ID_DIALOGUE_2";
			break;
		case 2:
			crewMemberType = CrewMemberType.Loot;
			randomMsgLine = "ID_DIALOGUE_3";
			break;
		}
		
		// The id is built from the random index, for example "notification_1", and
		// NotificationDismissed later logs that id.
		NotificationManager.ShowNotification("notification_"+randomChar,crewMemberType, randomMsgLine, callback, false);
	}

	private void NotificationDismissed( string id )
	{
		Debug.Log( "Notification : "+ id + " was dismissied");
	}

	public void OnTestOverlay()
	{
		UIManager.instance.overlayScreen.ShowItem( OverlayScreen.OverlayType.AimUp );
	}

	public void OnRemoveOverlay()
	{
		UIManager.instance.overlayScreen.RemoveCurrentItem();
	}

	public void OnTestResultScreenRoom()
	{
		UIEvents.InvokeShowUIScreenEvent( UIEvents.UIScreen.None, true );
		GameEvents.ShowResultScreenRoomEvent(2);
	}

	public void OnStartPush()
	{
		// Prompts only when the push helper reports notifications as disabled.
		if(!Backend.Services.PushHelper.GetNotificationsEnabled())
		{
			Backend.Services.PushHelper.AskForPush();
		}
	}

    /// <summary>
    /// Closes by deactivating the GameObject directly instead of calling base.OnClose.
    /// </summary>
    public override void OnClose()
    {
        gameObject.SetActive(false);
    }
}
