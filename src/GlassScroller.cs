/*
 * Keeps the glass tube at a fixed distance from the camera and scrolls the shared tube texture by
 * the tube's world y. It also lays the edge girders out evenly and wraps each one within one
 * girderSpacing as the tube climbs. Start assigns the environment's shared materials, and level
 * offset events shift the position and startPos together.
 */
using UnityEngine;

public class GlassScroller : MonoBehaviour {

	public Renderer glassRenderer;
	public Transform sceneCamera;
	public Transform[] edges;
	public float cameraOffset = 13;
	public float bgScrollOffset = 0.1f;
	public float girderScrollOffset = 0.1f;
	public float girderSpacing = 35;

	private float startPos;
	private float glassHeight;

	// Use this for initialization
	void Start () {

	    if (glassRenderer == null)
	    {
	        glassRenderer = GetComponent<Renderer>();
	    }

	    if (glassRenderer == null)
	    {
	        Debug.LogWarning("Couldn't find Renderer on background", this);
	        return;
	    }

	    glassHeight = glassRenderer.transform.localScale.y;

	    startPos = transform.position.y;

	    // Assigning sharedMaterial means the texture offset set in Update affects every renderer
	    // that uses TubeMaterial.
	    glassRenderer.sharedMaterial = EnvironmentManager.TubeMaterial;

	    if (edges != null && edges.Length > 0)
	    {
	        for (int i = 0; i < edges.Length; i++)
	        {
	            Renderer girderRen = edges[i].GetComponent<Renderer>();

	            if (girderRen != null)
	            {
	                girderRen.sharedMaterial = EnvironmentManager.TubeSplitterMaterial;
	            }
	        }
	    }
	}

    private void OnEnable()
	{
		LevelEvents.offsetEvent += OnLevelOffset;
	}

	private void OnDisable()
	{
		LevelEvents.offsetEvent -= OnLevelOffset;
	}

    // Update is called once per frame
	void Update () {

		// A bgScrollOffset of zero stops both the camera following and the girder placement, not
		// just the texture scroll.
		if (bgScrollOffset != 0)
		{
			Vector3 currPos = transform.position;
			Vector3 camPos = sceneCamera.position;
			currPos.y = camPos.y + cameraOffset;
			transform.position = currPos;

			EnvironmentManager.TubeMaterial.mainTextureOffset = new Vector2(0, transform.position.y * bgScrollOffset);

			int length = edges.Length;

			// Girders are spread evenly over one spacing. For example, 35 across 5 edges puts them
			// 7 apart.
			float spacing = girderSpacing / length;
			for (int i = 0; i < length; i++)
			{
				UpdateEdgePos(edges[i], spacing * i);
			}
		}
	}

	void OnLevelOffset(Vector3 offset)
	{
		transform.position = transform.position + offset;
		startPos += offset.y;
	}

	void UpdateEdgePos(Transform edge, float offset =  0)
	{
		Vector3 edgePos = edge.localPosition;
		// Height is the scaled climb since start plus the girder's slot. With startPos 0, y 100,
		// factor 0.1 and slot 7, it is -10 + 7 = -3.
		float height = (startPos - transform.position.y) * girderScrollOffset +  offset;
		// Subtracts whole spacings so the height lands in (0, spacing]. For -3, ceil(-3/35) is 0,
		// giving +35 and a height of 32, then 45 after cameraOffset 13.
		float heightOffset = girderSpacing * -(Mathf.Ceil(height / girderSpacing) - 1);
		edgePos.y = height + heightOffset + cameraOffset;
		edge.localPosition = edgePos;
	}
}
