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
		scene.Run("help");
		string line;
		while (!Engine.HasQuit && (line = Console.ReadLine()) != null)
		{
			try
			{
				scene.Run(line);
			}
			catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
			{
				scene.Run("help");
			}
		}
	}
}
