/*
 * Keeps a level-load handler subscribed only while the component is enabled, and can tint every
 * material under the current background object with one color.
 */
using UnityEngine;

public class BackgroundHolder : MonoBehaviour {

	public BackgroundData defaultBgData;
	public BackgroundData[] arenaBackgrounds;

	private string currBgId;
	private GameObject currBg;
	
	private void OnEnable()
	{
		GameEvents.levelLoadEvent += OnLevelLoad;
	}

	private void OnDisable()
	{
		GameEvents.levelLoadEvent -= OnLevelLoad;
	}

	void OnLevelLoad(string levelId, GameEvents.LevelLoadStatus type)
	{
	}

	private void TintLevelBackground(Color32 colorTint)
	{
		Renderer[] ren = currBg.GetComponentsInChildren<Renderer>();

		if (ren != null && ren.Length > 0)
		{
			for (int i = 0; i < ren.Length; i++)
			{
				// Reading materials gives this renderer's own instances, so the tint leaves shared
				// material assets untouched.
				Material[] matList = ren[i].materials;
				foreach(Material mat in matList)
				{
					mat.SetColor("_MainColor", colorTint);
				}
			}
		}
	}
}
