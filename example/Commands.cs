// The host's input in place of touches and keys: typed commands, one a line. Each command runs the
// game at least one frame after it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

public class Commands
{
	private TextWriter _output;

	/// <summary>Where show and errors go; Console.Out (as it is at the time) when none was given.</summary>
	public TextWriter Output
	{
		get { return _output ?? Console.Out; }
	}

	public Commands(TextWriter output = null)
	{
		_output = output;
	}

	/// <summary>Reads and runs commands until quit or the end of the input; echo prints each one first.</summary>
	public void RunAll(TextReader input, bool echo = false)
	{
		string line;
		while ((line = input.ReadLine()) != null)
		{
			if (echo)
				Output.WriteLine("> " + line);
			if (!Run(line))
				break;
		}
	}

	/// <summary>
	/// Runs one command: show, tap NAME [N], slide NAME VALUE, center NAME TEXT, key escape,
	/// wait SECONDS, quit. Returns false for quit.
	/// </summary>
	public bool Run(string line)
	{
		string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0 || words[0].StartsWith("#"))
			return true;
		try
		{
			switch (words[0])
			{
				case "quit":
					return false;
				case "show":
					Output.Write(Show());
					break;
				case "tap":
					Tap(words[1], words.Length > 2 ? int.Parse(words[2]) : 1);
					break;
				case "slide":
					Slide(words[1], float.Parse(words[2], CultureInfo.InvariantCulture));
					break;
				case "center":
					Center(words[1], string.Join(" ", words.Skip(2)));
					break;
				case "key":
					if (words[1] != "escape")
						throw new ArgumentException("unknown key " + words[1]);
					Host.PressKey(KeyCode.Escape);
					break;
				case "wait":
					Host.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
					break;
				default:
					throw new ArgumentException("unknown command " + words[0]);
			}
		}
		catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException)
		{
			Output.WriteLine("error: " + (e is IndexOutOfRangeException ? "missing argument" : e.Message));
		}
		Host.Step();
		return true;
	}

	/// <summary>
	/// The screen: each active button, toggle, slider, label and texture, by object name, in
	/// hierarchy order, one a line.
	/// </summary>
	public static string Show()
	{
		StringBuilder text = new StringBuilder();
		foreach (GameObject g in Active())
		{
			foreach (Component c in g.GetComponents<Component>())
			{
				if (c is UIButton button)
					text.AppendLine("button " + (button.isEnabled ? "" : "(disabled) ") + g.name);
				else if (c is UIToggle toggle)
					text.AppendLine("toggle " + g.name + (toggle.value ? " on" : " off"));
				else if (c is UIProgressBar bar)
					text.AppendLine("slider " + g.name + " " + bar.value.ToString("0.00", CultureInfo.InvariantCulture));
				else if (c is UILabel label)
					text.AppendLine("label " + g.name + ": " + label.text.Replace("\r", "").Replace("\n", "\\n"));
				else if (c is UITexture texture && texture.mainTexture != null)
					text.AppendLine("texture " + g.name + " " + texture.mainTexture.width + "x" + texture.mainTexture.height);
			}
		}
		return text.ToString();
	}

	/// <summary>
	/// The Nth (from 1) active object named NAME, or whose path ends in NAME (a/b/c), in hierarchy
	/// order; null when there is none.
	/// </summary>
	public static GameObject Find(string name, int n = 1)
	{
		string[] path = name.Split('/');
		foreach (GameObject g in Active())
		{
			Transform t = g.transform;
			int i = path.Length - 1;
			while (i >= 0 && t != null && t.name == path[i])
			{
				t = t.parent;
				i--;
			}
			if (i < 0 && --n == 0)
				return g;
		}
		return null;
	}

	/// <summary>Every active object, depth-first in hierarchy order.</summary>
	public static IEnumerable<GameObject> Active()
	{
		Stack<Transform> stack = new Stack<Transform>();
		foreach (GameObject root in Host.Roots.Reverse())
			stack.Push(root.transform);
		while (stack.Count > 0)
		{
			Transform t = stack.Pop();
			if (!t.gameObject || !t.gameObject.activeSelf)
				continue;
			yield return t.gameObject;
			for (int i = t.childCount - 1; i >= 0; i--)
				stack.Push(t.GetChild(i));
		}
	}

	private static GameObject Need(string name, int n = 1)
	{
		GameObject g = Find(name, n);
		if (g == null)
			throw new ArgumentException("no active object " + name + (n > 1 ? " #" + n : ""));
		return g;
	}

	/// <summary>Press, release and click, as a touch does (a disabled button ignores the click).</summary>
	private void Tap(string name, int n)
	{
		GameObject g = Need(name, n);
		g.SendMessage("OnPress", true);
		g.SendMessage("OnPress", false);
		g.SendMessage("OnClick");
	}

	private void Slide(string name, float value)
	{
		UIProgressBar bar = Need(name).GetComponent<UIProgressBar>();
		if (bar == null)
			throw new ArgumentException(name + " is not a slider");
		bar.value = value;
	}

	/// <summary>Centers the scroll view on its child whose name or label text is text.</summary>
	private void Center(string name, string text)
	{
		UICenterOnChild center = Need(name).GetComponentInChildren<UICenterOnChild>();
		if (center == null)
			throw new ArgumentException(name + " has nothing to center");
		foreach (Transform child in center.transform)
		{
			UILabel label = child.GetComponent<UILabel>();
			if (child.name == text || (label != null && label.text == text))
			{
				center.CenterOn(child);
				return;
			}
		}
		throw new ArgumentException(name + " has no child " + text);
	}
}
