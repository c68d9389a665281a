// Stand-in for Unity's WWW (headless): a finished download: content:// URLs are served by the content server stand-in (stubs/Content), other URLs fail (no network).
namespace UnityEngine
{
	public class WWW
	{
		private readonly byte[] m_bytes;

		public WWW(string url)
		{
			AssetBundle bundle;
			error = Content.ContentServer.Download(url, out m_bytes, out bundle);
			assetBundle = bundle;
		}

		public bool isDone { get { return true; } }
		public float progress { get { return 1f; } }
		public string error { get; }
		public AssetBundle assetBundle { get; }

		public string text
		{
			get { return m_bytes != null ? System.Text.Encoding.UTF8.GetString(m_bytes) : ""; }
		}
	}
}
