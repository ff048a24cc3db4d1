/*
 * Header of the crew screen, showing the selected member's name, description, colours and
 * crew-token balance, plus the shuttle count. On enable it applies any member already selected in
 * UIEvents, then subscribes to member, shuttle and token changes. It unsubscribes on disable. The
 * token label is rebuilt from the user's balance in the selected member's currency whenever the
 * member or a token balance changes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Globalization;

public class CrewTopBar : ScreenBase
{
	public CrewScreen				crewScreen;
	public LocalizedText 			memberNameLabel;
	public LocalizedText 			memberDescriptionLabel;
	public Image					bgGradient;
	
	public Image					crewTokenBg;
	public Text						crewTokenLabel;

	public UIButtonBase				shuttleButton;
	public LocalizedText			shuttleAmountLabel;

	private CrewMemberType 			currCrewMember;

	void OnEnable()
	{
		// Applying the stored selection here means a member picked while the bar was disabled is
		// shown at once, not only on the next change.
		if (!string.IsNullOrEmpty(UIEvents.currentSelectedCrewMember))
		{
			OnCrewMemberChanged(UIEvents.currentSelectedCrewMember);
		}
		UIEvents.crewMemberChanged += OnCrewMemberChanged;
		Backend.Services.UserService.userShuttlesChangedEvent += ShuttleDataChanged;
		Backend.Services.UserService.userCrewTokensChangedEvent += CrewTokensChanged;
		// Start is called directly so the shuttle label refreshes on every enable, not only the
		// first time Unity runs Start.
		Start ();
	}

	void OnDisable()
	{
		UIEvents.crewMemberChanged -= OnCrewMemberChanged;
		Backend.Services.UserService.userShuttlesChangedEvent -= ShuttleDataChanged;
		Backend.Services.UserService.userCrewTokensChangedEvent -= CrewTokensChanged;
	}

	void OnCrewMemberChanged(string memberID)
	{
		currCrewMember = Backend.Service.CrewService.GetMemberFromID(memberID);
		UpdateData();
	}

	public void UpdateData()
	{
		// None means no member is selected yet, so the labels and colours keep their last
		// values.
		if (currCrewMember == CrewMemberType.None)
		{
			return;
		}

		CrewStyleData styleData 	= CrewStyleDataModel.GetDataByMemberID(currCrewMember);

		bgGradient.color 			= styleData.memberColor;
		crewTokenBg.color 			= styleData.memberColor;

		memberNameLabel.key			= styleData.memberNameSid;
		memberDescriptionLabel.key 	= styleData.memberDescriptionSid;
		memberDescriptionLabel.color = styleData.descriptionColor;

		Backend.Model.CrewMemberModel 	currCrewMemberData 	= Backend.Services.CrewService.GetCrewMember(currCrewMember);

		// The balance is printed with group separators in the installed UI culture; for example,
		// 12345 becomes "12,345" under en-US.
		crewTokenLabel.text 		= Backend.Services.UserService.GetUser().GetBalance(Backend.Service.CrewService.GetCurrencyFromMember(currCrewMember)).ToString("N0", CultureInfo.InstalledUICulture);
	}

	void Start()
	{
		Backend.Model.UserModel user = Backend.Services.UserService.GetUser();
		ShuttleDataChanged(user.ShuttleCount, user.ShuttleLimit, user.ShuttleCost);
	}

	public void ShuttleDataChanged(int shuttleCount, int shuttleLimit, int ShuttleCost)
	{
		// The params are cleared first so that repeated events replace the previous values rather
		// than adding to them; they are filled in order as count, then limit, for example 3 then
		// 5.
		shuttleAmountLabel.ClearParams();
		shuttleAmountLabel.AddParam(shuttleCount);
		shuttleAmountLabel.AddParam(shuttleLimit, true);
	}

	/// <summary>
	/// The debit, credit and balance passed by the event are ignored; the label reads the user's
	/// balance in the selected member's currency instead.
	/// </summary>
	void CrewTokensChanged(long debit, long credit, long balance)
	{
		crewTokenLabel.text = Backend.Services.UserService.GetUser().GetBalance(Backend.Service.CrewService.GetCurrencyFromMember(currCrewMember)).ToString("N0", CultureInfo.InstalledUICulture);
	}

	public void OnBuyTokenCrates()
	{
		UIEvents.InvokeGoToStoreEvent(Backend.Service.StoreService.BoughtItem.LootCrate);
	}
}
