using UnityEngine;
using System.Collections.Generic;

// GameObject helpers.
public static class GameObjectUtil
{
	// Destroys every child of go; they leave the hierarchy at once.
	public static void DestroyChildren(GameObject go)
	{
		List<Transform> children = new List<Transform>();
		foreach (Transform child in go.transform)
		{
			children.Add(child);
		}
		foreach (Transform child in children)
		{
			child.SetParent(null);
			Object.Destroy(child.gameObject);
		}
	}

	// "Dialog(Clone)" becomes "Dialog".
	public static void StripCloneFromGameObjectName(GameObject go)
	{
		go.name = go.name.Replace("(Clone)", string.Empty);
	}

	// The component of type T on go, or null (also when go is null).
	public static T GetComponent<T>(GameObject go) where T : Component
	{
		return go != null ? go.GetComponent<T>() : null;
	}

	public static T GetOrCreateComponent<T>(GameObject go) where T : Component
	{
		T component = go.GetComponent<T>();
		if (component == null)
		{
			component = go.AddComponent<T>();
		}
		return component;
	}
}
