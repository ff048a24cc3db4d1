/*
 * Screen that hosts the daily letters and missions holders. Init, CleanUp, Show and Hide call the
 * base screen first and then forward to both holders. Show raises an input blocker under the
 * "EndlessMissions" key, and Hide clears it.
 */
using UnityEngine;
using UnityEngine.UI;

public class EndlessMissionsPanel : ScreenBase
{
	#region PUBLIC_AND_SERIALIZED_VARIABLES

	[Header("Endless Missions Panel")]
	
	public DailyLettersHolder dailyLettersHolder;
	public EndlessMissionsHolder missionsHolder;
	#endregion //PUBLIC_AND_SERIALIZED_VARIABLES

	#region PUBLIC_METHODS

	public override void Init()
	{
		base.Init();

		dailyLettersHolder.Init();
		missionsHolder.Init();
		showing = false;
	}

	public override void CleanUp()
	{
		base.CleanUp();

		dailyLettersHolder.CleanUp();
		missionsHolder.CleanUp();
	}

	public override void Show(bool instant = false)
	{
		base.Show(instant);

		dailyLettersHolder.Show(false);
		missionsHolder.Show(false);

		UIManager.SetInputBlocker("EndlessMissions", true);
	}

	public override void Hide(bool instant = false)
	{
		base.Hide(instant);

		dailyLettersHolder.Hide(false);
		missionsHolder.Hide(false);

		UIManager.SetInputBlocker("EndlessMissions", false);
	}

	public override void OnClose()
	{
		// Closing runs the animated hide, which also releases the input blocker.
		Hide(false);
	}
	#endregion //PUBLIC_METHODS
}
