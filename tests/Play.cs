using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One run of the game as a player plays it: a fresh engine, the main scene built over a data
/// folder, and typed commands whose printed output (screens, [track], [url], [sound] lines) is kept.
/// </summary>
public sealed class Play : IDisposable
{
	public readonly string Data;
	readonly StringWriter _out = new StringWriter();
	/// <summary>What the game logged (Debug.Log and its kin go to standard error).</summary>
	public readonly StringWriter Log = new StringWriter();
	readonly TextWriter _console = Console.Out, _error = Console.Error;
	readonly Commands _commands;

	/// <summary>Starts the game over `data` (a new empty folder when null).</summary>
	public Play(string data = null, string server = "http://127.0.0.1:9/", bool offline = false)
	{
		Data = data ?? NewFolder();
		Console.SetOut(_out);
		Console.SetError(Log);
		Host.Reset();
		Scene.Build(new SceneOptions { DataFolder = Data, Server = server, Offline = offline });
		_commands = new Commands(_out);
		Host.Step();
	}

	public static string NewFolder()
	{
		string dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}

	/// <summary>Runs the commands and gives what they printed.</summary>
	public string Run(params string[] lines)
	{
		int start = _out.GetStringBuilder().Length;
		foreach (string line in lines)
			_commands.Run(line);
		return _out.ToString().Substring(start);
	}

	/// <summary>All that the game printed so far.</summary>
	public string Output { get { return _out.ToString(); } }

	public string Screen()
	{
		return Commands.Show();
	}

	public string File(string path)
	{
		string full = Path.Combine(Data, path);
		return System.IO.File.Exists(full) ? System.IO.File.ReadAllText(full) : null;
	}

	/// <summary>A new player goes through the intro as `side` with the initials KR, to the main page.</summary>
	public string PlayIntro(string side = "autobotToggle")
	{
		return Run("wait 3", "tap nextButton", "wait 2", "tap textBox/nextButton", "wait 1", "tap textBox/nextButton",
			"wait 1", "tap nextButton", "wait 2", "tap " + side, "tap nextButton", "wait 2", "tap nextButton", "wait 1",
			"tap nextButton", "wait 1", "tap missionButton", "wait 2", "center leftScroller K", "center rightScroller R",
			"wait 1", "tap nextButton", "wait 2", "tap nextButton", "wait 5");
	}

	/// <summary>The data folder of a player who has been through the intro as `side`.</summary>
	public static string PlayedFolder(string server = "http://127.0.0.1:9/", string side = "autobotToggle")
	{
		string data = NewFolder();
		using (Play play = new Play(data, server))
		{
			play.PlayIntro(side);
		}
		return data;
	}

	public void Dispose()
	{
		Host.Reset();
		Console.SetOut(_console);
		Console.SetError(_error);
	}
}

/// <summary>
/// The backend stand-in on a free loopback port, for one test, over its own copy of the content
/// with (file, text, replacement) edits.
/// </summary>
public sealed class Backend : IDisposable
{
	public readonly BackendServer Server;
	public readonly string ContentDir = Play.NewFolder();

	public Backend(int latestBuild = 0, params string[] edits)
	{
		string from = Path.Combine(AppContext.BaseDirectory, "content");
		foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
		{
			string to = Path.Combine(ContentDir, Path.GetRelativePath(from, file));
			Directory.CreateDirectory(Path.GetDirectoryName(to));
			System.IO.File.Copy(file, to);
		}
		for (int i = 0; i < edits.Length; i += 3)
		{
			string path = Path.Combine(ContentDir, edits[i]);
			string text = System.IO.File.ReadAllText(path);
			Assert.Contains(edits[i + 1], text);
			System.IO.File.WriteAllText(path, text.Replace(edits[i + 1], edits[i + 2]));
		}
		Server = new BackendServer(0, latestBuild, ContentDir);
		Server.Start();
	}

	public string Url { get { return Server.Url; } }

	public void Dispose()
	{
		Server.Stop();
	}
}
