// Stand-in for Unity's AssetBundle (headless): a set of named assets (none are downloaded headless unless a caller builds one).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		private readonly Dictionary<string, Object> m_assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

		public AssetBundle()
		{
		}

		public AssetBundle(string name, IEnumerable<Object> assets)
		{
			this.name = name;
			foreach(Object asset in assets)
			{
				m_assets[asset.name] = asset;
			}
		}

		// assets listed by their path inside the bundle (e.g. "config/game.json"); LoadAsset also finds them by file name
		public AssetBundle(string name, IDictionary<string, Object> assetsByPath)
		{
			this.name = name;
			foreach(KeyValuePair<string, Object> pair in assetsByPath)
			{
				m_assets[pair.Key] = pair.Value;
			}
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
			if(!m_assets.TryGetValue(name, out asset) && !m_assets.TryGetValue(System.IO.Path.GetFileNameWithoutExtension(name), out asset))
			{
				foreach(KeyValuePair<string, Object> pair in m_assets)
				{
					if(string.Equals(System.IO.Path.GetFileNameWithoutExtension(pair.Key), name, StringComparison.OrdinalIgnoreCase))
					{
						asset = pair.Value;
					}
				}
				if(asset == null)
				{
					return null;
				}
			}
			return type.IsInstanceOfType(asset) ? asset : null;
		}
	}
}
