// Starts the game as the device would: builds the main scene, runs a few frames, then takes typed
// commands from standard input until quit or the end of the input.
using System;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		SceneOptions options;
		try
		{
			options = SceneOptions.Parse(args);
		}
		catch (Exception e) when (e is ArgumentException || e is IndexOutOfRangeException)
		{
			Console.Error.WriteLine("usage: dotnet run --project example -- [--server URL] [--data DIR] [--offline]");
			return 2;
		}
		Scene.Build(options);
		for (int i = 0; i < 3; i++)
			Host.Step();
		new Commands().RunAll(Console.In, Console.IsInputRedirected);
		return 0;
	}
}
