/*
 * Rebinds skinned meshes onto another skeleton by making a new renderer for each source renderer,
 * sharing its mesh and materials. The GameObject and array entry points fan out to the
 * single-renderer overload. Bones are matched by name under the target root, so both skeletons
 * need the same bone names.
 */
using UnityEngine;

public static class MeshRigger
{
	public static void ApplyToRig(GameObject gameObject, Transform rigRoot)
	{
		SkinnedMeshRenderer[] componentsInChildren = gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
		if (componentsInChildren == null || componentsInChildren.Length == 0)
		{
			Debug.LogWarning("MeshRigger.ApplyToRig: No SkinnedMeshRenderers found in " + gameObject);
			return;
		}
		ApplyToRig(componentsInChildren, rigRoot);
	}

	public static void ApplyToRig(SkinnedMeshRenderer[] renderers, Transform rigRoot)
	{
		if (renderers == null || renderers.Length == 0)
		{
			Debug.LogWarning("MeshRigger.ApplyToRig: No SkinnedMeshRenderer supplied");
			return;
		}
		foreach (SkinnedMeshRenderer renderer in renderers)
		{
			ApplyToRig(renderer, rigRoot);
		}
	}

	public static GameObject ApplyToRig(this SkinnedMeshRenderer renderer, Transform rigRoot)
	{
		GameObject gameObject = new GameObject(renderer.gameObject.name);
		// The copy becomes a sibling of rigRoot, and the source renderer is left unchanged.
		gameObject.transform.SetParent(rigRoot.parent);
		SkinnedMeshRenderer skinnedMeshRenderer = gameObject.AddComponent<SkinnedMeshRenderer>();
		Transform[] array = new Transform[renderer.bones.Length];
		for (int i = 0; i < array.Length; i++)
		{
			// A bone name with no match under rigRoot leaves a null slot, which keeps the array
			// index-aligned with the mesh's bone weights.
			array[i] = RecursiveFind(renderer.bones[i].name, rigRoot);
		}
		skinnedMeshRenderer.bones = array;
		skinnedMeshRenderer.rootBone = rigRoot;
		skinnedMeshRenderer.sharedMesh = renderer.sharedMesh;
		// This writes to the shared mesh, so every renderer that uses it sees the new tangents.
		skinnedMeshRenderer.sharedMesh.RecalculateTangents();
		skinnedMeshRenderer.sharedMaterials = renderer.sharedMaterials;
		skinnedMeshRenderer.localBounds = skinnedMeshRenderer.sharedMesh.bounds;
		return gameObject;
	}

	/// <summary>
	/// Depth-first search that checks the node itself, then its direct children, then descends
	/// child by child, and returns the first match or null.
	/// </summary>
	private static Transform RecursiveFind(string name, Transform parent)
	{
		if (parent.name == name)
		{
			return parent;
		}
		Transform transform = parent.Find(name);
		if (transform != null)
		{
			return transform;
		}
		foreach (Transform item in parent)
		{
			transform = RecursiveFind(name, item);
			if (transform != null)
			{
				return transform;
			}
		}
		return null;
	}
}
