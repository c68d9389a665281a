// Stand-in for Unity's AssetBundle (headless): a set of named assets (built by the content server stand-in, stubs/Content).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		private readonly Dictionary<string, Object> m_assets;

		// assets listed by their path inside the bundle (e.g. "config/game.json"); LoadAsset also finds them by file name
		public AssetBundle(string name, IDictionary<string, Object> assetsByPath)
		{
			this.name = name;
			m_assets = new Dictionary<string, Object>(assetsByPath, StringComparer.OrdinalIgnoreCase);
		}

		public string[] GetAllAssetNames()
		{
			return new List<string>(m_assets.Keys).ToArray();
		}

		public Object LoadAsset(string name)
		{
			return LoadAsset(name, typeof(Object));
		}

		public Object LoadAsset(string name, Type type)
		{
			Object asset;
			if(!m_assets.TryGetValue(name, out asset))
			{
				foreach(KeyValuePair<string, Object> pair in m_assets)
				{
					if(string.Equals(System.IO.Path.GetFileNameWithoutExtension(pair.Key), name, StringComparison.OrdinalIgnoreCase))
					{
						asset = pair.Value;
					}
				}
			}
			return type.IsInstanceOfType(asset) ? asset : null;
		}
	}
}
