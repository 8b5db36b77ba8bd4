// The engine's part at the start: opens the first scene with the player signed in, runs the player
// loop in real time, and reads console lines as the engine's input would deliver clicks and typing:
//   <object> <method> [arg]   sends that message to the object (a click is "<button> OnClick")
//   <object> = <text>         sets the text of that object's label (typing)
//   show <object>             prints the label texts under the object
//   wait <seconds>            lets the game run that long before the next line
//   quit                      sends OnApplicationQuit and ends
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		if (args.Length < 2)
		{
			Console.WriteLine("usage: Example <playerId> <racerName> [<friendId>:<friendName> ...]");
			return 2;
		}
		Scenes.Start(int.Parse(args[0]), args[1]);
		// Friends saved by an earlier session (the game keeps them in PlayerPrefs).
		for (int i = 2; i < args.Length; i++)
		{
			string[] friend = args[i].Split(new[] { ':' }, 2);
			GameState.AddFriend(friend[0], friend[1], true);
		}

		BlockingCollection<string> lines = new BlockingCollection<string>();
		new Thread(() =>
		{
			string line;
			while ((line = Console.ReadLine()) != null) lines.Add(line);
			lines.CompleteAdding();
		}) { IsBackground = true }.Start();

		Stopwatch clock = Stopwatch.StartNew();
		double last = 0, waitUntil = 0;
		while (true)
		{
			double now = clock.Elapsed.TotalSeconds;
			Engine.Frame((float)Math.Min(now - last, 0.1));
			last = now;
			if (now >= waitUntil)
			{
				if (lines.TryTake(out string line))
				{
					float wait;
					if (!Run(line.Trim(), out wait)) break;
					waitUntil = now + wait;
				}
				else if (lines.IsCompleted) break;
			}
			Thread.Sleep(10);
		}
		Engine.Quit();
		Engine.Frame(0.02f);
		return 0;
	}

	/// <summary>An active object by name, or by a path of names below it; a number picks a child by index.</summary>
	static GameObject Find(string path)
	{
		string[] parts = path.Split('/');
		GameObject found = GameObject.Find(parts[0]);
		for (int i = 1; i < parts.Length && found != null; i++)
		{
			Transform child = int.TryParse(parts[i], out int index)
				? (index < found.transform.childCount ? found.transform.GetChild(index) : null)
				: found.transform.Find(parts[i]);
			found = child != null && child.gameObject.activeInHierarchy ? child.gameObject : null;
		}
		return found;
	}

	/// <summary>Runs one console line; false for quit.</summary>
	public static bool Run(string line, out float wait)
	{
		wait = 0f;
		if (line.Length == 0 || line.StartsWith("#")) return true;
		string[] words = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
		if (words[0] == "quit") return false;
		if (words[0] == "wait")
		{
			wait = float.Parse(words[1], CultureInfo.InvariantCulture);
			return true;
		}
		GameObject target = Find(words.Length > 1 && words[0] == "show" ? words[1] : words[0]);
		if (target == null)
		{
			Console.WriteLine("> no active object named " + (words[0] == "show" ? words[1] : words[0]));
		}
		else if (words[0] == "show")
		{
			foreach (UILabel label in target.GetComponentsInChildren<UILabel>())
				Console.WriteLine("> " + label.name + ": " + label.text);
		}
		else if (words.Length > 1 && words[1] == "=")
		{
			target.GetComponent<UILabel>().text = words.Length > 2 ? words[2] : string.Empty;
		}
		else if (words.Length > 1)
		{
			target.SendMessage(words[1], words.Length > 2 ? words[2] : null);
		}
		return true;
	}
}
