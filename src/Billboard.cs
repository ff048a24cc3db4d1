/*
 * Picks materials for a billboard. The slot at billboardTextureIndex gets a random billboard
 * material, unchanged when none exist, and every other slot gets the foreground material.
 */
using UnityEngine;

public class Billboard : ForegroundObject {
	protected Material[] objectMaterials;
	public int billboardTextureIndex = 0;

	protected override void SetupMaterials() {
		objectMaterials = objectRenderer.sharedMaterials;

		int numMaterials = EnvironmentManager.BillboardMaterials.Length;
		Debug.Log("Found " + numMaterials + " billboards");
		for (int i = 0; i < objectMaterials.Length; i++) {
			if (i == billboardTextureIndex) {
				if (numMaterials > 0) {
					objectMaterials[i] = EnvironmentManager.BillboardMaterials[Random.Range(0, numMaterials)];
				}
			}
			else {
				objectMaterials[i] = EnvironmentManager.ForegroundObjectMaterial;
			}
		}

		objectRenderer.sharedMaterials = objectMaterials;
	}
}
