/*
 * Turns this object about its Z axis at speed degrees per unscaled second; clockwise reverses the
 * axis.
 */
using UnityEngine;

public class IndeterminateSpinner : MonoBehaviour
{
	public bool clockwise;
	public float speed = 360;

	private void Update()
	{
		Vector3 rotateAxis = clockwise ? -Vector3.forward : Vector3.forward;
		float rotateAmount = speed * Time.unscaledDeltaTime;
		transform.Rotate(rotateAxis, rotateAmount);
	}
}
