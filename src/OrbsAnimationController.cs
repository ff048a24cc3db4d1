using UnityEngine;

public class OrbsAnimationController : MonoBehaviour {

	#region Public Vars
	public OrbController orbController;
	#endregion

	#region Unity Callbacks
	private void OrbAnimationComplete()
	{
		orbController.OrbAnimationComplete();
	}
	#endregion
}
