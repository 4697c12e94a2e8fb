/*
 * Runs the game's scripts as xUnit tests on the UnityEngine classes here, one test for each job.
 * Every test begins with Play.Start and drives the game through Play: Wait for simulated time, Do
 * for commands such as "click Class Method arg", "scroll N" and "back", and Song, Tap and Miss for
 * play. It then asserts on labels, active objects, StaticUserData and PlayerPrefs. Time is
 * Engine's frame clock of 1/30 s, not the wall clock. Culture, Console.Out, PlayerPrefs and
 * singletons are shared static state, so tests that change the culture or the console put them
 * back in finally.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>One test a job of JOBS.md, each started where the game starts it.</summary>
public class JobTests
{
	/// <summary>
	/// Read afresh on each use and never kept, so a test sees the objects present after its latest
	/// Play.Start.
	/// </summary>
	static Core core { get { return Core.GetInstance(); } }

	static Menu_GUI menu { get { return Core.GetInstance().mc_Menu_GUI; } }

	[Fact]
	public void Launch_loads_sheets_and_saves_opens_free_songs_and_hides_loading_once_notes_load()
	{
		Play.Start();
		// The saved SongsData has one '^'-separated entry per song, and this prefix shows the
		// first five songs open and the sixth locked.
		Assert.Equal(284, SongController.listLoadedSongDatas.Count);
		Assert.StartsWith("0,True^0,True^0,True^0,True^0,True^0,False^", PlayerPrefs.GetString("SongsData", ""));
		Assert.Equal("Tune 1", menu.listSongItems[0].songName.text);
		Assert.Equal("0", core.total_crystals_GUI.text);
		Assert.Equal("30", core.total_hearts_GUI.text);
		Assert.True(SoundController.GetInstance().loading_obj.activeSelf);
		// Loading is visible at first and hidden within four seconds of simulated time.
		Play.Wait(4f);
		Assert.False(SoundController.GetInstance().loading_obj.activeSelf);
		Assert.True(GoogleBillingManager.isInited);
	}

	[Fact]
	public void Tabs_and_scrolling_recycle_the_rows_and_gem_and_ad_rows_show_their_blocks()
	{
		Play.Start();
		// Row 50 is brought into view, yet only seven row objects exist because rows are reused as
		// the list moves.
		Play.Do("scroll 11803.4");
		Assert.Equal(7, menu.listSongItems.Count);
		// Row 50 shows the gem block, row 52 the ad block numbered 52, and row 51 an ordinary
		// song.
		SongItem gems = Play.Row(50), ads = Play.Row(52), song = Play.Row(51);
		Assert.True(gems.cristal_block.activeSelf);
		Assert.False(gems.song_block.activeSelf);
		Assert.True(ads.ads_block.activeSelf);
		Assert.False(ads.song_block.activeSelf);
		Assert.Equal("52", ads.songNumberAds.text);
		Assert.Equal("Tune 51", song.songName.text);
		Play.Do("scroll 23043.4");
		Assert.Equal("Tune 100", Play.Row(100).songName.text);
		// Each tab starts its list over: tab 1 at Tune 101 and tab 2 at Tune 201, with the shown
		// number counting from 1 again.
		Play.Do("click Menu_GUI PressTab 1");
		Assert.Equal("Tune 101", Play.Row(0).songName.text);
		Play.Do("click Menu_GUI PressTab 2");
		Assert.Equal("Tune 201", Play.Row(0).songName.text);
		Assert.Equal("1", Play.Row(0).songNumber.text);
	}

	[Fact]
	public void Playing_a_song_fades_to_the_playfield_places_ten_tiles_and_spends_a_heart()
	{
		Play.Start();
		// With no hearts, choosing a song opens the heart store and leaves the menu up.
		StaticUserData.Total_heart = 0;
		Play.Song(1);
		Assert.True(menu.heart_store_obj.activeSelf);
		Assert.True(menu.gameObject.activeSelf);
		Play.Do("click Menu_GUI Close_Store 1");
		StaticUserData.Total_heart = 30;
		Play.Song(1);
		Assert.False(menu.gameObject.activeSelf);
		Assert.True(core.game_panel.activeSelf);
		// Starting places ten tiles and the hearts go from 30 to 29.
		Assert.Equal(10, core.mc_PlayMap.listNodesInWork.Count);
		Assert.Equal("29", core.total_hearts_GUI.text);
		Assert.Equal("L_0.5", core.mc_PlayMap.listNodesInWork[0].cod_id);
		Assert.Equal("K_0.5", core.mc_PlayMap.listNodesInWork[3].cod_id);
	}

	[Fact]
	public void Tapping_tiles_scores_plays_their_notes_recycles_them_lights_stars_and_goes_endless()
	{
		// The sheets write delays such as "0.1" with a dot, whatever the device's decimal comma.
		CultureInfo culture = CultureInfo.CurrentCulture;
		// Put back in finally so that uk-UA, whose decimal separator is a comma, does not carry
		// into other tests.
		CultureInfo.CurrentCulture = new CultureInfo("uk-UA");
		try
		{
			Play.Start();
			Play.Song(1);
			Play.Tap();
			Assert.Equal("1", core.score_game_GUI.text);
			Assert.True(core.mc_MoveCamera.IsMove());
			Play.Tap();
			Play.Tap();
			// Three taps play seven note files, which are compared without folder or extension.
			Assert.Equal(new[] { "C4", "C3", "E4", "G3", "C4", "E4", "C3" }, AndroidNativeAudio.played.ConvertAll(f => Path.GetFileNameWithoutExtension(f)).ToArray());
			// Read before endless mode, so the later check can see the speed rise.
			float speed = core.mc_MoveCamera.GetSpeedBeats();
			string codes = string.Empty;
			for (int i = 0; i < 12; i++)
				codes += Play.Tap().cod_id + " ";
			// The twelfth tile of the sheet is only placed once passed tiles went back to the pool.
			Assert.Contains("J_0.5", codes);
			// After fifteen taps, the second star's start flag is set and the map is in endless
			// mode.
			Assert.True(core.mc_Stars_GUI.anim_star_2.GetBool("start"));
			Assert.True(core.mc_PlayMap.isArcadaMode);
			Assert.True(core.mc_MoveCamera.GetSpeedBeats() > speed);
		}
		finally
		{
			CultureInfo.CurrentCulture = culture;
		}
	}

	[Fact]
	public void Holding_a_long_tile_plays_its_hand_point_and_pays_the_top_bonus()
	{
		Play.Start();
		Play.Song(1);
		Play.Tap();
		Play.Tap();
		Play.Tap();
		NodeData k = Play.Next();
		Assert.Equal("K_0.5", k.cod_id);
		AndroidNativeAudio.played.Clear();
		// The note list was cleared first, so only the held tile's three notes are compared.
		Play.Tap(k, 2f);
		// One point for each of the three earlier taps, plus the held tile's points written out as
		// 1 + 1 + 3.
		Assert.Equal(3 + 1 + 1 + 3, StaticUserData.score);
		Assert.Equal(new[] { "Android Native Audio/G4.mp3", "Android Native Audio/E3.mp3", "Android Native Audio/G3.mp3" }, AndroidNativeAudio.played.ToArray());
	}

	[Fact]
	public void A_miss_counts_down_to_the_gift_whose_close_credits_it_then_the_results_show()
	{
		Play.Start();
		Play.Song(1);
		// Tapping goes on until a star lights, so the score at the miss earns one.
		while (core.mc_Stars_GUI.GetCurrentStars() == 0)
			Play.Tap();
		int score = StaticUserData.score;
		Play.Miss();
		// About 2 s after the miss the continue panel shows 5, and 5 s later the gift panel
		// replaces it.
		Play.Wait(2.1f);
		Assert.True(core.continue_panel.activeSelf);
		Assert.Equal("5", core.continue_timer_GUI.text);
		Play.Wait(5f);
		Assert.False(core.continue_panel.activeSelf);
		Assert.True(core.gift_panel.activeSelf);
		Assert.Equal("+1", core.gift_count_GUI.text);
		// Closing the gift adds one gem to the 0 of a fresh start. The results then show the song,
		// the score at the miss and the first star, both there and on the menu row.
		Play.Do("click Core GiftClose");
		Play.Wait(2.5f);
		Assert.Equal(1, StaticUserData.Total_cristals);
		Assert.True(core.mc_GameOver_GUI.gameObject.activeSelf);
		Assert.Equal("Tune 1", core.mc_GameOver_GUI.songName_txt.text);
		Assert.Equal(score.ToString(), core.mc_GameOver_GUI.score_txt.text);
		Assert.True(core.mc_GameOver_GUI.star_1_on.enabled);
		Assert.True(menu.listSongItems[0].star_1_on.enabled);
	}

	[Fact]
	public void Continue_for_five_gems_or_a_video_resumes_the_run()
	{
		Play.Start();
		Play.Song(1);
		Play.Tap();
		Play.Miss();
		Play.Wait(2.1f);
		StaticUserData.Total_cristals = 7;
		// A continue costs five gems (7 down to 2), and the song generates again.
		Play.Do("click PlayMap BuyContinue");
		Assert.Equal(2, StaticUserData.Total_cristals);
		Assert.False(core.continue_panel.activeSelf);
		Assert.True(core.mc_PlayMap.isGenerateSong);
		Play.Miss();
		Play.Wait(2.1f);
		// The countdown of the first miss is over by now and must not end the second one.
		Play.Wait(3f);
		Assert.True(core.continue_panel.activeSelf);
		// The second continue is paid for by a video, and a tenth of a second later the run moves
		// again.
		Play.Do("click Core ShowRevardedContinueVideo");
		Play.Wait(0.1f);
		Assert.False(core.continue_panel.activeSelf);
		Assert.True(core.mc_PlayMap.isGenerateSong);
		Assert.True(core.mc_MoveCamera.IsMove());
	}

	[Fact]
	public void Retry_costs_a_heart_and_back_returns_to_the_menu_after_an_interstitial()
	{
		Play.Start();
		Play.Song(1);
		Play.Tap();
		Play.Miss();
		Play.Wait(8f);
		Assert.True(core.mc_GameOver_GUI.gameObject.activeSelf);
		Play.Do("click Core Ratry_btn");
		Play.Wait(1f);
		Assert.False(core.mc_GameOver_GUI.gameObject.activeSelf);
		// Retry spends a second heart (30 to 28) and places ten fresh tiles.
		Assert.Equal(28, StaticUserData.Total_heart);
		Assert.Equal(10, core.mc_PlayMap.listNodesInWork.Count);
		Play.Miss();
		Play.Wait(8f);
		Play.Do("click Core BackTomenu_btn");
		// Steps one frame at a time, for at most 30 frames (one simulated second), until the
		// interstitial is open.
		for (int i = 0; i < 30 && !GoogleAdMobManager.GetInstance().IsInterstitialOpened(); i++)
			Engine.Step();
		Assert.True(GoogleAdMobManager.GetInstance().IsInterstitialOpened());
		Assert.True(menu.gameObject.activeSelf);
		// Precision 1 compares to one decimal place: the fader is up while the interstitial is
		// open and cleared a second later.
		Assert.Equal(1f, core.sp_fader.color.a, 1);
		Play.Wait(1f);
		Assert.True(core.sp_fader.color.a <= 0f);
		Assert.Empty(core.mc_PlayMap.listNodesInWork);
		StaticUserData.Total_heart = 0;
		// Retry with no hearts opens the heart store.
		Play.Do("click Core Ratry_btn");
		Assert.True(menu.heart_store_obj.activeSelf);
	}

	[Fact]
	public void A_locked_song_is_bought_with_gems_or_opened_by_a_video_and_the_unlock_is_saved()
	{
		Play.Start();
		Play.Wait(0.2f);
		// With no gems the locked sixth song sends the player to the gem store; with 20 gems it
		// opens for 15, leaving 5.
		Play.Do("click SongItem6 OpenSong");
		Assert.True(menu.cristals_store_obj.activeSelf);
		Assert.False(menu.listSongItems[5].isOpen);
		StaticUserData.Total_cristals = 20;
		Play.Do("click SongItem6 OpenSong");
		Assert.Equal(5, StaticUserData.Total_cristals);
		Assert.True(menu.listSongItems[5].play_btn.activeSelf);
		// The seventh song opens through a video at no cost in gems, and its saved entry, index 6,
		// reads open.
		Play.Do("click SongItem7 ShowRewardVideo");
		Play.Wait(0.1f);
		Assert.True(menu.listSongItems[6].isOpen);
		Assert.Equal(5, StaticUserData.Total_cristals);
		Assert.Equal("0,True", PlayerPrefs.GetString("SongsData", "").Split('^')[6]);
	}

	[Fact]
	public void The_heart_store_trades_gems_for_hearts_and_sends_to_the_gem_store_when_short()
	{
		Play.Start();
		Play.Do("click Menu_GUI Open_Store 1");
		Assert.True(menu.heart_store_obj.activeSelf);
		StaticUserData.Total_cristals = 20;
		// Option 1 trades 15 of 20 gems for ten hearts (30 to 40). Option 2, with only 5 gems
		// left, is refused and switches to the gem store.
		Play.Do("click Core ShopHeartsBuy 1");
		Assert.Equal(5, StaticUserData.Total_cristals);
		Assert.Equal("40", core.store_hearts_GUI.text);
		Play.Do("click Core ShopHeartsBuy 2");
		Assert.Equal(40, StaticUserData.Total_heart);
		Assert.False(menu.heart_store_obj.activeSelf);
		Assert.True(menu.cristals_store_obj.activeSelf);
		// Without an approved purchase, option 3 leaves unlimited hearts off.
		Play.Do("click Core ShopHeartsBuy 3");
		Play.Wait(0.2f);
		Assert.False(StaticUserData.IsHeartUnlim);
	}

	[Fact]
	public void Paid_purchases_add_gems_once_consumed_and_owned_ones_come_back_at_launch()
	{
		Play.Start();
		Play.Do("click Core ShopCrystalsBuy 1");
		Play.Wait(0.2f);
		Assert.Equal(0, StaticUserData.Total_cristals);
		AndroidInAppPurchaseManager.Client.testApproves = true;
		// Once purchases are approved, two gem packs, ad removal and unlimited hearts together
		// bring the gems to 6500.
		Play.Do("click Core ShopCrystalsBuy 1");
		Play.Do("click Core ShopCrystalsBuy 2");
		Play.Do("click Core RemoveAd_btn");
		Play.Do("click Core ShopHeartsBuy 3");
		Play.Wait(0.2f);
		Assert.Equal("6500", core.total_crystals_GUI.text);
		Assert.True(StaticUserData.isRemoveAd);
		Assert.True(StaticUserData.IsHeartUnlim);
		// Start(false) restarts and keeps the saved data. Ad removal reads false at first and
		// returns 0.2 s later from the inventory, which holds only the two purchases that are not
		// consumed.
		Play.Start(false);
		Assert.False(StaticUserData.isRemoveAd);
		Play.Wait(0.2f);
		Assert.True(StaticUserData.isRemoveAd);
		Assert.True(StaticUserData.IsHeartUnlim);
		Assert.Equal(2, AndroidInAppPurchaseManager.Client.Inventory.Purchases.Count);
	}

	[Fact]
	public void Rewarded_videos_give_two_hearts_or_five_gems()
	{
		Play.Start();
		Play.Wait(0.1f);
		// The heart video gives 2 hearts (30 to 32), and the two gem videos give 5 gems each (0 to
		// 10).
		Play.Do("click Menu_GUI ShowRevardedHeartVideo");
		Play.Wait(0.1f);
		Assert.Equal("32", core.total_hearts_GUI.text);
		Play.Do("click Menu_GUI ShowRevardedCrystalsVideo");
		Play.Wait(0.1f);
		Play.Do("click Core ShowRevardedCristalsFromSongsVideo");
		Play.Wait(0.1f);
		Assert.Equal("10", core.total_crystals_GUI.text);
	}

	[Fact]
	public void The_heart_timer_adds_a_heart_each_300_seconds_below_30_and_counts_time_away()
	{
		Play.Start();
		StaticUserData.Total_heart = 29;
		// A heart below the cap takes 300 s, so 1.1 s in the label reads 04 : 59.
		Play.Wait(1.1f);
		Assert.Equal("04 : 59", core.heart_timer_GUI.text);
		Play.Wait(300.5f);
		Assert.Equal("30", core.total_hearts_GUI.text);
		// At the cap of 30 the timer label is empty.
		Assert.Equal(string.Empty, core.heart_timer_GUI.text);
		// With last_time 1000 s back, a restart credits 1000 / 300 = 3 whole hearts (30 to 33). A
		// second restart adds none, so time away is counted once.
		PlayerPrefs.SetInt("last_time", Core.UnixTimeNow() - 1000);
		Play.Start(false);
		Assert.Equal("33", core.total_hearts_GUI.text);
		Play.Start(false);
		Assert.Equal("33", core.total_hearts_GUI.text);
		StaticUserData.Total_heart = 10;
		// With unlimited hearts, the timer label stops changing.
		StaticUserData.IsHeartUnlim = true;
		Play.Wait(1.1f);
		string shown = core.heart_timer_GUI.text;
		Play.Wait(2f);
		Assert.Equal(shown, core.heart_timer_GUI.text);
	}

	[Fact]
	public void Gems_hearts_unlocks_and_stars_survive_a_restart()
	{
		Play.Start();
		StaticUserData.Total_cristals = 20;
		Play.Do("click SongItem6 OpenSong");
		Play.Song(1);
		while (core.mc_Stars_GUI.GetCurrentStars() == 0)
			Play.Tap();
		Play.Start(false);
		// 20 gems minus 15 for song 6 leave 5, and playing spent one heart.
		Assert.Equal("5", core.total_crystals_GUI.text);
		Assert.Equal("29", core.total_hearts_GUI.text);
		Assert.True(menu.listSongItems[5].isOpen);
		Assert.True(menu.listSongItems[0].star_1_on.enabled);
	}

	[Fact]
	public void The_sound_switch_mutes_and_is_kept_after_a_restart()
	{
		Play.Start();
		// The switch sets the listener volume to 0, the value holds across Start(false), and a
		// second press restores 1.
		Play.Do("click SoundController SoundSwitch");
		Assert.Equal(0f, AudioListener.volume);
		Play.Start(false);
		Assert.Equal(0f, AudioListener.volume);
		Play.Do("click SoundController SoundSwitch");
		Assert.Equal(1f, AudioListener.volume);
	}

	[Fact]
	public void Share_sends_the_score_in_the_system_language_and_rate_and_more_games_open_the_store()
	{
		Play.Start();
		TextWriter console = Console.Out;
		CultureInfo culture = CultureInfo.CurrentCulture;
		StringWriter output = new StringWriter();
		// Share and OpenURL print their lines, so the console is captured; both the console and
		// the culture are restored in finally.
		Console.SetOut(output);
		try
		{
			StaticUserData.score = 42;
			Play.Do("click Core SocialShare_btn");
			// Under uk-UA the system language reads as Ukrainian.
			CultureInfo.CurrentCulture = new CultureInfo("uk-UA");
			Play.Do("click Core SocialShare_btn");
			Play.Do("click Core Like_btn");
			Play.Do("click Core MoreGame_btn");
		}
		finally
		{
			Console.SetOut(console);
			CultureInfo.CurrentCulture = culture;
		}
		string[] lines = output.ToString().Split('\n');
		Assert.Contains(lines, l => l.StartsWith("share: My best score | ") && l.Contains(" 42 "));
		Assert.Contains(lines, l => l.StartsWith("share: Мой рекорд | Мой рекорд") && l.Contains(" 42 "));
		Assert.Contains(lines, l => l.StartsWith("open url: market://details?id="));
		Assert.Contains(lines, l => l.StartsWith("open url: market://search?q="));
	}

	[Fact]
	public void The_back_key_quits()
	{
		Play.Start();
		Play.Do("back");
		// Only Application.Quit sets HasQuit to true.
		Assert.True(Engine.HasQuit);
	}

	[Fact]
	public void The_fps_counter_shows_frames_per_second()
	{
		Play.Start();
		// Time and realtimeSinceStartup both advance exactly 1/30 s a frame, so one second of
		// frames reads 30 fps.
		Play.Wait(1f);
		Assert.Equal("30 fps", Play.scene.labels.Find(l => l.name == "FPS").text);
	}

	[Fact]
	public void Effects_end_by_themselves_and_stars_and_the_fader_hide()
	{
		Play.Start();
		Play.Song(1);
		Play.Miss();
		// Instantiate appends (Clone) to the name, which is how the miss effect is found here.
		Assert.NotNull(GameObject.Find("FingerMiss(Clone)"));
		Play.Wait(1.1f);
		Assert.Null(GameObject.Find("FingerMiss(Clone)"));
		// Placed at y = -4, the lamp ends within 7 units of the score label; Assert.False then
		// uses Object's bool conversion, which is false once the object is destroyed.
		GameObject lamp = UnityEngine.Object.Instantiate(Play.scene.lamp, new Vector3(0f, -4f, 0f), Quaternion.identity);
		Play.Wait(0.5f);
		Assert.True((lamp.transform.position - core.score_game_GUI.transform.position).magnitude < 7f);
		Play.Wait(1f);
		Assert.False(lamp);
		Play.Do("click Star2 StarDeactive");
		Assert.False(core.mc_Stars_GUI.anim_star_2.gameObject.activeSelf);
		core.FaderHide();
		Play.Wait(0.4f);
		// 0.4 s after FaderHide, the fader's alpha reads 1.
		Assert.Equal(1f, core.sp_fader.color.a, 1);
	}

	[Fact]
	public void Banners_are_made_moved_shown_hidden_and_destroyed()
	{
		Play.Start();
		GoogleAdMobManager ads = GoogleAdMobManager.GetInstance();
		ads.CreateBannerCustomPos(10, 20);
		GoogleMobileAdBanner banner = ads.banner1;
		Assert.True(banner.IsOnScreen);
		ads.BannerHide();
		Assert.False(banner.IsOnScreen);
		// Creating the banner again reuses banner1 and moves it to x = 30 instead of making a new
		// one.
		ads.CreateBannerCustomPos(30, 40);
		Assert.Same(banner, ads.banner1);
		Assert.True(banner.IsOnScreen);
		Assert.Equal(30, banner.x);
		ads.BannerHide();
		ads.BannerShow();
		Assert.True(banner.IsOnScreen);
		// Destroying clears banner1 and takes the old banner off screen.
		ads.BannerDestrouy();
		Assert.Null(ads.banner1);
		Assert.False(banner.IsOnScreen);
	}
}
