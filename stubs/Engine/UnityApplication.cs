// Stand-in for the Unity engine's Application (data path, URLs, levels, reachability),
// PlayerPrefs (kept in prefs.json under persistentDataPath), Screen, Debug, Handheld and the
// script attributes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class Application
	{
		static readonly List<KeyValuePair<string, Action>> levels = new List<KeyValuePair<string, Action>>();
		static int pendingLevel = -1;

		public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "unity-persistent-data");
		public static string loadedLevelName { get; private set; } = "";
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

		/// <summary>Host: the builder of a level that LoadLevel(name) builds.</summary>
		public static void RegisterLevel(string name, Action build)
		{
			levels.Add(new KeyValuePair<string, Action>(name, build));
		}

		/// <summary>
		/// At the end of the frame, destroys the objects not kept by DontDestroyOnLoad, builds the
		/// registered level and sends OnLevelWasLoaded(index).
		/// </summary>
		public static void LoadLevel(string name)
		{
			pendingLevel = levels.FindIndex(l => l.Key == name);
			if (pendingLevel < 0)
				Debug.LogError("Level '" + name + "' couldn't be loaded because it is not registered.");
		}

		internal static bool LoadPendingLevel()
		{
			int level = pendingLevel;
			if (level < 0)
				return false;
			pendingLevel = -1;
			Host.DestroyRoots(g => !g.keep);
			loadedLevelName = levels[level].Key;
			Host.Build(levels[level].Value);
			Host.LevelLoaded(level);
			return true;
		}

		/// <summary>
		/// Prints the URL on standard output; Unity opens it in the default browser instead.
		/// </summary>
		public static void OpenURL(string url)
		{
			Console.WriteLine("[url] " + url);
		}

		internal static void Log(object message, LogType type)
		{
			string text = message == null ? "Null" : message.ToString();
			Console.Error.WriteLine(type == LogType.Log ? text : type + ": " + text);
		}

		internal static void Reset()
		{
			levels.Clear();
			pendingLevel = -1;
			loadedLevelName = "";
			internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		}
	}

	public enum NetworkReachability
	{
		NotReachable,
		ReachableViaLocalAreaNetwork
	}

	public enum LogType
	{
		Error,
		Warning,
		Log
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Application.Log(message, LogType.Log);
		}

		public static void LogWarning(object message)
		{
			Application.Log(message, LogType.Warning);
		}

		public static void LogError(object message)
		{
			Application.Log(message, LogType.Error);
		}
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;
		static string file;

		/// <summary>The stored values, read again when persistentDataPath has changed.</summary>
		static Dictionary<string, string> Values
		{
			get
			{
				string path = Path.Combine(Application.persistentDataPath, "prefs.json");
				if (values == null || file != path)
				{
					file = path;
					values = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
				}
				return values;
			}
		}

		/// <summary>
		/// Values are kept as untyped text, so GetFloat reads a key set by SetInt ("3" gives 3);
		/// Unity stores each key's type and gives defaultValue there.
		/// </summary>
		public static int GetInt(string key, int defaultValue)
		{
			return Values.TryGetValue(key, out string v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? i : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue)
		{
			return Values.TryGetValue(key, out string v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Set(key, value.ToString(CultureInfo.InvariantCulture));
		}

		public static void SetFloat(string key, float value)
		{
			Set(key, value.ToString(CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Writes prefs.json on every set; Unity keeps changes in memory until PlayerPrefs.Save or
		/// the application quits.
		/// </summary>
		static void Set(string key, string value)
		{
			Values[key] = value;
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllText(file, JsonSerializer.Serialize(values));
		}

		internal static void Reset()
		{
			values = null;
		}
	}

	public static class Screen
	{
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
	}

	public static class Handheld
	{
		/// <summary>
		/// Prints the path instead of playing the movie, as Unity does on a handheld device.
		/// </summary>
		public static void PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
		{
			Console.WriteLine("[movie] " + path);
		}
	}

	public enum FullScreenMovieControlMode
	{
		CancelOnInput
	}

	public enum FullScreenMovieScalingMode
	{
		AspectFit
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class RangeAttribute : Attribute
	{
		/// <summary>
		/// The bounds are dropped; Unity's RangeAttribute keeps them in its min and max fields.
		/// </summary>
		public RangeAttribute(float min, float max)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute
	{
		internal readonly Type type;

		public RequireComponent(Type requiredComponent)
		{
			type = requiredComponent;
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName)
		{
		}
	}
}
