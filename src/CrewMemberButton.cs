/*
 * One crew member's portrait button in the crew bottom bar. Init reads the member's backend model
 * to show the locked, hidden, on-mission and new-content states, and it needs styleData and
 * crewMemberData set beforehand, either from outside or by SetCrewMember. A click passes the
 * button's index to the bar's selectedIndex, but only for an unlocked member that has an index
 * assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class CrewMemberButton : MonoBehaviour
{
	public CrewMemberType		member;
	public Image				BgRing;
	public UIButtonBase			button;
	public Image				crewMemberImage;
	public Image				selectionRing;
	public Image				newContent;
	public Image				onMissionIcon;
	public CrewBottomBar		bottomBar;
	
	public GameObject			lockHolder;
	public Text					unlockLevelLabel;

	public Sprite				memberOnMissionSprite;

	[HideInInspector] public CrewStyleData 	styleData;
	/// <summary>
	/// -1 means no bar slot is assigned, and OnClick then does nothing.
	/// </summary>
	[HideInInspector] public int						crewButtonIdx = -1;
	[HideInInspector] public Backend.Model.CrewMemberModel	crewMemberData;

	private int 	level;

	private bool 	m_selected;
	private bool	m_onMission;
	private bool	m_haveNewContent;

	public bool selected
	{
		get { return m_selected; }
		set { m_selected = value; selectionRing.gameObject.SetActive(m_selected); }
	}

	public bool onMission 
	{
		get { return m_onMission; }
		set { m_onMission = value; onMissionIcon.gameObject.SetActive(m_onMission); } 
	}

	public bool haveNewContent 
	{
		get { return m_haveNewContent; }
		// The badge shows only when the member is also unlocked, so isEnabled must be set first,
		// as Init does before it calls RefreshNewContent.
		set { m_haveNewContent = value; newContent.gameObject.SetActive(isEnabled && m_haveNewContent); } 
	}

	private Sprite	orgMemberSprite;
	private bool 	isEnabled						= true;

	public void Init ()
	{
		selectionRing.color = styleData.memberColor;
		
		// The sprite from the scene is captured once, so later Init calls can restore it after it
		// has been swapped for the on-mission sprite.
		if (orgMemberSprite == null)
		{
			orgMemberSprite = crewMemberImage.sprite;
		}
		
		onMission = crewMemberData.onMission;
		isEnabled = crewMemberData.unlocked;
		
		RefreshNewContent();

		lockHolder.SetActive(!isEnabled);
		if (!isEnabled)
		{
			unlockLevelLabel.text = crewMemberData.unlockLevel.ToString();
		}

		button.enabled = isEnabled;
		onMissionIcon.enabled = isEnabled && onMission;
		// Locked or on-mission members get memberOnMissionSprite; only an unlocked member that is
		// not on a mission gets the captured original.
		crewMemberImage.sprite = !onMission && isEnabled ? orgMemberSprite : memberOnMissionSprite;

		// A hidden member overrides the lock state: the portrait and the lock are both hidden, and
		// the ring is dimmed to white at 0.4 alpha.
		if (crewMemberData.hidden)
		{
			crewMemberImage.gameObject.SetActive(false);
			lockHolder.SetActive(false);
			BgRing.color = ColorUtil.GetWhite(0.4f);
		}
	}

	/// <summary>
	/// This is used if you want the button to alway point to one crew member
	/// </summary>
	public void SetCrewMember(CrewMemberType member)
	{
		styleData = CrewStyleDataModel.GetDataByMemberID(member);

		crewMemberData = Backend.Services.CrewService.GetCrewMember(member);
		
		// Init runs first to set the lock and mission state; then the portrait is replaced with
		// the member's own icon and both indicators are switched off, which overrides what Init
		// set.
		Init();

		crewMemberImage.sprite = IconData.GetSprite(IconData.UiIconCollections.Icons, Backend.Service.CrewService.GetMemberIDFromMember(member));
		crewMemberImage.SetNativeSize();

		onMissionIcon.enabled = false;
		newContent.enabled = false;
	}

	public void RefreshNewContent()
	{
		haveNewContent = crewMemberData.haveNewContent;
	}

	public void OnClick ()
	{
		if (!isEnabled)
			return;

		if (crewButtonIdx != -1)
		{
			bottomBar.selectedIndex = crewButtonIdx;;
		}
	}
}
