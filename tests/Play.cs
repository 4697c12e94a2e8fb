using System;
using System.Collections;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game as a new process would and plays it as a finger would.</summary>
public static class Play
{
	public static Scene scene;

	/// <summary>
	/// A new start: the game's static state as a fresh process has it, the example's scene, its
	/// first frame. fresh also forgets the saves and the store account.
	/// </summary>
	public static Scene Start(bool fresh = true)
	{
		if (fresh)
		{
			PlayerPrefs.DeleteAll();
			AndroidInAppPurchaseManager.Client.Inventory.Purchases.Clear();
		}
		AndroidNativeAudio.played.Clear();
		foreach (Type t in typeof(Core).Assembly.GetTypes())
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
			{
				if (f.IsLiteral || f.IsInitOnly || t.ContainsGenericParameters)
					continue;
				object value = f.GetValue(null);
				if (value is IList)
					((IList)value).Clear();
				else
					f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
			}
		scene = Scene.Build();
		Engine.Step();
		return scene;
	}

	public static void Wait(float seconds)
	{
		Engine.Run(seconds);
	}

	public static void Do(string command)
	{
		Assert.True(scene.Run(command), command);
	}

	/// <summary>Once the notes have loaded, plays the song of that row and waits for the fades.</summary>
	public static void Song(int row)
	{
		for (int i = 0; i < 150 && SoundController.GetInstance().loading_obj.activeSelf; i++)
			Engine.Step();
		Do("click SongItem" + row + " PlaySong");
		Wait(1f);
	}

	/// <summary>The lowest tile not tapped yet, once it is on screen.</summary>
	public static NodeData Next()
	{
		for (int i = 0; i < 90; i++)
		{
			NodeData low = null;
			foreach (NodeData nd in Core.GetInstance().mc_PlayMap.listNodesInWork)
				if (!nd.isUse && (low == null || nd.tr.position.y < low.tr.position.y))
					low = nd;
			if (low != null && Camera.main.WorldToScreenPoint(low.tr.position).y < 1150f)
				return low;
			Engine.Step();
		}
		throw new Exception("no tile came");
	}

	/// <summary>Touches the tile near its bottom, holds it that long, and lifts.</summary>
	public static NodeData Tap(NodeData nd = null, float hold = 0f)
	{
		nd = nd ?? Next();
		Vector3 p = Camera.main.WorldToScreenPoint(nd.tr.position);
		Do("touch " + (int)p.x + " " + (int)(Math.Max(p.y, 0f) + 40f));
		Wait(hold);
		Do("release");
		return nd;
	}

	/// <summary>The visible row of the song list that shows that store entry of the open tab.</summary>
	public static SongItem Row(int entry)
	{
		SongItem found = Core.GetInstance().mc_Menu_GUI.listSongItems.Find(r => ((RectTransform)r.transform).anchoredPosition.y == -110 - entry * 240);
		Assert.NotNull(found);
		return found;
	}

	/// <summary>Touches a point where only the playfield lies, so the tap misses every tile.</summary>
	public static void Miss()
	{
		for (int y = 60; y < 1280; y += 100)
			for (int x = 30; x < 720; x += 90)
			{
				Vector3 p = Camera.main.ScreenToWorldPoint(new Vector3(x, y, 0f));
				RaycastHit2D hit = Physics2D.Raycast(new Vector2(p.x, p.y), Vector2.zero, 0f, 1 << 8);
				if (hit.collider != null && !hit.collider.CompareTag("Note"))
				{
					Do("touch " + x + " " + y);
					Do("release");
					return;
				}
			}
		throw new Exception("no empty place");
	}
}
