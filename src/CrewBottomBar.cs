/*
 * Bottom bar of crew member buttons. UpdateData gives each button its index, style data and crew
 * member data, initialises it, then selects a button. The selectedIndex setter marks the chosen
 * button and raises a crew member changed event with that member's ID.
 */
using UnityEngine;
using Backend;
using static Backend.Services;

public class CrewBottomBar : ScreenBase
{
    public CrewScreen crewScreen;

    public CrewMemberButton[] crewButtons;

    [HideInInspector]
    public int startIndex = 0;

    [HideInInspector]
    public CrewMemberType selectedMemberId;

    /// <summary>
    /// -1 means no button has been selected yet, which makes UpdateData fall back to startIndex.
    /// </summary>
    private int m_selectedIndex = -1;
    
    ////////////////////////
    //
    // LIFE CYCLE
    //
    ////////////////////////
    public override void Init()
    {
        base.Init();
    }

    public void UpdateData()
    {

        //
        // Go through the crew buttons and set up their data
        //

        int count = crewButtons.Length;

        for (int i = 0; i < count; i++)
        {
            CrewMemberButton crewButton = crewButtons[i];
            crewButton.crewButtonIdx = i;

            CrewMemberType member = crewButton.member;


            crewButton.styleData = CrewStyleDataModel.GetDataByMemberID(member);
            crewButton.crewMemberData = CrewService.GetCrewMember(member);

            crewButton.Init();
        }

        //showing event is used to update bottom bar, so do it before
        if(m_selectedIndex == -1){
            selectedIndex = startIndex;
        }
        else{
            // Assigning the current index returns at once in the setter, so later calls keep the
            // existing selection and raise no change event.
            selectedIndex = m_selectedIndex;
        }

        showing = true;

    }


    /// <summary>
    /// Gets or sets the index of the selected CrewMemberButton
    /// </summary>
    public int selectedIndex
    {
        get{
            return m_selectedIndex;
        }

        set{
            // Only an actual change of index reaches the loop, so the change event fires once per
            // real selection.
            if (value == m_selectedIndex)return;
            m_selectedIndex = value;
            int count = crewButtons.Length;

            for (int i = 0; i < count; i++)
            {
                if (i == m_selectedIndex)
                {
                    crewButtons[i].selected = true;
                    selectedMemberId = crewButtons[i].member;
                    UIEvents.InvokeCrewMemberChangedEvent(Backend.Service.CrewService.GetMemberIDFromMember(selectedMemberId));
                }
                else
                {
                    crewButtons[i].selected = false;
                }
            }
        }
    }

	//returns the crew member type by ui index
	public CrewMemberType GetCrewMemberByIdx(int idx){
		// idx must be a valid index into crewButtons; no range check is made.
		return crewButtons [idx].member;
	}

    public void RefreshNewContentIcons(){
        int count = crewButtons.Length;
        for (int i = 0; i < count; i++)
        {
            crewButtons [i].RefreshNewContent();
        }
    }

}
