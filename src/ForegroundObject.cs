/*
 * At Start it assigns the shared foreground material from EnvironmentManager to this object's
 * renderer, using its own Renderer when none is set.
 */
using UnityEngine;

public class ForegroundObject : MonoBehaviour {

	public Renderer objectRenderer;

	void Start () {
		if (!objectRenderer) {
			objectRenderer = GetComponent<Renderer>();
		}

		SetupMaterials();
	}

	protected virtual void SetupMaterials() {
		objectRenderer.sharedMaterial = EnvironmentManager.ForegroundObjectMaterial;
	}
}
