// Stand-in for the Unity engine's Resources: loads the game's Resources folder by path without
// extension (.txt/.json/.bytes as TextAsset, .png/.jpg as Texture2D) and prefabs the host registered.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly string[] extensions = { ".txt", ".json", ".bytes", ".png", ".jpg" };
		static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

		public static string Folder { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

		public static void Register(string path, GameObject prefab)
		{
			prefabs[path] = prefab;
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		/// <summary>The asset at path of that type, or null.</summary>
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (prefabs.TryGetValue(path, out GameObject prefab) && systemTypeInstance.IsInstanceOfType(prefab))
				return prefab;
			foreach (string extension in extensions)
			{
				string file = Path.Combine(Folder, path + extension);
				bool image = extension == ".png" || extension == ".jpg";
				if (!File.Exists(file) || !systemTypeInstance.IsAssignableFrom(image ? typeof(Texture2D) : typeof(TextAsset)))
					continue;
				Object asset;
				if (image)
				{
					Texture2D texture = new Texture2D(2, 2, TextureFormat.ARGB32, false);
					texture.LoadImage(File.ReadAllBytes(file));
					asset = texture;
				}
				else
					asset = new TextAsset(File.ReadAllBytes(file));
				asset.name = Path.GetFileName(path);
				return asset;
			}
			return null;
		}

		public static void UnloadAsset(Object assetToUnload)
		{
		}

		public static void UnloadUnusedAssets()
		{
		}

		internal static void Reset()
		{
			prefabs.Clear();
		}
	}
}
