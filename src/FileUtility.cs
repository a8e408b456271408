using System.IO;
using UnityEngine;

/// <summary>
/// Text files under Application.persistentDataPath; paths are relative, such as "data/userdata.json".
/// </summary>
public static class FileUtility
{
	/// <summary>
	/// The file's text, or null when there is no such file.
	/// </summary>
	public static string Read(string path)
	{
		string fullPath = Path.Combine(Application.persistentDataPath, path);
		return File.Exists(fullPath) ? File.ReadAllText(fullPath) : null;
	}

	/// <summary>
	/// Replaces the file, making its folders first.
	/// </summary>
	public static void Write(string path, string contents)
	{
		string fullPath = Path.Combine(Application.persistentDataPath, path);
		Directory.CreateDirectory(Path.GetDirectoryName(fullPath));
		File.WriteAllText(fullPath, contents);
	}
}
