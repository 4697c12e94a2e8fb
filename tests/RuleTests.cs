/*
 * Checks the game's rules end to end by starting it as a fresh process would through Play.Start,
 * which resets static state, saves and purchases, and then either reading the loaded data or
 * playing it with Play's taps, waits and clicks. The tests cover parsed song sheets, store offsets
 * and prices, the save record, stars and crowns, purchase consumption at launch, retry, scoring,
 * cascades and holds. Because every test shares that static state, they run one at a time.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The rules the jobs rest on: sheets, store rows, saves, stars, billing, misses and holds.</summary>
public class RuleTests
{
	static Core core { get { return Core.GetInstance(); } }

	/// <summary>
	/// Turns a tile's second-hand notes into their note strings in order, so a whole row can be
	/// compared with one array.
	/// </summary>
	static string[] Second(Note n)
	{
		return n.listSecondNotes.ConvertAll(s => s.note).ToArray();
	}

	[Fact]
	public void A_sheet_gives_each_tile_its_code_notes_cascade_and_second_hand_slots()
	{
		Play.Start();
		VerseOf verse = SongController.GetSong(1)[0];
		List<Note> n = verse.listFirstHand;
		Assert.Equal(13, n.Count);
		Assert.Equal(4, verse.speed);
		// Tile 2 has two first-hand notes with no delay between them, while tile 4 below has three
		// notes spaced 0.1 apart.
		Assert.Equal(new[] { "C4", "E4" }, n[2].listNotesFirstHand.ToArray());
		Assert.Equal(0f, n[2].time_delay_for_firsthand_notes);
		Assert.Equal("K", n[3].cod);
		Assert.Equal(new[] { "E3", "G3" }, Second(n[3]));
		Assert.Equal(0.1f, n[4].time_delay_for_firsthand_notes);
		Assert.Equal(new[] { "C4", "E4", "G4" }, n[4].listNotesFirstHand.ToArray());
		Assert.Equal(new[] { "0.1(C3.E3)" }, Second(n[4]));
		// A run of half notes: the first and third take a slot each.
		Assert.Equal(new[] { 1, 0, 1, 0 }, n.GetRange(5, 4).ConvertAll(m => m.listSecondNotes.Count).ToArray());
		// Tile 9 keeps its one note followed by two empty slots.
		Assert.Equal(new[] { "F3", "", "" }, Second(n[9]));
		// Both hands count a two-letter code alike, so later tiles keep their own notes.
		Assert.Equal(new[] { "G3" }, Second(n[10]));
		Assert.Equal(new[] { "D3", "F3", "A3", "D4" }, Second(n[11]));
		Assert.Equal(new[] { "C3" }, Second(n[12]));
	}

	[Fact]
	public void Store_offsets_count_each_gem_row_once_and_songs_take_the_price_of_their_row()
	{
		Play.Start();
		int[] ids = { 49, 50, 51, 74, 75, 283 };
		// The offset steps from 0 to 1 between ids 49 and 50 and stays at 1 up to 283. Prices
		// follow it: the song at index 51 costs 10 + 52, and id 400 costs 10 + 284.
		Assert.Equal(new[] { 0, 1, 1, 1, 1, 1 }, System.Array.ConvertAll(ids, core.GetStoreOffsetFromId));
		Assert.Equal(10 + 52, SongController.listLoadedSongDatas[51].price_song);
		Assert.Equal(10 + 284, core.GetStorePriceFromId(400));
		Assert.Equal(5, SongController.listLoadedSongDatas.FindAll(s => s.isOpen).Count);
		// Scrolls so that entry 53 sits at anchored y -110 - 53 * 240 = -12830, which Row looks
		// for.
		Play.Do("scroll 11803.4");
		SongItem row = Play.Row(53);
		Assert.Equal("Tune 53", row.songName.text);
		StaticUserData.Total_cristals = 100;
		row.OpenSong();
		// Opening the song costs 63 crystals, leaving 37 of the 100.
		Assert.Equal(100 - 63, StaticUserData.Total_cristals);
	}

	[Fact]
	public void The_save_record_gives_stars_and_unlocks_and_songs_past_it_take_defaults_unsaved()
	{
		PlayerPrefs.DeleteAll();
		// The record holds two "stars,open" entries separated by '^'; the songs after them keep
		// their defaults.
		PlayerPrefs.SetString("SongsData", "3,True^5,False^");
		Play.Start(false);
		List<SongData> songs = SongController.listLoadedSongDatas;
		Assert.Equal(new object[] { 3, true, 5, false, 0, true, 0, false }, new object[] { songs[0].stars, songs[0].isOpen, songs[1].stars, songs[1].isOpen, songs[2].stars, songs[2].isOpen, songs[5].stars, songs[5].isOpen });
		// Loading leaves the stored record as it was rather than writing the defaults back.
		Assert.Equal("3,True^5,False^", PlayerPrefs.GetString("SongsData", ""));
	}

	[Fact]
	public void Stars_turn_to_crowns_the_best_only_rises_and_the_gift_grows_with_a_new_best()
	{
		Play.Start();
		core.current_song_id = 2;
		Stars_GUI stars = core.mc_Stars_GUI;
		// Three StarsInit calls on song 2 bring in the third star and a gift of 5; three more turn
		// the stars into crowns and double the gift to 10.
		for (int i = 0; i < 3; i++)
			stars.StarsInit();
		Assert.Equal(5, core.current_gift_reward);
		Assert.True(stars.anim_star_3.GetBool("start"));
		Play.Wait(2.1f);
		Assert.True(stars.anim_star_1.GetBool("hide"));
		for (int i = 0; i < 3; i++)
			stars.StarsInit();
		Assert.False(stars.anim_star_1.GetBool("hide"));
		Assert.Equal(10, core.current_gift_reward);
		Assert.True(stars.anim_corona_3.GetBool("start"));
		stars.RestartStars();
		stars.StarsInit();
		// After a restart, a single star gives a gift of 1, while the saved best for song 2 stays
		// at 6.
		Assert.Equal(1, core.current_gift_reward);
		Assert.Equal(6, SongController.listLoadedSongDatas[1].stars);
		SongItem row = core.mc_Menu_GUI.listSongItems[1];
		row.InitStars(5);
		Assert.Equal(new[] { false, true, true, true, false }, new[] { row.star_1_off.gameObject.activeSelf, row.corona_1_off.gameObject.activeSelf, row.corona_1_on.enabled, row.corona_2_on.enabled, row.corona_3_on.enabled });
		row.InitStars(2);
		Assert.Equal(new[] { true, true, false, false }, new[] { row.star_1_on.enabled, row.star_2_on.enabled, row.star_3_on.enabled, row.corona_1_on.enabled });
		// The game-over screen shows a score of 9 as three crowns, then resets the score to 0.
		StaticUserData.score = 9;
		core.mc_GameOver_GUI.InitGameOver();
		Assert.True(core.mc_GameOver_GUI.corona_3_on.enabled);
		Assert.False(core.mc_GameOver_GUI.star_1_on.enabled);
		Assert.Equal("9", core.mc_GameOver_GUI.score_txt.text);
		Assert.Equal(0, StaticUserData.score);
		Assert.True(row.corona_3_on.enabled);
	}

	[Fact]
	public void A_gem_pack_owned_but_not_consumed_is_consumed_and_credited_at_launch()
	{
		Play.Start();
		// The purchase is added after the first start, so the second start, which is not fresh,
		// keeps it and must consume it.
		AndroidInAppPurchaseManager.Client.Inventory.Purchases.Add(new GooglePurchaseTemplate { SKU = "pay_1" });
		Play.Start(false);
		Play.Wait(0.2f);
		Assert.Equal(500, StaticUserData.Total_cristals);
		Assert.Empty(AndroidInAppPurchaseManager.Client.Inventory.Purchases);
	}

	[Fact]
	public void Retry_with_unlimited_hearts_needs_no_heart()
	{
		Play.Start();
		Play.Song(1);
		Play.Miss();
		Play.Wait(8f);
		StaticUserData.IsHeartUnlim = true;
		StaticUserData.Total_heart = 0;
		Play.Do("click Core Ratry_btn");
		Play.Wait(1f);
		Assert.False(core.mc_GameOver_GUI.gameObject.activeSelf);
		// The retry rebuilds the playfield with 10 tiles without spending a heart.
		Assert.Equal(10, core.mc_PlayMap.listNodesInWork.Count);
		Assert.Equal(0, StaticUserData.Total_heart);
	}

	[Fact]
	public void A_tile_scores_once_and_an_unhit_tile_reaching_the_bottom_ends_the_run()
	{
		Play.Start();
		Play.Song(1);
		NodeData first = Play.Tap();
		// The second tap on the same tile adds nothing, so the score stays at 1.
		Play.Tap(first);
		Assert.Equal(1, StaticUserData.score);
		for (int i = 0; i < 90 && core.mc_PlayMap.isGenerateSong; i++)
			Engine.Step();
		Assert.False(core.mc_PlayMap.isGenerateSong);
		Assert.NotNull(GameObject.Find("NoteMiss(Clone)"));
		Play.Wait(2f);
		Assert.True(core.continue_panel.activeSelf);
	}

	[Fact]
	public void A_cascade_tile_plays_its_notes_one_after_another()
	{
		Play.Start();
		Play.Song(1);
		for (int i = 0; i < 4; i++)
			Play.Tap();
		AndroidNativeAudio.played.Clear();
		// Tile 5 is the cascade: its first pair sounds at once, and the rest follow within 0.3 s,
		// alternating between the hands.
		Play.Tap();
		Assert.Equal(2, AndroidNativeAudio.played.Count);
		Play.Wait(0.3f);
		Assert.Equal(new[] { "C4", "C3", "E4", "E3", "G4" }, AndroidNativeAudio.played.ConvertAll(f => System.IO.Path.GetFileNameWithoutExtension(f)).ToArray());
	}

	[Fact]
	public void Lifting_a_hold_early_pays_no_bonus_and_the_longest_tile_pays_seven()
	{
		Play.Start();
		Play.Song(1);
		for (int i = 0; i < 3; i++)
			Play.Tap();
		// The fourth tile is held for only 0.1 s, so the score after four tiles is 4.
		Play.Tap(null, 0.1f);
		Play.Wait(2f);
		Assert.Equal(4, StaticUserData.score);
		NodeData nd;
		while ((nd = Play.Next()).cod_id != "J_0.5")
			Play.Tap(nd);
		int score = StaticUserData.score;
		Play.Tap(nd, 3f);
		// A 3 s hold on the "J_0.5" tile adds 1 + 3 + 7 to the score from before it.
		Assert.Equal(score + 1 + 3 + 7, StaticUserData.score);
	}
}
