// Stand-in for Unity's WaitForSeconds (headless): resumes after that many scaled simulated seconds.
namespace UnityEngine
{
	public sealed class WaitForSeconds
	{
		internal float m_Seconds;

		public WaitForSeconds(float seconds)
		{
			m_Seconds = seconds;
		}
	}
}
