// Stand-in for Unity's WWW (headless): a finished download: content:// URLs are served by the content server stand-in (stubs/Content), other URLs fail (no network); or what its creator gives it.
namespace UnityEngine
{
	public class WWW
	{
		public WWW(string url)
		{
			this.url = url;
			byte[] data;
			AssetBundle bundle;
			error = Content.ContentServer.Download(url, out data, out bundle);
			bytes = data;
			assetBundle = bundle;
		}

		public WWW(string url, byte[] bytes, AssetBundle assetBundle)
		{
			this.url = url;
			this.bytes = bytes;
			this.assetBundle = assetBundle;
		}

		public string url { get; private set; }
		public bool isDone { get { return true; } }
		public float progress { get { return 1f; } }
		public string error { get; private set; }
		public byte[] bytes { get; private set; }
		public AssetBundle assetBundle { get; private set; }

		public string text
		{
			get { return bytes != null ? System.Text.Encoding.UTF8.GetString(bytes) : ""; }
		}
	}
}
