// Stand-in for the game's content server (CDN): serves content:// URLs from the folder named by GAME_CONTENT_PATH.
// A file is served as its bytes (e.g. content://manifest.json). A folder is served as an asset bundle
// (e.g. content://bundles/data): every file in it is an asset listed by its lowercased path inside the folder;
// .json/.csv/.txt/.bytes are TextAssets, .png/.tga/.jpg Sprites, .mp3/.wav/.ogg AudioClips, and a .prefab holds
// a JSON list of component type names, as an entry of data/prefabs.json "prefabs".
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Content
{
	public static class ContentServer
	{
		private const string SCHEME = "content://";

		// null when served, else the error text
		public static string Download(string url, out byte[] bytes, out AssetBundle assetBundle)
		{
			bytes = null;
			assetBundle = null;
			if(url == null || !url.StartsWith(SCHEME, StringComparison.Ordinal))
			{
				return "no network in the headless player";
			}
			string root = Environment.GetEnvironmentVariable("GAME_CONTENT_PATH");
			if(string.IsNullOrEmpty(root))
			{
				return "GAME_CONTENT_PATH is not set";
			}
			string path = Path.Combine(root, url.Substring(SCHEME.Length).TrimStart('/'));
			if(File.Exists(path))
			{
				bytes = File.ReadAllBytes(path);
				return null;
			}
			if(Directory.Exists(path))
			{
				assetBundle = ReadBundle(path);
				return null;
			}
			return "404 Not Found: " + url;
		}

		private static AssetBundle ReadBundle(string folder)
		{
			Dictionary<string, UnityEngine.Object> assets = new Dictionary<string, UnityEngine.Object>();
			foreach(string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
			{
				string assetPath = Path.GetRelativePath(folder, file).Replace('\\', '/').ToLowerInvariant();
				UnityEngine.Object asset = ReadAsset(file);
				if(asset != null)
				{
					assets[assetPath] = asset;
				}
			}
			return new AssetBundle(Path.GetFileName(folder), assets);
		}

		private static UnityEngine.Object ReadAsset(string file)
		{
			string name = Path.GetFileNameWithoutExtension(file);
			UnityEngine.Object asset = null;
			switch(Path.GetExtension(file).ToLowerInvariant())
			{
				case ".json":
				case ".csv":
				case ".txt":
				case ".bytes":
					return new TextAsset(name, File.ReadAllBytes(file));
				case ".png":
				case ".tga":
				case ".jpg":
					asset = new Sprite();
					break;
				case ".mp3":
				case ".wav":
				case ".ogg":
					asset = new AudioClip();
					break;
				case ".prefab":
					return ReadPrefab(name, file);
				default:
					return null;
			}
			asset.name = name;
			return asset;
		}

		// an inert template, as Resources gives for data/prefabs.json entries
		private static GameObject ReadPrefab(string name, string file)
		{
			GameObject template = new GameObject(name, true);
			Lifecycle.EnsureRectTransform(template);
			foreach(JToken item in JArray.Parse(File.ReadAllText(file)))
			{
				Type type = TypeFinder.FindComponentType((string)item);
				if(type == null)
				{
					Debug.LogError("Bundle prefab " + file + ": component type " + item + " not found.");
				}
				else if(template.GetComponent(type) == null)
				{
					Lifecycle.AddComponent(template, type);
				}
			}
			return template;
		}
	}
}
