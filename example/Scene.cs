// The engine's part of the start: builds the objects the game's scene holds, sets their fields as
// the scene would, and runs frames on typed commands (see README).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the objects the game's scene holds and drives them by typed commands. panels and labels
/// record what Show prints, and canvas is the default parent for new panels and labels.
/// </summary>
public class Scene
{
	public Core core;
	public GameObject lamp;
	/// <summary>
	/// Holds every object made by Panel, plus the menu and results roots added by hand. Show prints
	/// the names of the active ones, in the order they were added.
	/// </summary>
	public List<GameObject> panels = new List<GameObject>();
	public List<Text> labels = new List<Text>();
	/// <summary>
	/// Create sets this first, because Panel and Label fall back to it when they are given no
	/// parent.
	/// </summary>
	Transform canvas;

	/// <summary>A new scene in place of any earlier one; its first frame runs Awake and Start.</summary>
	public static Scene Build()
	{
		Engine.Reset();
		Scene scene = new Scene();
		scene.Create();
		return scene;
	}

	/// <summary>
	/// The z of the local position is always 0. Since types comes after the optional x and y, any
	/// caller that passes types must also give x and y.
	/// </summary>
	static GameObject Make(string name, Transform parent, float x = 0f, float y = 0f, params Type[] types)
	{
		GameObject go = new GameObject(name, types);
		go.transform.parent = parent;
		go.transform.localPosition = new Vector3(x, y, 0f);
		return go;
	}

	/// <summary>
	/// Makes a plain object at the parent's origin with a single component T and returns that
	/// component, so the caller can set its fields.
	/// </summary>
	static T Add<T>(string name, Transform parent = null) where T : Component
	{
		return Make(name, parent).AddComponent<T>();
	}

	GameObject Panel(string name, bool active, Transform parent = null)
	{
		// The active state is set before the object is registered. Show reports only panels that
		// are active in the hierarchy.
		GameObject go = Make(name, parent ?? canvas);
		go.SetActive(active);
		panels.Add(go);
		return go;
	}

	Text Label(string name, Transform parent = null)
	{
		// Registering the label lets Show print its text whenever its object is active.
		Text t = Add<Text>(name, parent ?? canvas);
		labels.Add(t);
		return t;
	}

	// The three star and three crown images, lit and unlit, that a song row and the results share.
	static void StarImages(object target, Transform parent)
	{
		// Each pattern is formatted with 1 to 3, giving twelve names; for example "corona_{0}_off"
		// with i = 2 gives "corona_2_off". Reflection looks up a public instance field of that
		// name on the target's runtime type, so both SongItem and GameOver_GUI need all twelve
		// fields. Each Image object is named after its field.
		foreach (string field in new[] { "star_{0}_on", "star_{0}_off", "corona_{0}_on", "corona_{0}_off" })
			for (int i = 1; i <= 3; i++)
				target.GetType().GetField(string.Format(field, i)).SetValue(target, Add<Image>(string.Format(field, i), parent));
	}

	static GameObject Effect(string name)
	{
		GameObject go = new GameObject(name, typeof(ParticleSystem), typeof(FXAutoDestroy));
		// Core gets the object only after Engine.MakePrefab has handled it, the same treatment the
		// lamp gets at the end of Create.
		Engine.MakePrefab(go);
		return go;
	}

	void Create()
	{
		canvas = new GameObject("Canvas").transform;
		core = Add<Core>("Core");
		core.sp_fader = Add<Image>("Fader", canvas);
		// The fader starts as black with alpha 0, which makes it fully transparent.
		core.sp_fader.color = new Color(0f, 0f, 0f, 0f);
		core.effect_finger_miss = Effect("FingerMiss");
		core.effect_note_miss = Effect("NoteMiss");
		core.num_effect_3 = Add<ParticleSystem>("Plus3");
		core.num_effect_5 = Add<ParticleSystem>("Plus5");
		core.num_effect_7 = Add<ParticleSystem>("Plus7");
		// A ParticleSystem plays when its object wakes unless playOnAwake is false. These three
		// stay idle until something calls Play.
		core.num_effect_3.playOnAwake = core.num_effect_5.playOnAwake = core.num_effect_7.playOnAwake = false;
		core.hide_effect_gameover = Panel("HideEffect", false);
		core.game_panel = Panel("GamePanel", false);
		core.continue_panel = Panel("ContinuePanel", false);
		core.gift_panel = Panel("GiftPanel", false);
		core.endless = Panel("Endless", false);
		core.score_game_GUI = Label("Score");
		core.score_game_GUI.transform.position = new Vector3(0f, 4f, 0f);
		core.score_game_GUI.gameObject.SetActive(false);
		core.continue_timer_GUI = Label("ContinueTimer", core.continue_panel.transform);
		core.gift_count_GUI = Label("GiftCount", core.gift_panel.transform);
		for (int i = 0; i < 285; i++)
		{
			// 284 songs and one gem row, at 50, the one row tab 0 has room for; five free songs;
			// songs for a video every 20 rows from 12.
			StoreData sd = new StoreData();
			sd.isCristals = i == 50;
			sd.isAds = !sd.isCristals && i % 20 == 12;
			// Worked cases: i = 3 is free; i = 12 is a video song that still has price 22; i = 50
			// is the gem row at price 0; i = 70 costs 80. Since 50 % 20 is 10, the gem row can
			// never also be a video row.
			sd.price_item = i < 5 || sd.isCristals ? 0 : 10 + i;
			core.listStoreDatas.Add(sd);
		}
		CreateMenu();
		CreateGameOver();
		CreatePlayfield();
		SoundController sound = Add<SoundController>("SoundController");
		// Unlike the other panels, the loading panel starts active.
		sound.loading_obj = Panel("Loading", true);
		sound.source_hand = sound.gameObject.AddComponent<AudioSource>();
		sound.source_second_hand = sound.gameObject.AddComponent<AudioSource>();
		string[] letters = { "C", "C#", "D", "D#", "E", "F", "F#", "G", "G#", "A", "A#", "B" };
		// Eighty-eight notes, named by letter and octave i / 12: i = 9 gives "A0", i = 12 gives
		// "C1", and i = 96 gives "C8". Index i - 9 is the name just added, so each clip is named
		// after its note.
		for (int i = 9; i < 97; i++)
		{
			sound.listNotesNames.Add(letters[i % 12] + (i / 12));
			sound.listNotesClips.Add(new AudioClip { name = sound.listNotesNames[i - 9] });
		}
		sound.menu_clip = new AudioClip { name = "click" };
		sound.gameover_clip = new AudioClip { name = "gameover" };
		sound.firework = new AudioClip { name = "firework" };
		GraphicsResources graphics = Add<GraphicsResources>("GraphicsResources");
		// Skins are added in the order green, blue, yellow, red. GetSpriteByColor indexes this
		// list by the enum's integer value, so only values 0 to 3 find a skin.
		Color[] colors = { new Color(0f, 1f, 0f), new Color(0f, 0f, 1f), new Color(1f, 1f, 0f), new Color(1f, 0f, 0f) };
		foreach (Color c in colors)
		{
			graphics.listSkins.Add(new SkinsData { center_big_very = new Sprite(), center_big = new Sprite(), center = new Sprite(), top = new Sprite(),
				bottom = new Sprite(), circle = new Sprite(), single = new Sprite(), mat_line_particle = new Material(), def_color = c });
		}
		Add<GoogleAdMobManager>("GoogleAdMobManager");
		Add<GoogleBillingManager>("GoogleBillingManager");
		Add<SaveManager>("SaveManager");
		Add<FPSCounter>("FPSCounter").fps_txt = Label("FPS");
		lamp = new GameObject("Lamp", typeof(SpriteRenderer), typeof(LampAnim));
		Engine.MakePrefab(lamp);
	}

	void CreateMenu()
	{
		Menu_GUI menu = Add<Menu_GUI>("Menu_GUI", canvas);
		core.mc_Menu_GUI = menu;
		// The menu is not made by Panel, so it is registered here by hand for Show to see.
		panels.Add(menu.gameObject);
		core.total_crystals_GUI = Label("Gems", menu.transform);
		core.total_hearts_GUI = Label("Hearts", menu.transform);
		core.heart_timer_GUI = Label("HeartTimer", menu.transform);
		List<GameObject> tabs = new List<GameObject>();
		for (int i = 0; i < 3; i++)
			tabs.Add(Make("Tab" + i, menu.transform));
		// listTabs is a non-public instance field of Menu_GUI, so it is set through reflection
		// with the three tab objects.
		typeof(Menu_GUI).GetField("listTabs", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(menu, tabs);
		menu.content_screoll_ui = (RectTransform)Make("Content", menu.transform, 0f, 0f, typeof(RectTransform)).transform;
		menu.content_screoll_ui.sizeDelta = new Vector2(720f, 0f);
		// Rows 1 to 7 go to listSongItems and rows 8 and 9 to the buffer list. Each row starts at
		// anchored y 500, and Show skips rows above 0, so a row prints only once the menu moves it
		// down.
		for (int i = 1; i <= 9; i++)
		{
			SongItem row = Make("SongItem" + i, menu.content_screoll_ui, 0f, 0f, typeof(RectTransform)).AddComponent<SongItem>();
			((RectTransform)row.transform).anchoredPosition = new Vector2(0f, 500f);
			Transform t = row.transform;
			row.song_block = Make("SongBlock", t);
			row.ads_block = Make("AdsBlock", t);
			row.cristal_block = Make("GemBlock", t);
			row.new_flag = Make("New", t);
			row.songNumber = Add<Text>("Number", row.song_block.transform);
			row.songName = Add<Text>("Name", row.song_block.transform);
			row.songDesc = Add<Text>("Singer", row.song_block.transform);
			row.songPrice = Add<Text>("Price", row.song_block.transform);
			row.play_btn = Make("Play", row.song_block.transform);
			row.buy_btn = Make("Buy", row.song_block.transform);
			// The video block has its own number, name, singer and buttons. Row reads
			// songNumberAds when the row is a video row.
			row.songNumberAds = Add<Text>("Number", row.ads_block.transform);
			row.songNameAds = Add<Text>("Name", row.ads_block.transform);
			row.songDescAds = Add<Text>("Singer", row.ads_block.transform);
			row.play_ads_btn = Make("Play", row.ads_block.transform);
			row.buy_ads_btn = Make("Video", row.ads_block.transform);
			StarImages(row, t);
			(i <= 7 ? menu.listSongItems : menu.listBufferSongItems).Add(row);
		}
		menu.heart_store_obj = Panel("HeartStore", false);
		menu.cristals_store_obj = Panel("GemStore", false);
		core.store_hearts_GUI = Label("StoreHearts", menu.heart_store_obj.transform);
		core.store_crystals_GUI = Label("StoreGems", menu.cristals_store_obj.transform);
	}

	void CreateGameOver()
	{
		GameOver_GUI results = Add<GameOver_GUI>("GameOver_GUI", canvas);
		core.mc_GameOver_GUI = results;
		panels.Add(results.gameObject);
		Transform t = results.transform;
		results.songName_txt = Label("ResultSong", t);
		results.score_txt = Label("ResultScore", t);
		StarImages(results, t);
		// The results panel starts hidden, after its labels and star images are wired.
		results.gameObject.SetActive(false);
		Stars_GUI stars = Add<Stars_GUI>("Stars_GUI", canvas);
		core.mc_Stars_GUI = stars;
		Animator[] anims = new Animator[6];
		for (int i = 0; i < 6; i++)
		{
			// For i = 0 to 2 this gives Star1 to Star3; for i = 3 to 5, i % 3 + 1 gives Crown1 to
			// Crown3. This keeps anims in the order the six fields are assigned below.
			GameObject star = Make((i < 3 ? "Star" : "Crown") + (i % 3 + 1), stars.transform);
			star.AddComponent<StarDisable>();
			anims[i] = star.AddComponent<Animator>();
		}
		stars.anim_star_1 = anims[0]; stars.anim_star_2 = anims[1]; stars.anim_star_3 = anims[2];
		stars.anim_corona_1 = anims[3]; stars.anim_corona_2 = anims[4]; stars.anim_corona_3 = anims[5];
	}

	void CreatePlayfield()
	{
		GameObject cam = new GameObject("Main Camera", typeof(Camera));
		// Camera.main only returns an enabled, active camera tagged MainCamera.
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(0f, 0f, -10f);
		MoveCamera mover = cam.AddComponent<MoveCamera>();
		core.mc_MoveCamera = mover;
		mover.listBgs.Add(Make("Background1", null).transform);
		mover.listBgs.Add(Make("Background2", null, 0f, 9.83f).transform);
		for (int i = 0; i < 3; i++)
		{
			mover.listBgs_borders_1.Add(Make("Border1_" + i, cam.transform).transform);
			mover.listBgs_borders_2.Add(Make("Border2_" + i, cam.transform).transform);
		}
		// The playfield: taps that miss every tile land on it, behind the tiles.
		GameObject field = Make("Playfield", cam.transform, 0f, 0f, typeof(BoxCollider2D));
		// With the camera at z -10, the field sits at world z 0 while tiles sit at z -1.
		// RaycastAll sorts by ascending z, so a tile under a tap comes before the field. Layer 8
		// is the tiles' layer too, so one mask finds both.
		field.transform.localPosition = new Vector3(0f, 0f, 10f);
		field.layer = 8;
		// With orthographic size 5 on a 720x1280 screen, the view is 10 high and 5 × 720 / 1280 ×
		// 2 = 5.625 wide. The box therefore covers the whole view.
		field.GetComponent<BoxCollider2D>().size = new Vector2(5.625f, 10f);
		PlayMap map = Add<PlayMap>("PlayMap");
		core.mc_PlayMap = map;
		map.listPokemonsSprites.Add(new Sprite { name = "tile" });
		string[] codes = { "L", "M", "K", "KL", "J" };
		int[] lengths = { 1, 1, 2, 3, 4 };
		// Five codes of ten tiles each make a pool of 50. For example, "KL" becomes code "KL_0.5"
		// with 3 rows.
		for (int c = 0; c < codes.Length; c++)
			for (int i = 0; i < 10; i++)
				map.listNodesBuffer.Add(Tile(codes[c] + "_0.5", lengths[c], i));
	}

	// A tile of that many rows (2.4 high each), its bottom at its position; hold tiles get a hand
	// point at each row but the first.
	static NodeData Tile(string code, int rows, int index)
	{
		// A 3-row tile is 7.2 high. Offsetting the box by half the height puts the box between the
		// tile's bottom and its top.
		float height = 2.4f * rows;
		GameObject go = new GameObject("Tile_" + code + "_" + index, typeof(SpriteRenderer), typeof(BoxCollider2D));
		go.tag = "Note";
		go.layer = 8;
		// Pooled tiles are parked at x -7, outside the view's half-width of 2.8125 around x 0.
		go.transform.position = new Vector3(-7f, 0f, -1f);
		BoxCollider2D box = go.GetComponent<BoxCollider2D>();
		box.size = new Vector2(1.33f, height);
		box.offset = new Vector2(0f, height / 2f);
		NodeData nd = go.AddComponent<NodeData>();
		nd.cod_id = code;
		nd.top_point = Make("Top", go.transform, 0f, height).transform;
		nd.slize_top = Make("Slice", go.transform, 0f, 0.62f).transform;
		// A one-row tile gets a single sprite and a disabled AnimationUser, which fades the sprite
		// once enabled. It returns without hand points or a line.
		if (rows == 1)
		{
			nd.spr_single = Add<SpriteRenderer>("Single", go.transform);
			nd.single_hide = go.AddComponent<AnimationUser>();
			nd.single_hide.enabled = false;
			return nd;
		}
		nd.spr_bottom = Add<SpriteRenderer>("Bottom", go.transform);
		nd.spr_top = Add<SpriteRenderer>("TopSprite", nd.slize_top);
		nd.ls_spr_centers.Add(Add<SpriteRenderer>("Center", go.transform));
		// A 4-row tile gets hand points at 2.4, 4.8 and 7.2.
		for (int i = 1; i < rows; i++)
			nd.listSecondHandPoints.Add(Make("Hand" + i, go.transform, 0f, 2.4f * i).transform);
		GameObject line = Make("Line", go.transform, 0f, 0f, typeof(ParticleSystem), typeof(ParticleSystemRenderer));
		nd.line_particlesystem = line.GetComponent<ParticleSystem>();
		return nd;
	}

	/// <summary>Runs one typed command; false for a line it does not know.</summary>
	public bool Run(string line)
	{
		// A blank line does nothing and runs no frame.
		string[] w = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0)
			return true;
		// A missing word throws IndexOutOfRangeException and a non-number throws FormatException;
		// Program catches both and prints help. The int.Parse in click throws FormatException in
		// the same way.
		Func<int, float> number = i => float.Parse(w[i], CultureInfo.InvariantCulture);
		switch (w[0])
		{
			case "click":
				// Both an object name and a method name are needed, so fewer than three words
				// count as not found.
				GameObject go = w.Length > 2 ? GameObject.Find(w[1]) : null;
				if (go == null)
				{
					Console.WriteLine("no active object " + (w.Length > 1 ? w[1] : "") + " (click OBJECT METHOD [INT])");
					return false;
				}
				go.SendMessage(w[2], w.Length > 3 ? (object)int.Parse(w[3]) : null);
				break;
			case "touch":
				// If a touch is still down, it is released and a frame runs first, so the new
				// touch begins on its own frame.
				if (Input.touchCount > 0 && Input.GetTouch(0).phase != TouchPhase.Ended)
				{
					Engine.Release();
					Engine.Step();
				}
				Engine.Touch(number(1), number(2));
				break;
			case "move":
				Engine.Move(number(1), number(2));
				break;
			case "release":
				Engine.Release();
				break;
			case "back":
				Engine.PressKey(KeyCode.Escape);
				break;
			case "scroll":
				Scroll(number(1));
				break;
			case "wait":
				// wait and show return early, so neither runs the extra frame that the other
				// commands get.
				Engine.Run(number(1));
				return true;
			case "show":
				Show();
				return true;
			default:
				Console.WriteLine("commands: click OBJECT METHOD [INT], touch X Y, move X Y, release, back, scroll Y, wait SECONDS, show");
				return false;
		}
		Engine.Step();
		return true;
	}

	// Drags the list's content toward height y as a finger would, a little each move.
	void Scroll(float y)
	{
		RectTransform content = core.mc_Menu_GUI.content_screoll_ui;
		// Moves at most 120 per step and reports each step to the menu. Going from 0 to 300 gives
		// 120, 240, 300, which is three calls. The loop ends on exact equality, or after 10000
		// steps at most.
		for (int i = 0; i < 10000 && content.anchoredPosition.y != y; i++)
		{
			float step = Math.Max(-120f, Math.Min(120f, y - content.anchoredPosition.y));
			content.anchoredPosition = new Vector2(content.anchoredPosition.x, content.anchoredPosition.y + step);
			core.mc_Menu_GUI.OnScrollViewChange(content.anchoredPosition);
		}
	}

	/// <summary>Prints the active panels and labels, the song rows, the results and the tiles on screen.</summary>
	public void Show()
	{
		// Frames are turned into seconds at 30 frames a second.
		Console.WriteLine("-- " + (Time.frameCount / 30f).ToString("0.0", CultureInfo.InvariantCulture) + " s");
		List<string> names = panels.FindAll(p => p.activeInHierarchy).ConvertAll(p => p.name);
		Console.WriteLine("panels: " + string.Join(" ", names));
		foreach (Text t in labels)
			if (t.gameObject.activeInHierarchy)
				Console.WriteLine("  " + t.name + ": " + t.text);
		Menu_GUI menu = core.mc_Menu_GUI;
		if (menu.gameObject.activeInHierarchy)
		{
			List<SongItem> rows = new List<SongItem>(menu.listSongItems);
			rows.AddRange(menu.listBufferSongItems);
			// Keeps the rows at y 0 or below and orders them from highest to lowest, so the list
			// prints top first.
			rows.RemoveAll(r => ((RectTransform)r.transform).anchoredPosition.y > 0f);
			rows.Sort((a, b) => ((RectTransform)b.transform).anchoredPosition.y.CompareTo(((RectTransform)a.transform).anchoredPosition.y));
			foreach (SongItem r in rows)
				Console.WriteLine("  " + Row(r));
		}
		GameOver_GUI results = core.mc_GameOver_GUI;
		if (results.gameObject.activeInHierarchy)
			Console.WriteLine("  results: " + Lit(results.star_1_on, results.star_2_on, results.star_3_on) + " stars, "
				+ Lit(results.corona_1_on, results.corona_2_on, results.corona_3_on) + " crowns");
		Stars_GUI stars = core.mc_Stars_GUI;
		Animator[] anims = { stars.anim_star_1, stars.anim_star_2, stars.anim_star_3, stars.anim_corona_1, stars.anim_corona_2, stars.anim_corona_3 };
		// Counts the animators whose objects are active, whose "start" trigger is pending and
		// whose "hide" trigger is not.
		int shown = Array.FindAll(anims, a => a.gameObject.activeSelf && a.GetBool("start") && !a.GetBool("hide")).Length;
		if (shown > 0)
			Console.WriteLine("  stars on screen: " + shown);
		Camera cam = Camera.main;
		foreach (NodeData nd in core.mc_PlayMap.listNodesInWork)
		{
			// Projects each working tile's bottom (its transform) and its top point onto the
			// screen. The tile prints only if that span overlaps 0 to Screen.height.
			Vector3 bottom = cam.WorldToScreenPoint(nd.tr.position), top = cam.WorldToScreenPoint(nd.top_point.position);
			if (top.y >= 0f && bottom.y <= Screen.height)
				Console.WriteLine("  tile " + nd.cod_id + " x=" + Mathf.RoundToInt(bottom.x) + " y=" + Mathf.RoundToInt(bottom.y) + ".." + Mathf.RoundToInt(top.y) + (nd.isUse ? " tapped" : ""));
		}
		GoogleMobileAdBanner banner = GoogleAdMobManager.GetInstance().banner1;
		// There is a banner only if one was created and stored in banner1.
		if (banner != null)
			Console.WriteLine("  banner " + (banner.IsOnScreen ? "shown" : "hidden") + " at " + banner.x + "," + banner.y);
	}

	static string Row(SongItem r)
	{
		if (r.IsCristals)
			return r.name + ": gems for a video";
		// The price is shown only for locked rows.
		string open = r.isOpen ? "open" : "locked, " + r.songPrice.text + " gems";
		return r.name + ": " + (r.IsAds ? "[video] " + r.songNumberAds.text : r.songNumber.text) + ". " + r.songName.text + " - " + r.songDesc.text
			+ " (" + open + (r.new_flag.activeSelf ? ", new" : "") + ") " + Lit(r.star_1_on, r.star_2_on, r.star_3_on) + " stars " + Lit(r.corona_1_on, r.corona_2_on, r.corona_3_on) + " crowns";
	}

	static int Lit(params Image[] images)
	{
		// Counts the images that are enabled, which is what the star and crown totals use.
		return Array.FindAll(images, i => i.enabled).Length;
	}
}
