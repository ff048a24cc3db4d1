/*
 * Restarts the current level when R is pressed, but only while enableDebug is true, checked once
 * per frame in Update.
 */
using UnityEngine;
using DG.Tweening;

public class DebugCommands : MonoBehaviour {

    /// <summary>
    /// Defaults to true, so the restart key is live in any scene holding this component unless it
    /// is turned off.
    /// </summary>
    public bool enableDebug = true;
	void Update () {
		if(enableDebug)
        {
            if (Input.GetKeyDown(KeyCode.R))
            {
                LevelManager.RestartLevel();
            }
            if (Input.GetKeyDown(KeyCode.D))
            {
            }
        }
	}
}
