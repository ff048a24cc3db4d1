using UnityEngine;

namespace Backend {
	public class GameSparksManager : MonoBehaviour {

		// Singleton
		private static GameSparksManager instance;

		/// <summary>
		/// The first instance survives scene loads; any later copy destroys its own GameObject.
		/// </summary>
		private void Awake()
		{
			//If the instance hasn't been set yet, we do it now.
			if (instance == null)
			{
				instance = this;
				//Since we want this to be a singleton, if one already exists we destroy any others that may be created.
				DontDestroyOnLoad(this.gameObject);
			}
			else
			{
				Destroy(this.gameObject);
			}
		}
	} // GAMESPARKS
}
