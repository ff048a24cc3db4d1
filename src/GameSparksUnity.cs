using GameSparks.Core;
using UnityEngine;
using GameSparks.Platforms;
using GameSparks.Api;
using GameSparks.Api.Requests;
using GameSparks.RT;

public class GameSparksUnity : MonoBehaviour
{
    public GameSparksSettings settings;

    void Start()
    {
        // Attaches the platform component at Start, so it lives and dies with this GameObject.
        gameObject.AddComponent<DefaultPlatform>();
    }
    
    void OnGUI()
	{
        // Only preview builds draw the small label pinned to the bottom-left corner.
        if (GameSparksSettings.PreviewBuild)
        {
            GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height));
            GUILayout.BeginVertical();
            GUILayout.FlexibleSpace();
            GUILayout.BeginHorizontal();
            GUILayout.Space(10);
            GUILayout.Label("GameSparks Preview mode", GUILayout.Width(200), GUILayout.Height(25));
            GUILayout.EndHorizontal();
            GUILayout.EndVertical();
            GUILayout.EndArea();
        }
    }
}
