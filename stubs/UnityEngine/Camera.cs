// Stand-in for Unity's Camera (headless): a plain projection of world x/y onto the virtual screen; there is no main camera.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		// no camera is tagged MainCamera headless
		public static Camera main
		{
			get { return null; }
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			return new Vector3(position.x + Screen.width / 2f, position.y + Screen.height / 2f, position.z);
		}
	}
}
