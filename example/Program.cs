// The host: the engine's part of the program. It registers the scenes that Scenes builds, loads the first,
// runs the frame loop at a fixed step and reads the player's commands from standard input, one a line:
//   <key name>        a key pressed for one frame (Return, Escape, LeftArrow, ...)
//   hold <key> <s>    a key held down for that long
//   click <path>      the mouse pressed and released over that object's collider
//   wait <seconds>    frames run for that long
//   screen            prints what a player would see
//   suspend, resume   the program suspended or resumed by its platform
//   quit              ends the program (so does the end of standard input)
using System;
using System.Globalization;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		Scenes.Register();
		Application.LoadLevel(0);
		string line;
		while (!Engine.quitRequested && (line = Console.In.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0)
				continue;
			if (line == "quit")
				break;
			Run(line);
		}
		Application.Quit();
		return 0;
	}

	public static void Run(string command)
	{
		string[] parts = command.Split(new char[] { ' ' }, 2);
		string argument = parts.Length > 1 ? parts[1].Trim() : "";
		string[] held = argument.Split(' ');
		KeyCode key;
		if (parts[0] == "wait")
			Host.Wait(float.Parse(argument, CultureInfo.InvariantCulture));
		else if (parts[0] == "hold" && held.Length == 2 && Enum.TryParse(held[0], true, out key))
			Host.Hold(key, float.Parse(held[1], CultureInfo.InvariantCulture));
		else if (parts[0] == "screen")
			Console.Write(Host.Screen());
		else if (parts[0] == "suspend" || parts[0] == "resume")
			Engine.ApplicationPause(parts[0] == "suspend");
		else if (parts[0] == "click")
		{
			if (!Host.Click(argument))
				Console.WriteLine("No object to click at " + argument);
		}
		else if (Enum.TryParse(parts[0], true, out key))
			Host.Press(key);
		else
			Console.WriteLine("Unknown command: " + command);
	}
}
