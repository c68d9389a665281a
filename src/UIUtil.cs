using UnityEngine;

// UI hierarchy helpers.
public static class UIUtil
{
	// Instantiates prefab as the last child of parent.
	public static GameObject AddChild(GameObject parent, GameObject prefab, bool worldPositionStays = true)
	{
		GameObject child = Object.Instantiate(prefab);
		AttachChild(parent, child, worldPositionStays);
		return child;
	}

	// Moves child under parent, as its last child.
	public static void AttachChild(GameObject parent, GameObject child, bool worldPositionStays = true)
	{
		child.transform.SetParent(parent != null ? parent.transform : null, worldPositionStays);
	}

	// The camera tagged MainCamera, or null.
	public static Camera GetMainCamera()
	{
		return Camera.main;
	}
}
