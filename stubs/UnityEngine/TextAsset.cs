// Stand-in for Unity's TextAsset (headless): a file under data/Resources.
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		private readonly byte[] m_bytes;

		public TextAsset(string text)
		{
			m_bytes = Encoding.UTF8.GetBytes(text);
		}

		internal TextAsset(string name, byte[] bytes)
		{
			this.name = name;
			m_bytes = bytes;
		}

		public string text
		{
			get
			{
				string s = Encoding.UTF8.GetString(m_bytes);
				return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
			}
		}
	}
}
