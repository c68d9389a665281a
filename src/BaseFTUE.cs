/*
 * Base for tutorials: Start runs the overridable Initialize coroutine, and OnFinished saves a flag
 * under ftueName and passes itself to FTUEManager.FinishFTUE.
 */
using UnityEngine;
using System.Collections;

public class BaseFTUE : MonoBehaviour
{
	public string ftueName {get; protected set;}
	public bool initialized {get; protected set;}

	void Start ()
	{
		StartCoroutine (Initialize ());
	}

	public virtual IEnumerator Initialize ()
	{
		yield return null;
	}

	protected virtual void OnFinished ()
	{
		UserManager.instance.SetFlag(ftueName, true);

		FTUEManager.instance.FinishFTUE(this);
	}
}
