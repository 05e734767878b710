// Starts the game scene and plays it from commands on standard input, one a line, until the input
// ends or the game quits.
using System;
using System.Globalization;
using System.Reflection;
using UnityEngine;

public static class Program
{
	/// <summary>
	/// Skips blank lines and echoes any line Run rejects; when input ends without the game
	/// quitting, Application.Quit still runs the OnApplicationQuit handlers and saves PlayerPrefs.
	/// </summary>
	public static void Main()
	{
		Scene scene = Scene.Load();
		string line;
		// Quitting is tested before reading, so no line is consumed once the game has quit.
		while (!EngineHost.Quitting && (line = Console.ReadLine()) != null)
		{
			// Words are split on single spaces, so a doubled space leaves an empty word; "swipe 1
			// 2 left" then has five words and is rejected.
			if (line.Trim().Length > 0 && !Run(scene, line.Trim().Split(' ')))
				Console.WriteLine("can't read: " + line);
		}
		if (!EngineHost.Quitting)
			Application.Quit();
	}

	static bool Run(Scene scene, string[] words)
	{
		int column, row;
		float seconds;
		KeyCode key;
		GameObject go;
		switch (words[0])
		{
			case "swipe":
				// The index picks the unit step on the line below: "up" is index 3, which gives dx
				// 0 and dy 1.
				int direction = words.Length == 4 ? Array.IndexOf(new[] { "left", "right", "down", "up" }, words[3]) : -1;
				if (direction < 0 || !int.TryParse(words[1], out column) || !int.TryParse(words[2], out row))
					return false;
				scene.Swipe(column, row, new[] { -1, 1, 0, 0 }[direction], new[] { 0, 0, -1, 1 }[direction]);
				return true;
			case "click":
				if (words.Length != 2 || Array.IndexOf(new[] { "Explode", "Hint", "DataView" }, words[1]) < 0)
					return false;
				// The click counts only during the next frame, so one Step lets OnGUI see it
				// before it is cleared.
				EngineHost.Click(words[1]);
				EngineHost.Step();
				return true;
			case "wait":
				// Invariant culture makes "0.5" parse on any locale; Wait turns it into 15 frames
				// of 1/30 second.
				if (words.Length != 2 || !float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
					return false;
				EngineHost.Wait(seconds);
				return true;
			case "key":
				if (words.Length != 2 || !Enum.TryParse(words[1], out key))
					return false;
				EngineHost.HoldKey(key);
				EngineHost.Step();
				return true;
			case "send":
				if (words.Length < 3 || words.Length > 4 || !scene.Objects.TryGetValue(words[1], out go))
					return false;
				return Send(go, words[2], words.Length == 4 ? words[3] : null);
		}
		return false;
	}

	// Converts the value to the type of the parameter that the receiving method takes.
	static bool Send(GameObject go, string method, string text)
	{
		foreach (MonoBehaviour b in go.transform.GetComponents<MonoBehaviour>())
		foreach (MethodInfo info in b.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
		{
			if (info.Name != method || info.GetParameters().Length != (text == null ? 0 : 1))
				continue;
			try
			{
				object value = text == null ? null : Convert.ChangeType(text, info.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture);
				// SendMessage reaches every component with a method of that name, not only the one
				// matched here, and the first match ends the search.
				go.SendMessage(method, value);
				return true;
			}
			catch (FormatException)
			{
				// Text that does not convert to the parameter's type counts as an unreadable line.
				return false;
			}
		}
		return false;
	}
}
