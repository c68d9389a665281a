// Stand-in part of the LeanTween tweening library: the hidden object whose Update advances the tweens.
using UnityEngine;

public class LeanTweenRunner : MonoBehaviour
{
	private void Update()
	{
		LeanTween.Update();
	}
}
