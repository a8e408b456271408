// Stand-in for the NGUI toolkit's localization: the Localization component (one dictionary of
// strings, loaded from a Resources text of the language's name), UILocalize and ByteReader.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class Localization : MonoBehaviour
{
	private static Localization _instance;

	private Dictionary<string, string> _dictionary = new Dictionary<string, string>();
	private string _language;

	/// <summary>The live Localization; one is made (kept across level loads) when there is none.</summary>
	public static Localization instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject go = new GameObject("_Localization");
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<Localization>();
			}
			return _instance;
		}
	}

	/// <summary>
	/// Setting it loads the Resources text of that name as `key = value` lines (none found: no
	/// strings) and relocalizes the enabled UILocalize labels.
	/// </summary>
	public string currentLanguage
	{
		get { return _language; }
		set
		{
			if (_language == value) return;
			_language = value;
			TextAsset asset = string.IsNullOrEmpty(value) ? null : Resources.Load(value, typeof(TextAsset)) as TextAsset;
			_dictionary = asset != null ? new ByteReader(asset).ReadDictionary() : new Dictionary<string, string>();
			foreach (UILocalize localize in UILocalize.list.ToArray())
			{
				localize.Apply();
			}
		}
	}

	private void Awake()
	{
		if (_instance == null) _instance = this;
		else if (_instance != this) Destroy(gameObject);
	}

	private void OnDestroy()
	{
		if (_instance == this) _instance = null;
	}

	public string Get(string key)
	{
		string value;
		return key != null && _dictionary.TryGetValue(key, out value) ? value : key;
	}

	/// <summary>The string for key, or the key itself when there is none.</summary>
	public static string Localize(string key)
	{
		return instance.Get(key);
	}
}

/// <summary>Sets the UILabel on its object to the localized string of key when enabled under a new language.</summary>
public class UILocalize : MonoBehaviour
{
	internal static List<UILocalize> list = new List<UILocalize>();

	public string key;

	private string _language;

	/// <summary>Sets the label once for each language, so text the game sets later is kept.</summary>
	internal void Apply()
	{
		UILabel label = GetComponent<UILabel>();
		string language = Localization.instance.currentLanguage;
		if (label == null || string.IsNullOrEmpty(key) || _language == language) return;
		_language = language;
		label.text = Localization.Localize(key);
	}

	private void OnEnable()
	{
		list.Add(this);
		Apply();
	}

	private void OnDisable()
	{
		list.Remove(this);
	}
}

/// <summary>Reads a TextAsset's lines.</summary>
public class ByteReader
{
	private string _text;

	public ByteReader(TextAsset asset)
	{
		_text = asset.text.TrimStart('\uFEFF');
	}

	/// <summary>
	/// `key = value` lines (split at the first '=', both sides trimmed); blank lines, lines starting
	/// with "//" and lines without a key or '=' are skipped. Escapes such as \n are kept as written.
	/// </summary>
	public Dictionary<string, string> ReadDictionary()
	{
		Dictionary<string, string> dict = new Dictionary<string, string>();
		StringReader reader = new StringReader(_text);
		string line;
		while ((line = reader.ReadLine()) != null)
		{
			if (line.StartsWith("//")) continue;
			int index = line.IndexOf('=');
			if (index <= 0) continue;
			string key = line.Substring(0, index).Trim();
			if (key.Length > 0) dict[key] = line.Substring(index + 1).Trim();
		}
		return dict;
	}
}
