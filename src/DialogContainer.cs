/*
 * Hosts a single dialog: Populate clears this object's children, waits a frame, adds dialogToLoad
 * under it, then waits another frame.
 */
using UnityEngine;
using System.Collections;
using Alvedex;

public class DialogContainer : MonoBehaviour
{
	[SerializeField] private BaseDialog dialogToLoad;

	public IEnumerator Populate()
	{
		UnPopulate();

		yield return null;

		if (dialogToLoad != null)
		{
			UIUtil.AddChild(gameObject, dialogToLoad.gameObject, false);
		}

		yield return null;
	}

	public void UnPopulate()
	{
		GameObjectUtil.DestroyChildren(gameObject);
	}
}
