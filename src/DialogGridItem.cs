/*
 * Places one dialog inside contentFrame. If the dialog carries an IEnumeratorPopulate component,
 * this waits for its Populate; with no contentFrame it does nothing.
 */
using UnityEngine;
using System.Collections;
using Alvedex;

public class DialogGridItem : MonoBehaviour
{
	public GameObject contentFrame;

	public IEnumerator Populate(BaseDialog dialogToAdd)
	{
		if (contentFrame != null)
		{
			GameObject dialogGO = UIUtil.AddChild(contentFrame, dialogToAdd.gameObject, false);
			IEnumeratorPopulate dialog = dialogGO.GetComponent<IEnumeratorPopulate>();
			if (dialog != null)
			{
				yield return StartCoroutine(dialog.Populate());
			}
		}
	}
}
