/*
 * A camera anchor that turns to face its target; in the editor it always does so, and in play mode
 * only while StoryCamera marks it active.
 */
using UnityEngine;

[ExecuteInEditMode]
public class StoryCameraPos : MonoBehaviour 
{
	public Transform target;
	public float transitionTime = 0.8f;
	public float idleDelay;
	[HideInInspector]
	public bool isActiveHolder;

	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(Application.isPlaying)
		{
			if (!isActiveHolder)
				return;
		}

		if(target != null)
			transform.LookAt(target);
	}
}
