// The start: builds the scene, runs its first frame, then one command a line until the input
// ends or the game quits.
using System;
using UnityEngine;

public static class Program
{
	public static void Main()
	{
		Scene scene = Scene.Build();
		Engine.Step();
		string line;
		while (!Engine.HasQuit && (line = Console.ReadLine()) != null)
			scene.Run(line);
	}
}
