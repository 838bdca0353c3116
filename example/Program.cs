// The start: builds the scene, then runs frames and reads one command a line until the input ends or
// the game quits. Usage: dotnet run --project example -- [songs folder]
using System;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		Player.Start(args.Length > 0 ? args[0] : "songs", "PlayerPrefs.txt");
		string line;
		while (!EngineHost.quitRequested && (line = Console.ReadLine()) != null)
			if (line.Trim().Length > 0 && !Player.Run(line))
				Console.WriteLine("commands: wait S | click NAME | tap X Y | key escape | pause | resume | show");
	}
}
