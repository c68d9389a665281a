// Stand-in for Unity's Camera (headless): a plain projection of world x/y onto the virtual screen; Camera.main is the first camera tagged MainCamera, usually none.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public static Camera main
		{
			get
			{
				foreach(Camera camera in FindObjectsOfType<Camera>())
				{
					if(camera.gameObject.CompareTag("MainCamera"))
					{
						return camera;
					}
				}
				return null;
			}
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			return new Vector3(position.x + Screen.width / 2f, position.y + Screen.height / 2f, position.z);
		}
	}
}
