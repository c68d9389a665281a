// Stand-in for Unity's LoadSceneMode (headless).
namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single,
		Additive
	}
}
