// Stand-in for the Android native audio and share plug-ins: loads answer on a later frame, and
// what would be played or shared is recorded and printed.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AndroidNativeAudio
{
	static int poolSize;
	static List<string> files = new List<string>();

	/// <summary>The files played, in order.</summary>
	public static List<string> played = new List<string>();

	public static void makePool(int maxStreams)
	{
		poolSize = maxStreams;
	}

	/// <summary>Gives the file an id, and calls back with it on the next frame.</summary>
	public static int load(string audioFile, bool usePersistentDataPath, Action<int> callback)
	{
		if (poolSize == 0)
			throw new InvalidOperationException("makePool must come before load");
		files.Add(audioFile);
		int id = files.Count;
		if (callback != null)
			Engine.Later(() => callback(id));
		return id;
	}

	public static void play(int fileID, float leftVolume, float rightVolume, int priority, int loop, float rate)
	{
		string file = files[fileID - 1];
		played.Add(file);
		Console.WriteLine("play: " + file);
	}
}

public static class AndroidSocialGate
{
	public static void StartShareIntent(string caption, string message, string subject)
	{
		Console.WriteLine("share: " + caption + " | " + message);
	}
}
