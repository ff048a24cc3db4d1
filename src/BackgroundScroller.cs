/*
 * Scrolls the background material's texture vertically in proportion to the object's world y,
 * using a fixed factor of 0.1.
 */
using UnityEngine;

public class BackgroundScroller : MonoBehaviour {

	public enum BackgroundType
	{
		Far = 0,
		Mid,
		Near
	}
	public BackgroundType backgroundType;
	public Renderer bgRenderer;
	public BackgroundData defaultBgData;


	private float bgScrollOffset = 0.1f;
	private Material material;

	// Use this for initialization
	void Start () {

		if (bgRenderer == null)
		{
			bgRenderer = GetComponent<Renderer>();
		}

		if (bgRenderer == null)
		{
			Debug.LogWarning("Couldn't find Renderer on background",this);
			return;
		}

		// The material property gives a per-renderer instance, so the offset does not reach other
		// renderers.
		material = bgRenderer.material;
		
	}
	
	// Update is called once per frame
	void Update () {

		if (bgScrollOffset != 0)
		{
			// For example, y 50 times 0.1 gives a texture offset of 5.
			material.mainTextureOffset = new Vector2(0, transform.position.y * bgScrollOffset);
		}
	}

}
